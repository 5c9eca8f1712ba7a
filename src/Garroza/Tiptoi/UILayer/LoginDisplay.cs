/*
 * Drives the login form of the account overlay: email and password fields, a stay-logged-in
 * toggle, a reset-password popup and a link to registration. Wake stores three callbacks from the
 * caller and connects the field and button listeners. The login callback receives the email,
 * password and toggle state only after both fields pass validation. While the form is shown,
 * KeyboardUpdate is registered with the UpdateManager to handle Tab, Shift+Tab, Space and Enter.
 * Each show clears the fields and errors and then focuses the email field at the end of the frame.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class LoginDisplay : AccountDisplay
    {
        [Header("Login")]
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _headlineTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _subheadingTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _goToRegisterTextMesh;
        [InjectedComponent(true)] [SerializeField] private Button _goToRegisterButton;
        [Space]
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _stayLoggedInButtonTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _loginFailedTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _loginButtonTextMesh;
        [InjectedComponent(true)] [SerializeField] private TipToiTextMesh _resetPasswordButtonTextMesh;
        [InjectedComponent(true)] [SerializeField] private AccountInputField _emailInputField;
        [InjectedComponent(true)] [SerializeField] private AccountInputField _passwordInputField;
        [InjectedComponent(true)] [SerializeField] private ToggleButton _stayLoggedInToggle;
        [Space]
        [InjectedComponent(true)] [SerializeField] private Button _loginButton;
        [InjectedComponent(true)] [SerializeField] private Button _resetPasswordButton;

        /// <summary>
        /// Unused by the methods below.
        /// </summary>
        private const string SWITCH_TO_REGISTER_ID = "LoginDisplay.ShowRegister";

        /// <summary>
        /// Invoked from the go-to-register button.
        /// </summary>
        private Action _onShowRegisterButtonClickCallback;
        /// <summary>
        /// Receives the email, the password and whether the stay-logged-in toggle is on.
        /// </summary>
        private Action<string, string, bool> _onRequestLoginCallback;
        /// <summary>
        /// Receives the email typed into the reset popup and a callback that reopens the popup with
        /// that email and an error message.
        /// </summary>
        private Action<string, Action<string>> _requestNewPasswordCallback;

        /// <summary>
        /// Call this once before showing. A second call would add duplicate listeners. The input
        /// fields are woken here before any listener is attached to them.
        /// </summary>
        public void Wake(
            Action onShowRegisterButtonClickCallback,
            Action<string, string, bool> onRequestLoginCallback,
            Action<string, Action<string>> requestNewPasswordCallback)
        {
            base.Wake(DisplayKind.Login);

            _onShowRegisterButtonClickCallback = onShowRegisterButtonClickCallback;
            _onRequestLoginCallback = onRequestLoginCallback;
            _requestNewPasswordCallback = requestNewPasswordCallback;

            _emailInputField.Wake();
            _passwordInputField.Wake();

            // A lambda adapts the string event to OnEmailFieldTextChanged, which takes the field
            // so the reset popup can pass in its own field.
            _emailInputField.onValueChanged.AddListener((string text) =>
            {
                OnEmailFieldTextChanged(_emailInputField);
            });
            _passwordInputField.onValueChanged.AddListener(OnPasswordFieldTextChanged);

            _loginButton.onClick.AddListener(OnLoginButtonPressed);
            _resetPasswordButton.onClick.AddListener(OnResetPasswordButtonPressed);

            _goToRegisterButton.onClick.AddListener(OnShowRegister);
        }

        public override void Localize()
        {
            _headlineTextMesh.Text = Localizer.Get("account_overlay_login_head");

            _emailInputField.PlaceholderText = Localizer.Get("account_overlay_email_placeholder");
            _passwordInputField.PlaceholderText = Localizer.Get("account_overlay_login_password_placeholder");
            _stayLoggedInButtonTextMesh.Text = Localizer.Get("account_overlay_login_stay_logged_in");

            _loginButtonTextMesh.Text = Localizer.Get("account_overlay_login_login");
            _resetPasswordButtonTextMesh.Text = Localizer.Get("account_overlay_login_password_reset");
            _subheadingTextMesh.Text = Localizer.Get("account_overlay_login_subtitle");
            _goToRegisterTextMesh.Text = Localizer.Get("account_overlay_login_subtitle_button");

            // Runs after the texts are assigned because the layout uses their preferred widths.
            LayoutSubheading();
        }

        public override void OnShow()
        {
            // The guard keeps KeyboardUpdate from being registered twice when OnShow is called on
            // an already shown form.
            if (IsShown) return;

            base.OnShow();

            // Keyboard handling is active only between this call and the matching deregistration
            // in OnHide.
            UpdateManager.Instance.RegisterUpdateCallback(KeyboardUpdate);

            ResetOverlay();
            // The field is cleared before it is focused, so the user starts typing into an empty
            // email field.
            SelectInputFieldOnShow();
        }

        public override void OnHide()
        {
            if (!IsShown) return;

            base.OnHide();

            // Keyboard handling stops here, so no key input reaches a hidden form.
            UpdateManager.Instance.DeregisterUpdateCallback(KeyboardUpdate);
        }

        /// <summary>
        /// Clears entered credentials and every error state, including an authentication error
        /// shown from outside, so nothing from an earlier attempt remains.
        /// </summary>
        private void ResetOverlay()
        {
            _loginFailedTextMesh.Text = string.Empty;

            _emailInputField.InputText = string.Empty;
            _passwordInputField.InputText = string.Empty;

            ShowValidEmail(_emailInputField);
            ShowValidPassword();
            HideAuthenticationError();
        }

        /// <summary>
        /// Sizes the subheading and the register link to their text and places them side by side.
        /// </summary>
        private void LayoutSubheading()
        {
            RectTransform subheadingRecTransform = _subheadingTextMesh.GetComponent<RectTransform>();
            RectTransform goToRegisterButtonRecTransform = _goToRegisterButton.GetComponent<RectTransform>();

            // Add a bit of horizontal padding at the end of the subheading text.
            // Otherwise the last character will slightly overlap with the go to register button.
            const float TEXT_PADDING = 5;
            subheadingRecTransform.sizeDelta =
                subheadingRecTransform.sizeDelta.CloneAndSetX(_subheadingTextMesh.PreferredWidth + TEXT_PADDING);
            goToRegisterButtonRecTransform.sizeDelta =
                goToRegisterButtonRecTransform.sizeDelta.CloneAndSetX(_goToRegisterTextMesh.PreferredWidth);

            // Center the heading and button
            float combinedWidth = (subheadingRecTransform.rect.width + goToRegisterButtonRecTransform.rect.width) / 2.0f;
            // Example: a subheading 200 wide and a link 100 wide give combinedWidth = (200 + 100)
            // / 2 = 150 and centeredHeadingStartX = 200 - 150 = 50. The link is then placed at 53.
            float centeredHeadingStartX = subheadingRecTransform.rect.width - combinedWidth;

            // Offset, so it's perfectly overlapping
            const float BUTTON_X_OFFSET = 3;
            subheadingRecTransform.anchoredPosition =
                subheadingRecTransform.anchoredPosition.CloneAndSetX(centeredHeadingStartX);
            goToRegisterButtonRecTransform.anchoredPosition =
                goToRegisterButtonRecTransform.anchoredPosition.CloneAndSetX(centeredHeadingStartX + BUTTON_X_OFFSET);
        }

        /// <summary>
        /// The email field is cleaned on every edit. Leading and trailing spaces are trimmed and
        /// the text is cut to 99 characters, then written back.
        /// </summary>
        private void OnEmailFieldTextChanged(AccountInputField emailField)
        {
            // Clean user input
            string emailText = emailField.text;
            emailText = emailText.Trim();
            // Email should have a maximum length
            TruncateInputFieldText(ref emailText);

            emailField.InputText = emailText;

            // The field is revalidated only while it already shows an error. The error can then
            // clear as the user corrects the text, but no new error appears until a validation is
            // requested.
            if (emailField.GetHasError())
            {
                ValidateEmailField(emailField, out _);
            }
        }

        private void OnPasswordFieldTextChanged(string text)
        {
            // Password text is stored unchanged. It is not trimmed or truncated, because spaces
            // may be part of the password.
            _passwordInputField.InputText = text;

            // Same rule as for email: an existing error is rechecked live.
            if (_passwordInputField.GetHasError())
            {
                ValidatePasswordField(out _);
            }
        }

        private void OnLoginButtonPressed()
        {
            // Validate input
            ValidateEmailField(_emailInputField, out bool emailIsValid);
            ValidatePasswordField(out bool passwordIsValid);

            if (emailIsValid && passwordIsValid)
            {
                // Uses the already cleaned InputText values, not the raw field text.
                _onRequestLoginCallback(
                    _emailInputField.InputText,
                    _passwordInputField.InputText,
                    _stayLoggedInToggle.IsToggled);

                // Focus returns to the email field after a request is sent.
                OnInputFieldsValidationSucceeded();
            }
            else
            {
                // Focus moves to the first invalid field. Email wins when both are invalid.
                OnInputFieldsValidationFailed(emailIsValid, passwordIsValid);
            }
        }

        private void OnShowRegister()
        {
            _onShowRegisterButtonClickCallback();
        }

        private void OnResetPasswordButtonPressed()
        {
            // The popup starts with an empty input and no error. It reuses the bool-returning
            // email validation and the cleaning handler on its own input field.
            MainUI.Instance.ShowPopup(new TwoButtonInputFieldPopupData(
                Localizer.Get("popup_reset_password_head"),
                Localizer.Get("popup_reset_password_message"),
                string.Empty,
                string.Empty,
                new PopupButtonData(
                    Localizer.Get("popup_reset_password_confirm"),
                    OnResetPasswordPopupConfirmPressed),
                new PopupButtonData(
                    Localizer.Get("popup_reset_password_decline"),
                    null),
                ValidateEmailField,
                OnEmailFieldTextChanged
            ));
        }

        private void OnResetPasswordPopupConfirmPressed()
        {
            // Reads the popup's text directly. The popup's validator is the only check on this
            // text before it goes to the callback.
            string userEmailFromPopupText = MainUI.Instance.TwoButtonInputFieldPopup.InputFieldText;

            _requestNewPasswordCallback(userEmailFromPopupText, OnResetPasswordNonExistentEmailCallback);
        }

        /// <summary>
        /// Rebuilds the same popup, this time filled in with the email and an error text, so the
        /// user can correct the address and confirm again.
        /// </summary>
        private void OnResetPasswordNonExistentEmailCallback(string userEmail)
        {
            MainUI.Instance.ShowPopup(new TwoButtonInputFieldPopupData(
                Localizer.Get("popup_reset_password_head"),
                Localizer.Get("popup_reset_password_message"),
                userEmail,
                Localizer.Get("account_overlay_login_error_nonexistent_email"),
                new PopupButtonData(
                    Localizer.Get("popup_reset_password_confirm"),
                    OnResetPasswordPopupConfirmPressed),
                new PopupButtonData(
                    Localizer.Get("popup_reset_password_decline"),
                    null),
                ValidateEmailField,
                OnEmailFieldTextChanged
            ));
        }

        /// <summary>
        /// Example: a 120-character string gives Remove(99, 21), which leaves the first 99
        /// characters. Text of 99 characters or fewer is left unchanged.
        /// </summary>
        private void TruncateInputFieldText(ref string inputText)
        {
            const ushort MAX_INPUT_FIELD_TEXT_LENGTH = 99;

            if (inputText.Length > MAX_INPUT_FIELD_TEXT_LENGTH)
            {
                inputText = inputText.Remove(MAX_INPUT_FIELD_TEXT_LENGTH, inputText.Length - MAX_INPUT_FIELD_TEXT_LENGTH);
            }
        }

        /// <summary>
        /// Returns the result as a bool so this method can be passed to the popup as a validator.
        /// It updates the field's error display as well.
        /// </summary>
        private bool ValidateEmailField(AccountInputField emailField)
        {
            ValidateEmailField(emailField, out var result);
            return result;
        }

        private void ValidateEmailField(AccountInputField emailField, out bool success)
        {
            var enteredEmail = emailField.InputText;

            // An empty email gets its own message, which takes priority over the format check.
            if (string.IsNullOrEmpty(enteredEmail))
            {
                ShowEmptyEmailError(emailField);
                success = false;
                return;
            }

            if (!EmailStringIsValid(enteredEmail))
            {
                ShowInvalidEmailFormatError(emailField);
                success = false;
                return;
            }

            ShowValidEmail(emailField);
            success = true;
        }

        private void ValidatePasswordField(out bool success)
        {
            if (string.IsNullOrEmpty(_passwordInputField.InputText))
            {
                ShowEmptyPasswordError();
                success = false;
                return;
            }

            ShowValidPassword();
            success = true;
        }

        private void ShowValidEmail(AccountInputField emailField)
        {
            emailField.SetHasError(false, "");
        }

        private void ShowInvalidEmailFormatError(AccountInputField emailField)
        {
            emailField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_login_error_invalid_email_format"));
        }

        private void ShowEmptyEmailError(AccountInputField emailField)
        {
            emailField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_login_error_empty_email"));
        }

        private void ShowValidPassword()
        {
            _passwordInputField.SetHasError(false, "");
        }

        private void ShowEmptyPasswordError()
        {
            _passwordInputField.SetHasError(true,
                LocalizationManager.Instance.Get("account_overlay_login_error_empty_password"));
        }

        /// <summary>
        /// Public so the owner can report a rejected login. It stays visible until the next show
        /// resets the form.
        /// </summary>
        public void ShowAuthenticationError()
        {
            _loginFailedTextMesh.Text = LocalizationManager.Instance.Get("account_overlay_login_error_login_failed");
        }

        private void HideAuthenticationError()
        {
            _loginFailedTextMesh.Text = string.Empty;
        }

        private EventSystem EventSystem => TiptoiEventSystem.Instance.EventSystem;

        /**
        * The keyboard interactions on the LoginPopup are processed globally via a callback registered to the UpdateManager.
        * We will parse for specific key codes to select the appropriate interaction logic.
        */

        private void KeyboardUpdate()
        {
            // Both lookups are wrapped because nothing may be selected, or the selected object may
            // have no Selectable component. In those cases the handlers receive null.
            Optional<GameObject> selectedGameObject = Optional<GameObject>.OfNullable(EventSystem.currentSelectedGameObject);
            Optional<Selectable> selected = Optional<Selectable>.OfNullable(selectedGameObject.IsPresent ? selectedGameObject.Get().GetComponent<Selectable>() : null);

            bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            // Shift splits Tab into forward and backward moves, so only one of these two branches
            // runs for a single key press.
            if (Input.GetKeyDown(KeyCode.Tab) && !shift)
            {
                OnKeyboardTab(selected.GetOrElse(null));
            }

            if (Input.GetKeyDown(KeyCode.Tab) && shift)
            {
                OnKeyBoardShiftTab(selected.GetOrElse(null));
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                OnKeyboardSpace(selected.GetOrElse(null));
            }

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnKeyboardEnter(selected.GetOrElse(null));
            }
        }

        /// <summary>
        /// The toggle tracks keyboard focus with its own flag, not through the selected object.
        /// That is why it is checked after the two fields are compared.
        /// </summary>
        private void OnKeyboardTab(Selectable selected)
        {
            // tab forwards through the :
            // emailField->passwordField->stayLoggedInToggle->emailField

            if (selected == _emailInputField)
            {
                _passwordInputField.Select();
            }
            else if (selected == _passwordInputField)
            {
                _stayLoggedInToggle.SelectByKeyboard();
            }
            else if (_stayLoggedInToggle.IsSelectedByKeyboard)
            {
                _stayLoggedInToggle.DeselectByKeyboard();
                _emailInputField.Select();
            }
            else // tab was pressed
            {
                // Any other selection, including none, starts the cycle at the email field.
                _emailInputField.Select();
            }
        }

        private void OnKeyBoardShiftTab(Selectable selected)
        {
            // tab backwards through the :
            // emailField->stayLoggedInToggle->passwordField->emailField

            if (selected == _emailInputField)
            {
                _stayLoggedInToggle.SelectByKeyboard();
            }
            else if (selected == _passwordInputField)
            {
                _emailInputField.Select();
            }
            else if (_stayLoggedInToggle.IsSelectedByKeyboard)
            {
                // Clears the toggle's flag before moving on, so it does not stay marked as
                // selected.
                _stayLoggedInToggle.DeselectByKeyboard();
                _passwordInputField.Select();
            }
            else // tab was pressed
            {
                _emailInputField.Select();
            }
        }

        private void OnKeyboardEnter(Selectable selected)
        {
            // clear the current selection to emulate a ui event via mouse or stylus
            EventSystem.SetSelectedGameObject(null);

            // When the reset-password popup is open, Enter confirms the popup instead of
            // submitting the login.
            if (MainUI.Instance.PopupIsShown(PopupKind.TwoButtonInputField))
            {
                MainUI.Instance.TwoButtonInputFieldPopup.OnConfirmButtonClicked();
            }
            else
            {
                OnLoginButtonPressed();
            }
        }

        private void OnKeyboardSpace(Selectable selected)
        {
            // Space flips the toggle only while it holds keyboard focus. Otherwise the key is left
            // to the focused field.
            if (_stayLoggedInToggle.IsSelectedByKeyboard)
            {
                _stayLoggedInToggle.SetToggle(!_stayLoggedInToggle.IsToggled);
            }
        }
        // Has to be an update callback as _emailInputField.Select()
        // only works in the next frame after OnShow() was called.
        // If it's not working, the user has to press tab twice before being able to input the email address
        public void SelectInputFieldOnShow()
        {
            UpdateManager.Instance.WaitToEndOfFrameThen(() =>
           {
               _emailInputField.Select();
           });
        }

        /// <summary>
        /// Deferred to the end of the frame for the same reason as SelectInputFieldOnShow. This
        /// also restores focus after Enter cleared the selection.
        /// </summary>
        private void OnInputFieldsValidationSucceeded()
        {
            UpdateManager.Instance.WaitToEndOfFrameThen(() =>
            {
                _emailInputField.Select();
            });
        }

        private void OnInputFieldsValidationFailed(bool emailIsValid, bool passwordIsValid)
        {
            // The validity flags are captured by value, so the deferred focus uses the result of
            // this press.
            UpdateManager.Instance.WaitToEndOfFrameThen(() =>
            {
                if (!emailIsValid)
                {
                    _emailInputField.Select();
                }
                else
                {
                    _passwordInputField.Select();
                }
            });
        }
    }
}
