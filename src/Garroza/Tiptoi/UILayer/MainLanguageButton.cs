/*
 * Drives a language button's background sprite through normal, highlighted and pressed looks from
 * its pointer events, and passes its clicks on. Wake must run first: it stores the switch callback
 * and assigns all five handlers on the LanguageButton. The button's LanguageKind, set through
 * ButtonLanguageKind, is the value the callback receives on a click.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer {
    public class MainLanguageButton : UIElement {
        [InjectedComponent(true)][SerializeField] private LanguageButton _button;
        [InjectedComponent(true)][SerializeField] private Image          _buttonBackground;

        [InjectedAsset(true)][SerializeField] private Sprite _backgroundNormalSprite;
        [InjectedAsset(true)][SerializeField] private Sprite _backgroundHighlightedSprite;
        [InjectedAsset(true)][SerializeField] private Sprite _backgroundPressedSprite;

        private OnLanguageSwitchRequest _onButtonClick;
        
        public void Wake(OnLanguageSwitchRequest onButtonClick) {
            _onButtonClick = onButtonClick;
            _button.OnClick = OnButtonClick;
            _button.PointerUpCallback = OnButtonUp;
            _button.PointerDownCallback = OnButtonDown;
            _button.PointerEnterCallback = OnButtonEnter;
            _button.PointerExitCallback = OnButtonExit;
        }

        private void OnButtonClick(LanguageKind languageKind) {
            // The pressed look is set before the callback runs, so any work the callback does
            // happens with the button already shown pressed.
            _buttonBackground.sprite = _backgroundPressedSprite;
            _onButtonClick.Invoke(languageKind);
        }

        private void OnButtonUp(PointerEventData eventData) {
            // A release over the button returns to highlighted; a release outside it returns to
            // normal.
            _buttonBackground.sprite = _button.PointerIsHovering(eventData) ? _backgroundHighlightedSprite : _backgroundNormalSprite;
        }

        private void OnButtonDown(PointerEventData eventData) {
            _buttonBackground.sprite = _backgroundPressedSprite;
        }

        private void OnButtonEnter(PointerEventData eventData) {
            // A pointer dragged back in while still held shows the pressed look rather than
            // highlighted.
            _buttonBackground.sprite = _button.PointerIsPressed(eventData) ? _backgroundPressedSprite : _backgroundHighlightedSprite;
        }

        private void OnButtonExit(PointerEventData eventData) {
            _buttonBackground.sprite = _backgroundNormalSprite;
        }
        
        //
        // Public Interface
        //

        public Sprite ButtonImageSprite {
            set => _button.image.sprite = value;
        }

        public SpriteState ButtonSpriteState {
            get => _button.spriteState;
            set => _button.spriteState = value;
        }

        public LanguageKind ButtonLanguageKind {
            set => _button.LanguageKind = value;
        }
    }
}
