/*
 * Forwards each pointer click, after the base class has handled it, to the OnClick delegate
 * together with this button's LanguageKind.
 */
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer {
    public class LanguageButton : ForwardingButton {
        private LanguageKind               _languageKind;
        public  OnLanguageSwitchRequest _onClick;

        public override void OnPointerClick(PointerEventData eventData) {
            base.OnPointerClick(eventData);
            // OnClick must be assigned before the first click.
            _onClick.Invoke(_languageKind);
        }

        public LanguageKind LanguageKind {
            get => _languageKind;
            set => _languageKind = value;
        }

        public OnLanguageSwitchRequest OnClick {
            set => _onClick = value;
        }
    }
}
