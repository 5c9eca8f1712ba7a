/*
 * A toggle button bound to one Language that shows that language's name as returned by
 * LanguageHelper. When toggled, the label is wrapped in bold markup with a leading tinted sprite;
 * when untoggled, it shows the plain name.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.UILayer.AppControl.Divisions;

namespace Garroza.Tiptoi.UILayer
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LanguageSelectionButton : ToggleButton
    {
        public Language Language { get; private set; }
        private string ButtonText { get; set; }

        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _textMesh;
        
        /// <summary>
        /// {0} receives ButtonText, so a toggled button shows the same name plus the bold and
        /// sprite markup.
        /// </summary>
        private const string TOGGLED_FORMAT = "<b><sprite=0 tint=1>{0}<b>";

        public void Wake(Language language)
        {
            Language = language;
            ButtonText = LanguageHelper.GetLanguageTextInLanguage(Language);
            _textMesh.Text = ButtonText;
        }

        /// <summary>
        /// Toggle and SetToggle call this right after isToggled changes, so the label always
        /// follows the current state.
        /// </summary>
        protected override void ChangeAppearanceOnToggle()
        {
            _textMesh.Text = isToggled ? string.Format(TOGGLED_FORMAT, ButtonText) : ButtonText;
        }
    }
}
