/*
 * Shows the welcome screen of the account overlay, where the user can register, log in or go on
 * without an account. Wake sets the display up as the Welcome kind and connects the three buttons
 * to actions passed in by the caller. Localize fills every text and then places the divider lines
 * and sizes the no-account button from the measured text widths, so the layout follows the current
 * language. OnShow and OnHide call the base only when the shown state actually changes.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class AccountWelcomeDisplay : AccountDisplay
    {
        /// <summary>
        /// Gap in layout units between each edge of the divider text and the line beside it.
        /// </summary>
        private const float LAYOUT_MARGINS = 25.0f;

        [Header("Head")]
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _headlineTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _subtitleTextMesh;

        [Header("Register")]
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _registerNoteTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _registerButtonTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _dividerTextMesh;
        [Space]
        [InjectedComponent(true)] [SerializeField] private Button _registerButton;

        [Header("Login")]
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _loginNoteTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _loginButtonTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _dontWantAccountButtonTextMesh;
        [Space]
        [InjectedComponent(true)] [SerializeField] private Button _loginButton;
        [InjectedComponent(true)] [SerializeField] private Button _dontWantAccountButton;

        [Header("Localization Dependend Layout Elements")]
        [InjectedComponent(true)] [SerializeField] private RectTransform _leftDividerLineTransform;
        [InjectedComponent(true)] [SerializeField] private RectTransform _rightDividerLineTransform;

        /// <summary>
        /// Call this once before use. Each action must be non-null, because the click listeners
        /// invoke it directly. Calling Wake again adds a second listener to each button.
        /// </summary>
        public void Wake(
            System.Action onRegister,
            System.Action onLogin,
            System.Action onDontWantAccount)
        {
            base.Wake(DisplayKind.Welcome);

            _registerButton.onClick.AddListener(() => onRegister());
            _loginButton.onClick.AddListener(() => onLogin());
            _dontWantAccountButton.onClick.AddListener(() => onDontWantAccount());
        }

        public override void Localize()
        {
            _headlineTextMesh.Text = Localizer.Get("account_overlay_welcome_headline");
            _subtitleTextMesh.Text = Localizer.Get("account_overlay_welcome_subtitle");

            _registerNoteTextMesh.Text = Localizer.Get("account_overlay_welcome_register_note");
            _registerButtonTextMesh.Text = Localizer.Get("account_overlay_welcome_register_button");
            _dividerTextMesh.Text = Localizer.Get("account_overlay_welcome_register_divider");

            _loginNoteTextMesh.Text = Localizer.Get("account_overlay_welcome_login_note");
            _loginButtonTextMesh.Text = Localizer.Get("account_overlay_welcome_login_button");
            _dontWantAccountButtonTextMesh.Text = Localizer.Get("account_overlay_welcome_login_dont_want_account");

            // This runs after the texts are set because the positions and width depend on the
            // PreferredWidth of the newly assigned strings.
            LayoutLocalizationDependendElements();
        }

        private void LayoutLocalizationDependendElements()
        {
            // Example: a divider text with a preferred width of 80 puts the left line at -40 - 25
            // = -65 and the right line at +65, which keeps the text centred between them.
            _leftDividerLineTransform.anchoredPosition = new Vector2(-_dividerTextMesh.PreferredWidth / 2.0f - LAYOUT_MARGINS, 0.0f);
            _rightDividerLineTransform.anchoredPosition = new Vector2(_dividerTextMesh.PreferredWidth / 2.0f + LAYOUT_MARGINS, 0.0f);

            // The button is as wide as its label plus 10 units, so a label 140 wide gives a button
            // 150 wide.
            _dontWantAccountButton.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                RectTransform.Axis.Horizontal,
                _dontWantAccountButtonTextMesh.PreferredWidth + 10.0f);
        }

        public override void OnShow()
        {
            // Returns early when the display is already shown, so a second show does nothing.
            if (IsShown) return;

            base.OnShow();
        }

        public override void OnHide()
        {
            if (!IsShown) return;

            base.OnHide();
        }
    }
}
