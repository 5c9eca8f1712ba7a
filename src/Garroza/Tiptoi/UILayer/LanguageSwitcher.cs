/*
 * Shows the current language on a drop-down button and lets the user pick another one from a list.
 * Wake must run first: it wires the button callbacks, collects every LanguageKind except none, and
 * builds the drop-down items with their icons. SetLanguage updates the button text, font and icon,
 * marks the matching item and closes the list. A pick from the list reaches
 * OnLanguageSwitchRequest only when it differs from the current language. The expansion icon is
 * swapped in step with every expand or retract.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer {
    public class LanguageSwitcher : UIElement, ILanguageSwitcher {
        public OnLanguageSwitchRequest OnLanguageSwitchRequest { set => _onLanguageSwitchRequest = value; }

        [Space]
        [InjectedComponent(true)][SerializeField] private ForwardingButton       _dropDownRectButton;
        [InjectedComponent(true)][SerializeField] private DropdownRectMonobehaviour  _dropDownRectMono;
        [InjectedComponent(true)][SerializeField] private TipToiTextMesh         _buttonTextMesh;
        [InjectedComponent(true)][SerializeField] private Image                  _buttonIcon;
        [InjectedComponent(true)][SerializeField] private Image                  _expansionIcon;
        [Space]
        [InjectedAsset(true)][SerializeField] private Sprite[] _iconSpritesByLanguageKind;
        [InjectedAsset(true)][SerializeField] private Sprite   _expandIconSprite;
        [InjectedAsset(true)][SerializeField] private Sprite   _retractIconSprite;

        private List<LanguageKind> _languageKinds;

        private DropDownLanguageRect              _dropDownRect;
        private OnLanguageSwitchRequest _onLanguageSwitchRequest;

        private LanguageKind _currentLanguageKind;

        public void Wake() {
            _dropDownRectButton.PointerClickCallback = OnDropDownButtonClick;
            _dropDownRectButton.DeselectCallback = OnDropDownButtonDeselected;
            // This must run before PrepareDropDownRect, which builds one item per collected kind.
            CollectLanguageKinds();
            PrepareDropDownRect();
        }

        private void CollectLanguageKinds() {
            _languageKinds = new List<LanguageKind>();
            // Kinds are added in the enum's declaration order, and that order is the order of the
            // items in the list.
            foreach (object untypedKind in Enum.GetValues(typeof(LanguageKind))) {
                LanguageKind kind = (LanguageKind) untypedKind;
                if (kind != LanguageKind.none) {
                    _languageKinds.Add(kind);
                }
            }
        }

        private void PrepareDropDownRect() {
            _dropDownRect = new DropDownLanguageRect();
            _dropDownRect.Wake(_dropDownRectMono, OnSwitchLanguage);
            List<DropDownLanguageRectItemData> dataList = new List<DropDownLanguageRectItemData>();
            for (int i = 0; i < _languageKinds.Count; i++) {
                // The icon array is indexed by the enum's integer value, as in SetLanguage.
                dataList.Add(new DropDownLanguageRectItemData(_languageKinds[i], _iconSpritesByLanguageKind[(int) _languageKinds[i]]));
            }
            _dropDownRect.SetData(dataList);
            _dropDownRect.DisplayData();
        }

        public void SetLanguage(LanguageKind languageKind) {
            _currentLanguageKind = languageKind;
            _buttonTextMesh.Text = GetLanguageNameByLanguageKind(_currentLanguageKind);
            // The font is overridden per language, so the label's glyphs match the language it is
            // written in.
            _buttonTextMesh.OverrideFont(_currentLanguageKind);
            _buttonIcon.sprite = _iconSpritesByLanguageKind[(int) _currentLanguageKind];
            // Re-localizes the drop-down and marks the selected item before closing it, so the
            // list is already current the next time it opens.
            _dropDownRect.Localize();
            _dropDownRect.SetItemSelected(_currentLanguageKind);
            RetractDropDownRect(true);
        }
        
        private void OnDropDownButtonClick(PointerEventData eventData) {
            // Selecting the button gives it focus, so a click somewhere else later reaches
            // OnDropDownButtonDeselected through the DeselectCallback set in Wake.
            _dropDownRectButton.Select();

            if (_dropDownRect.IsExpanded) {
                RetractDropDownRect(true);
                return;
            }
            ExpandDropDownRect();
        }

        private void OnSwitchLanguage(LanguageKind languageKind) {
            // The list closes even when the current language is picked again; only a different
            // language is passed on. The request delegate must be set before any pick.
            RetractDropDownRect(true);
            if (languageKind == _currentLanguageKind) {
                return;
            }
            _onLanguageSwitchRequest(languageKind);
        }
        
        private void OnDropDownButtonDeselected(BaseEventData eventData) {
            // The list stays open while the drop-down reports the pointer over an item, so that
            // item's click is not lost when the button loses focus.
            if (!_dropDownRect.IsPointerOverItem(1)) {
                RetractDropDownRect();
            }
        }

        /// <summary>
        /// Static, so it can be used without an instance. LanguageKind.none and any kind without a
        /// case here return "ERROR".
        /// </summary>
        public static string GetLanguageNameByLanguageKind(LanguageKind kind) {
            LocalizationManager lm = LocalizationManager.Instance;
            switch (kind) {
                case LanguageKind.de: return lm.Get("language_german", kind);
                case LanguageKind.fr: return lm.Get("language_french", kind);
                case LanguageKind.it: return lm.Get("language_italian", kind);
                case LanguageKind.nl: return lm.Get("language_dutch", kind);
                case LanguageKind.ru: return lm.Get("language_russian", kind);
                default: return "ERROR";
            }
        }

        private void ExpandDropDownRect() {
            _dropDownRect.Expand(true);
            _expansionIcon.sprite = _retractIconSprite;
        }

        private void RetractDropDownRect(bool animate = true) {
            _dropDownRect.Retract(animate);
            _expansionIcon.sprite = _expandIconSprite;
        }
    }
}
