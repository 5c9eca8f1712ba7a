/*
 * Two-button popup with a text input whose confirm press is gated by the data's Validate function.
 * Wake replaces the base wiring: confirm goes through OnConfirmButtonClicked, which calls
 * PopupCover's confirm handler only on a true result. Deny presses and text changes go straight to
 * their handlers. Show fills in the text and error state from the data and selects the field.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class TwoButtonInputFieldPopup : TwoButtonPopup
    {
        [SerializeField]
        [InjectedComponent]
        private AccountInputField _inputField;

        private OnPopupButton _onConfirmed;

        public override void Wake(OnPopupButton onConfirmed, OnPopupButton onDenied)
        {
            // Base Wake is not called, so the confirm button gets only the validating listener.
            _onConfirmed = onConfirmed;
            confirmButton.onClick.AddListener(OnConfirmButtonClicked);
            denyButton.onClick.AddListener(onDenied.Invoke);

            _inputField.Wake();
            _inputField.onValueChanged.AddListener(OnInputFieldTextChanged);
        }

        public override void Show(PopupData data)
        {
            base.Show(data);

            TwoButtonInputFieldPopupData msgData = data as TwoButtonInputFieldPopupData;
            bool hasError = !string.IsNullOrEmpty(msgData.ErrorText);
            _inputField.SetHasError(hasError, msgData.ErrorText);
            _inputField.InputText = msgData.InputFieldText;
            _inputField.Select();
        }

        private void OnInputFieldTextChanged(string inputFieldText)
        {
            // Forwards the field itself, not the new text, so the data's handler reads whatever it
            // needs from it.
            PopupData.OnInputFieldTextChanged(_inputField);
        }

        public void OnConfirmButtonClicked()
        {
            if (PopupData.Validate(_inputField))
            {
                _onConfirmed();
            }
        }

        public void Localize()
        {
            _inputField.PlaceholderText = Localizer.Get("account_overlay_email_placeholder");
        }

        private void ResetInputField()
        {
            _inputField.InputText = "";
            _inputField.SetHasError(false, "");
        }

        private TwoButtonInputFieldPopupData PopupData => Data as TwoButtonInputFieldPopupData;
        public string InputFieldText => _inputField.InputText;
    }
}
