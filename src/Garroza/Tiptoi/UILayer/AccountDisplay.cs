/*
 * Base class for the account screens. Each screen shows or hides a content rectangle and keeps it
 * placed vertically in the free space, and the class also offers two input checks. Wake stores the
 * screen's kind and starts it hidden. OnShow subscribes UpdateLayout to window-resize events and
 * runs it once, and OnHide removes that handler again.
 */
namespace Garroza.Tiptoi.UILayer
{
    using System;
    using System.Text.RegularExpressions;
    using SolbeVan.Fenvitia.Attributo;
    using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
    using UnityEngine;

    //--------------------------------------------------------------------------
    public abstract class AccountDisplay : UIElement
    {
        [Header("Base")]
        [InjectedComponent][SerializeField] private RectTransform _content = null;

        /// <summary>
        /// Matches any text that contains at least one of the characters &lt; &gt; { }. Both
        /// validators reject such text.
        /// </summary>
        protected static Regex _nameErrorPattern = new Regex(@"(.*)[<>{}](.*)");

        protected const int INPUT_FIELD_MAX_LENGTH = 99;

        private bool _isShown;

        public enum DisplayKind
        {
            None = 0,
            Welcome = 1,
            Login = 2,
            Register = 3,
        }

        public virtual void Wake(DisplayKind kind)
        {
            Kind = kind;
            this.IsShown = false;
        }

        public abstract void Localize();

        public bool IsShown {
            get { return _isShown; }
            set {
                // Only _content is switched on or off. The display's own object keeps its active
                // state.
                _isShown = value;
                _content.gameObject.SetActive(value);
            }
        }

        public virtual void OnShow()
        {
            this.IsShown = true;
            UserInterfaceController.OnWindowResized += UpdateLayout;
            UpdateLayout();
        }
        public virtual void OnHide()
        {
            this.IsShown = false;
            UserInterfaceController.OnWindowResized -= UpdateLayout;
        }

        private void UpdateLayout()
        {
            var mainRectHeight = this.GetComponent<RectTransform>().rect.height;
            var contentHeight = _content.rect.height;
            
            // Example: a 800-high display with 600-high content leaves 200 of spare height, so the
            // content's y becomes -30. When the content is taller than the display, the spare
            // height clamps to 0 and y becomes 0.
            var hiddenSpace = Mathf.Max(0, mainRectHeight - contentHeight);

            _content.anchoredPosition = _content.anchoredPosition.CloneAndSetY(-hiddenSpace * 0.15f);
        }

        //----------------------------------------------------------------------
        public DisplayKind Kind { get; private set; }

        //----------------------------------------------------------------------
        protected static bool EmailStringIsValid(string text)
        {
            // The address test is loose. The text only has to contain "@" and "." somewhere and
            // none of the forbidden characters, so "a.b@c" passes.
            return !_nameErrorPattern.IsMatch(text) && text.Contains("@") && text.Contains(".");
        }

        //----------------------------------------------------------------------
        protected static bool NameStringIsValid(string text)
        {
            return !_nameErrorPattern.IsMatch(text);
        }
    }
}
