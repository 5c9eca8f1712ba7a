/*
 * Prompt about the wifi pen that comes in a default and a tutorial layout, each its own child
 * object with separate texts. Localize fills both layouts at once, reusing two tutorial prompt
 * keys, so switching layout needs no relocalizing. OnShow picks the layout from the overlay data,
 * and accepting asks MainUI to open the help screen with no screen data.
 */
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class WifiPenPromptOverlay : ContentOverlay
    {
        [InjectedComponent]
        [SerializeField] private GameObject _defaultStyle;
        [InjectedComponent]
        [SerializeField] private GameObject _tutorialStyle;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _defaultHeadlineTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _defaultMessageTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _tutorialHeadlineTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _tutorialMessagePt1TextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _tutorialMessagePt2TextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _acceptButtonTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _declineButtonTextMesh;
        [InjectedComponent]
        [SerializeField] private Image _logoImage;
        [InjectedComponent]
        [SerializeField] private Button _acceptButton;
        [InjectedAsset]
        [SerializeField] private Sprite[] _logoSpritesByLanguageKind;

        public override void Wake()
        {
            base.Wake();
            _acceptButton.onClick.AddListener(OnAcceptButtonClick);
        }

        public override void Localize()
        {
            _defaultHeadlineTextMesh.Text           = Localizer.Get("wifi_pen_prompt_overlay_headline");
            _defaultMessageTextMesh.Text            = Localizer.Get("wifi_pen_prompt_overlay_message");
            _tutorialHeadlineTextMesh.Text          = Localizer.Get("tutorial_prompt_overlay_headline");
            _tutorialMessagePt1TextMesh.Text        = Localizer.Get("tutorial_prompt_overlay_welcome_message");
            _tutorialMessagePt2TextMesh.Text        = Localizer.Get("wifi_pen_prompt_overlay_tutorial_message");
            _acceptButtonTextMesh.Text              = Localizer.Get("wifi_pen_prompt_overlay_accept_button");
            _declineButtonTextMesh.Text             = Localizer.Get("wifi_pen_prompt_overlay_decline_button");

            // Indexed by the preferred language's numeric value, so the sprite array must follow
            // that enum's order.
            _logoImage.sprite = _logoSpritesByLanguageKind[(int)Localizer.PreferredLanguage];
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Throws InvalidCastException unless the overlay was shown with
            // WifiPenPromptOverlayData.
            bool tutorialStyle = ((WifiPenPromptOverlayData)data).Style == WifiPenPromptOverlayStyle.Tutorial;
            _tutorialStyle.SetActive(tutorialStyle);
            // activeSelf reads the state just set, so the default layout is always the opposite of
            // the tutorial one and exactly one is active.
            _defaultStyle .SetActive(!_tutorialStyle.activeSelf);
        }

        private static void OnAcceptButtonClick()
        {
            // Only opens the help screen; this handler does not hide the prompt.
            MainUI.Instance.RequestShowScreen(ContentScreenKind.Help, Optional<ContentScreenData>.Empty());
        }

        public override ContentOverlayKind OverlayKind => ContentOverlayKind.WifiPenPrompt;
    }
}
