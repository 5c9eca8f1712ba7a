/*
 * Extends the project's input field so that the searchbar can react to focus changes. OnSelect and
 * OnDeselect first run the base handling, with OnSelect also styling the caret, and then call
 * optional callbacks that the owner assigns through the two properties. Setting the text or the
 * placeholder also sets the field's font from LocalizationManager's font asset for
 * LanguageKind.none.
 */
using SolbeVan.Fenvitia;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSearchbarInputField : TiptoiInputField
    {
        private OnInputFieldSelected _onSelectedCallback;
        private OnInputFieldDeselected _onDeselectedCallback;

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            StyleCaret();

            // The callbacks are optional; with none assigned, selection behaves like the base
            // field.
            if (_onSelectedCallback != null)
            {
                _onSelectedCallback();
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            if (_onDeselectedCallback != null)
            {
                _onDeselectedCallback();
            }
        }

        #region Getters-Setters

        public string InputText
        {
            get { return text; }
            set
            {
                // The font is set before the text is assigned.
                UpdateFont();
                text = value;
            }
        }

        public string PlaceholderText
        {
            // Looks up the placeholder's TextMeshProUGUI component on every get and set; the
            // placeholder object must carry one.
            get { return placeholder.gameObject.GetComponent<TextMeshProUGUI>().text; }
            set
            {
                UpdateFont();
                placeholder.gameObject.GetComponent<TextMeshProUGUI>().text = value;
            }
        }

        private void UpdateFont()
        {
            fontAsset = LocalizationManager.Instance.GetLocalizedFontAsset(LanguageKind.none);
        }

        public OnInputFieldSelected OnSelectedCallback
        {
            get => _onSelectedCallback;
            set => _onSelectedCallback = value;
        }
        public OnInputFieldDeselected OnDeselectedCallback
        {
            get => _onDeselectedCallback;
            set => _onDeselectedCallback = value;
        }

        #endregion // Getters-Setters

    }
}
