/*
 * Welcome prompt offering the tutorial: Wake hooks the start button, Localize fills all texts and
 * picks a language-specific logo, and starting asks MainUI to show the Download tutorial overlay.
 * Closing hides this prompt through MainUI rather than through a callback. The empty
 * TutorialPromptOverlayData gives the prompt its own data type.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class TutorialPromptOverlayData : ContentOverlayData
    {
        
    }

    public class TutorialPromptOverlay : ContentOverlay
    {
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _headlineTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _welcomeMessageTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _tutorialQuestionTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _startTutorialButtonTextMesh;
        [InjectedComponent]
        [SerializeField] private TipToiTextMesh _skipTutorialButtonTextMesh;
        [InjectedComponent]
        [SpaceAttribute]
        [SerializeField] private Button _startTutorialButton;
        [InjectedComponent]
        [SpaceAttribute]
        [SerializeField] private Image _logoImage;
        [InjectedAsset]
        [SerializeField] private Sprite[] _logoSpritesByLanguageKind;

        public override void Wake()
        {
            base.Wake();
            _startTutorialButton.onClick.AddListener(OnStartTutorialButtonClick);
        }

        public override void Localize()
        {
            _headlineTextMesh.Text                  = Localizer.Get("tutorial_prompt_overlay_headline");
            _welcomeMessageTextMesh.Text            = Localizer.Get("tutorial_prompt_overlay_welcome_message");
            _tutorialQuestionTextMesh.Text          = Localizer.Get("tutorial_prompt_overlay_tutorial_question");
            _startTutorialButtonTextMesh.Text       = Localizer.Get("tutorial_prompt_overlay_start_tutorial_button");
            _skipTutorialButtonTextMesh.Text        = Localizer.Get("tutorial_prompt_overlay_skip_tutorial_button");

            // The logo array is indexed by the numeric value of the preferred language, so its
            // order must match that enum and hold an entry for each value, or the index is out of
            // range.
            _logoImage.sprite = _logoSpritesByLanguageKind[(int)Localizer.PreferredLanguage];
        }

        private void OnStartTutorialButtonClick()
        {
            // This handler does not hide the prompt; it only requests the tutorial overlay.
            MainUI.Instance.RequestShowOverlay(ContentOverlayKind.Tutorial, new TutorialOverlayData(TutorialKind.Download, true), null);
        }

        protected override void OnCloseButtonClick()
        {
            MainUI.Instance.HideOverlay(ContentOverlayKind.TutorialPrompt);
        }

        public override ContentOverlayKind OverlayKind => ContentOverlayKind.TutorialPrompt;
    }
}
