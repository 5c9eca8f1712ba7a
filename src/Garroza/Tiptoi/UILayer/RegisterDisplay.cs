/*
 * Drives a registration form with a gender dropdown, first and last name fields, an email field
 * and a newsletter toggle, and passes valid input to a caller-supplied callback. Wake wires the
 * fields and buttons. Localize builds the texts, including clickable links whose ids must match
 * the callbacks registered on each TextMeshLinker. OnShow resets the form, registers
 * KeyboardUpdate for per-frame Tab, Enter, Space and arrow handling until OnHide, and moves focus
 * to the dropdown. Fields are fully validated only on submit. After a field is marked as an error,
 * each edit re-validates it, so the error clears once the input is fixed. Focus changes are
 * deferred to the end of the frame through DelayAutoSelection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Garroza.Tiptoi.UILayer
{
    public class RegisterDisplay : AccountDisplay
    {
        [Header("Register")]
        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _headlineTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _subheadingTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _goToLoginTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        Button _goToLoginButton;

        [Space]
        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _registerButtonTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _newsletterHeadTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _newsletterBodyTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        TipToiTextMesh _termsOfServiceTextMesh;

        [InjectedComponent(true)]
        [SerializeField]
        AccountGenderDropdown _accountGenderDropdown;

        [InjectedComponent(true)]
        [SerializeField]
        AccountInputField _prenameInputField;

        [InjectedComponent(true)]
        [SerializeField]
        AccountInputField _surnameInputField;

        [InjectedComponent(true)]
        [SerializeField]
        AccountInputField _emailInputField;

        [InjectedComponent(true)]
        [SerializeField]
        ToggleButton _newsletterToggle;

        [Space]
        [InjectedComponent(true)]
        [SerializeField]
        Button _registerButton;

        /// <summary>
        /// Invoked when the "go to login" button is clicked.
        /// </summary>
        Action _onShowLoginButtonClickCallback;
        /// <summary>
        /// Receives gender, first name, surname, email and the newsletter flag, in the order used
        /// by OnCreateButtonClicked.
        /// </summary>
        Action<AccountGender, string, string, string, bool> _onRequestRegisterCallback;

        /// <summary>
        /// Id of the privacy-policy link in the newsletter info popup. The popup's link dictionary
        /// uses the same key to reach OnInfoPrivacyPolicyClicked.
        /// </summary>
        const string PRIVACY_POLICY_LINK_ID = "PrivacyPolicyLink";


        /// <summary>
        /// Calls the base Wake with the Register kind before wiring anything. Call this once,
        /// because every call adds listeners again.
        /// </summary>
        public void Wake(Action onShowLoginButtonClickCallback, Action<AccountGender, string, string, string, bool> onRequestRegisterCallback)
        {
            Wake(DisplayKind.Register);

            _onShowLoginButtonClickCallback = onShowLoginButtonClickCallback;
            _onRequestRegisterCallback = onRequestRegisterCallback;

            _accountGenderDropdown.Wake(OnGenderSelected);
            _prenameInputField.Wake();
            _surnameInputField.Wake();
            _emailInputField.Wake();

            // Each handler truncates the text and re-validates only a field already in error. New
            // errors therefore appear only on submit, while existing ones clear as the user types.
            _prenameInputField.onValueChanged.AddListener(OnPrenameInputFieldChanged);
            _surnameInputField.onValueChanged.AddListener(OnSurnameInputFieldChanged);
            _emailInputField.onValueChanged.AddListener(OnEmailInputFieldChanged);

            _registerButton.onClick.AddListener(OnCreateButtonClicked);
            _goToLoginButton.onClick.AddListener(OnShowLogin);
        }

        /// <summary>
        /// Safe to call repeatedly, for example on a language change, because both linkers drop
        /// their callbacks before adding new ones. The layout runs last because it measures the
        /// freshly set texts.
        /// </summary>
        public override void Localize()
        {
            _headlineTextMesh.Text = Localizer.Get("account_overlay_register_head");

            _prenameInputField.PlaceholderText = Localizer.Get("account_overlay_register_prename");
            _surnameInputField.PlaceholderText = Localizer.Get("account_overlay_register_surname");
            _emailInputField.PlaceholderText = Localizer.Get("account_overlay_email_placeholder");
            _accountGenderDropdown.Localize();

            _newsletterHeadTextMesh.Text = Localizer.Get("account_overlay_newsletter_head");

            _newsletterBodyTextMesh.Text = Localizer.Get("account_overlay_newsletter_body_format");

            _registerButtonTextMesh.Text = Localizer.Get("account_overlay_register");

            _subheadingTextMesh.Text = Localizer.Get("account_overlay_register_subtitle");
            _goToLoginTextMesh.Text = Localizer.Get("account_overlay_register_subtitle_button");


            // The link ids given here are the keys that the AddCallback calls below must use. The
            // email link uses the address itself as both its text and its id.
            var infoLink = TextMeshLinker.ToLinkText(Localizer.Get("account_overlay_newsletter_additional_info"), "newsletter_info", true);
            var email = TextMeshLinker.ToLinkText("info@company.example", "info@company.example", true);

            // The localized format takes the info link as {0} and the email link as {1}.
            _newsletterBodyTextMesh.Text = string.Format(Localizer.Get("account_overlay_newsletter_body_format"), infoLink, email);

            TextMeshLinker textMeshLinker = _newsletterBodyTextMesh.GetComponent<TextMeshLinker>();
            textMeshLinker.RemoveCallbacks();

            textMeshLinker.AddCallback("newsletter_info", OnNewsletterInfoLinkClicked);
            textMeshLinker.AddCallback("info@company.example", OnNewsletterEmailClicked);

            // The link id is the terms URL itself, so the callback below is registered under the
            // same GetTermsOfServiceUrl value in order to match.
            var termsOfServiceLink = TextMeshLinker.ToLinkText(
                Localizer.Get("account_overlay_register_terms_of_service"),
                ExternalLinks.GetTermsOfServiceUrl(),
                true);

            _termsOfServiceTextMesh.Text = string.Format(Localizer.Get("account_overlay_register_terms_of_service_format"), termsOfServiceLink);

            TextMeshLinker tosTextMeshLinker = _termsOfServiceTextMesh.GetComponent<TextMeshLinker>();
            tosTextMeshLinker.RemoveCallbacks();

            tosTextMeshLinker.AddCallback(ExternalLinks.GetTermsOfServiceUrl(), OnTermsOfServiceClicked);

            // Must follow the text assignments, since the widths come from the texts' preferred
            // widths.
            LayoutSubheading();
        }

        /// <summary>
        /// The IsShown guard keeps a second OnShow from registering KeyboardUpdate twice and from
        /// wiping input the user has already typed.
        /// </summary>
        public override void OnShow()
        {
            if (IsShown)
            {
                return;
            }

            base.OnShow();

            // Keyboard handling is active only while the form is shown. OnHide deregisters it.
            UpdateManager.Instance.RegisterUpdateCallback(KeyboardUpdate);

            // Each new showing starts with an unselected gender, empty fields and no error
            // markers.
            ResetOverlay();

            SelectInputFieldOnShow();
        }

        public override void OnHide()
        {
            // Mirrors the OnShow guard, so deregistering happens only once per showing.
            if (!IsShown)
            {
                return;
            }

            base.OnHide();

            UpdateManager.Instance.DeregisterUpdateCallback(KeyboardUpdate);
        }


        /// <summary>
        /// Clears the three text fields and the gender selection and removes all four error
        /// markers.
        /// </summary>
        void ResetOverlay()
        {
            _accountGenderDropdown.SetToDefault();
            _emailInputField.InputText = string.Empty;
            _prenameInputField.InputText = string.Empty;
            _surnameInputField.InputText = string.Empty;

            ShowValidGender();
            ShowValidPrename();
            ShowValidSurname();
            ShowValidEmail();
        }

        /// <summary>
        /// Sizes the subheading to its text plus 5 units and the login button to its text, then
        /// places both from half of their combined width. For example, with preferred widths 200
        /// and 95 and the rects taking those sizes, the widths are 205 and 95, the total is 300 and
        /// the half is 150. The subheading's x becomes 205 - 150 = 55 and the button's x becomes
        /// 58.
        /// </summary>
        void LayoutSubheading()
        {
            RectTransform subheadingRectTransform = _subheadingTextMesh.GetComponent<RectTransform>();
            RectTransform buttonRectTransform = _goToLoginButton.GetComponent<RectTransform>();

            subheadingRectTransform.sizeDelta = subheadingRectTransform.sizeDelta.CloneAndSetX(_subheadingTextMesh.PreferredWidth + 5.0f);
            buttonRectTransform.sizeDelta = buttonRectTransform.sizeDelta.CloneAndSetX(_goToLoginTextMesh.PreferredWidth);

            float totalSubheadingWidth = subheadingRectTransform.rect.width + buttonRectTransform.rect.width;
            float halfSubheadingWidth = totalSubheadingWidth * 0.5f;

            float subheadingLeftPosition = subheadingRectTransform.rect.width - halfSubheadingWidth;

            subheadingRectTransform.anchoredPosition = subheadingRectTransform.anchoredPosition.CloneAndSetX(
                subheadingLeftPosition);

            buttonRectTransform.anchoredPosition = buttonRectTransform.anchoredPosition.CloneAndSetX(
                subheadingLeftPosition + 3);
        }

        void OnShowLogin()
        {
            _onShowLoginButtonClickCallback();
        }

        /// <summary>
        /// Re-validates only while the dropdown shows an error, so choosing a gender clears that
        /// error without raising a new one.
        /// </summary>
        void OnGenderSelected()
        {
            if (_accountGenderDropdown.GetHasError())
            {
                bool success;
                ValidateGenderDropdown(out success);
            }
        }

        void OnPrenameInputFieldChanged(string text)
        {
            // Caps the text at 99 characters before writing it back and before any re-validation.
            TruncateInputFieldText(ref text);

            _prenameInputField.text = text;

            if (_prenameInputField.GetHasError())
            {
                bool success;
                ValidatePrenameField(out success);
            }
        }

        void OnSurnameInputFieldChanged(string text)
        {
            TruncateInputFieldText(ref text);

            _surnameInputField.text = text;

            if (_surnameInputField.GetHasError())
            {
                bool success;
                ValidateSurnameField(out success);
            }
        }

        void OnEmailInputFieldChanged(string text)
        {
            TruncateInputFieldText(ref text);


            _emailInputField.text = text;

            if (_emailInputField.GetHasError())
            {
                bool success;
                ValidateEmailField(out success);
            }
        }

        /// <summary>
        /// Trims every field first, so whitespace-only names and emails count as empty. All four
        /// validators run without short-circuiting, so every invalid field shows its error at once.
        /// On success the callback fires and focus returns to the dropdown. Otherwise focus goes to
        /// the first invalid field.
        /// </summary>
        void OnCreateButtonClicked()
        {
            _prenameInputField.InputText = _prenameInputField.InputText.Trim();
            _surnameInputField.InputText = _surnameInputField.InputText.Trim();
            _emailInputField.InputText = _emailInputField.InputText.Trim();

            bool genderIsValid;
            ValidateGenderDropdown(out genderIsValid);

            bool prenameIsValid;
            ValidatePrenameField(out prenameIsValid);

            bool surnameIsValid;
            ValidateSurnameField(out surnameIsValid);

            bool emailIsValid;
            ValidateEmailField(out emailIsValid);

            if (genderIsValid && emailIsValid && prenameIsValid && surnameIsValid)
            {
                _onRequestRegisterCallback(_accountGenderDropdown.SelectedGender,
                    _prenameInputField.InputText,
                    _surnameInputField.InputText,
                    _emailInputField.InputText,
                    _newsletterToggle.IsToggled);

                OnInputFieldsValidationSucceeded();
                return;
            }

            OnInputFieldsValidationFailed(genderIsValid, prenameIsValid, surnameIsValid, emailIsValid);
        }

        /// <summary>
        /// Builds the newsletter info popup with three links inserted as {0}, {1} and {2} into the
        /// localized format. Each link's id is a key in the popup's action dictionary. The first
        /// two links use their URL as both text and id, and the third uses PRIVACY_POLICY_LINK_ID.
        /// </summary>
        void OnNewsletterInfoLinkClicked()
        {
            var localizationManager = LocalizationManager.Instance;

            var info1Link = TextMeshLinker.ToLinkText(
                "https://www.company.example/locations/index.html",
                "https://www.company.example/locations/index.html",
                true);

            var info2Link = TextMeshLinker.ToLinkText(
                "https://www.company.example/products/index.html",
                "https://www.company.example/products/index.html",
                true);

            var info3Link = TextMeshLinker.ToLinkText(
                localizationManager.Get("popup_newsletter_info_privacy_policy"),
                PRIVACY_POLICY_LINK_ID,
                true);

            string infoText = string.Format(
                localizationManager.Get("popup_newsletter_info_message_format"),
                info1Link,
                info2Link,
                info3Link);

            MainUI.Instance.ShowPopup(new OneButtonPopupData(
                localizationManager.Get("popup_newsletter_info_head"),
                infoText,
                new PopupButtonData(localizationManager.Get("popup_newsletter_info_button"), null),
                new Dictionary<string, Action>
                {
                    {
                        "https://www.company.example/locations/index.html",
                        OnInfoCompanyLocationsClicked
                    },
                    {
                        "https://www.company.example/products/index.html",
                        OnInfoCompanyProductsClicked
                    },
                    {
                        PRIVACY_POLICY_LINK_ID,
                        OnInfoPrivacyPolicyClicked
                    }
                },
                false));
        }

        /// <summary>
        /// Opens the default mail client through a mailto URL.
        /// </summary>
        void OnNewsletterEmailClicked()
        {
            Application.OpenURL("mailto:info@company.example");
        }

        void OnTermsOfServiceClicked()
        {
            Application.OpenURL(ExternalLinks.GetTermsOfServiceUrl());
        }

        void OnInfoCompanyLocationsClicked()
        {
            Application.OpenURL("https://www.company.example/locations/index.html");
        }

        void OnInfoCompanyProductsClicked()
        {
            Application.OpenURL("https://www.company.example/products/index.html");
        }

        void OnInfoPrivacyPolicyClicked()
        {
            Application.OpenURL(ExternalLinks.GetLegalNoticeUrl());
        }
        
        /// <summary>
        /// Text longer than 99 characters is cut to its first 99. A 120-character input becomes
        /// Remove(99, 21), leaving 99 characters. Shorter text is left as it is.
        /// </summary>
        void TruncateInputFieldText(ref string inputText)
        {
            var maxCharacters = 99;

            if (inputText.Length > maxCharacters)
            {
                inputText = inputText.Remove(maxCharacters, inputText.Length - maxCharacters);
            }                
        }


        /// <summary>
        /// Any gender except None passes. On failure only the dropdown's error is shown.
        /// </summary>
        void ValidateGenderDropdown(out bool success)
        {
            success = _accountGenderDropdown.SelectedGender != AccountGender.None;

            if (!success)
            {
                ShowEmptyGenderError();
                return;
            }

            ShowValidGender();
        }

        /// <summary>
        /// Both checks are computed up front, but the empty case is tested first, so an empty name
        /// gets the "required" message rather than the invalid-characters one.
        /// </summary>
        void ValidatePrenameField(out bool success)
        {
            bool nameIsEmpty = string.IsNullOrEmpty(_prenameInputField.InputText);
            bool nameIsInvalid = !NameStringIsValid(_prenameInputField.InputText);

            success = !nameIsEmpty && !nameIsInvalid;

            if (nameIsEmpty)
            {
                ShowEmptyPrenameError();
                return;
            }
            
            if (nameIsInvalid)
            {
                ShowInvalidPrenameError();
                return;
            }

            ShowValidPrename();
        }

        /// <summary>
        /// Follows the same rules as the first-name check, applied to the surname field.
        /// </summary>
        void ValidateSurnameField(out bool success)
        {
            bool nameIsEmpty = string.IsNullOrEmpty(_surnameInputField.InputText);
            bool nameIsInvalid = !NameStringIsValid(_surnameInputField.InputText);

            success = !nameIsEmpty && !nameIsInvalid;

            if (nameIsEmpty)
            {
                ShowEmptySurnameError();
                return;
            }

            if (nameIsInvalid)
            {
                ShowInvalidSurnameError();
                return;
            }

            ShowValidSurname();
        }

        /// <summary>
        /// Follows the same order: empty is reported before an invalid format, and only one message
        /// is shown per check.
        /// </summary>
        void ValidateEmailField(out bool success)
        {
            bool emailIsEmpty = string.IsNullOrEmpty(_emailInputField.InputText);
            bool emailIsInvalid = !EmailStringIsValid(_emailInputField.InputText);

            success = !emailIsEmpty && !emailIsInvalid;

            if (emailIsEmpty)
            {
                ShowEmptyEmailError();
                return;
            }

            if (emailIsInvalid)
            {
                ShowInvalidEmailFormatError();
                return;
            }

            ShowValidEmail();
        }



        void ShowInvalidEmailFormatError()
        {
            _emailInputField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_login_error_invalid_email_format"));
        }

        void ShowInvalidPrenameError()
        {
            _prenameInputField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_register_error_invalid_characters"));
        }

        void ShowInvalidSurnameError()
        {
            _surnameInputField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_register_error_invalid_characters"));
        }

        /// <summary>
        /// Public so a caller can mark the email field after the register callback reports that the
        /// address is already taken. The error clears as the user edits the field.
        /// </summary>
        public void ShowEmailAlreadyExistsError()
        {
            _emailInputField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_register_error_email_already_exists"));
        }

        void ShowEmptyGenderError()
        {
            _accountGenderDropdown.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_register_error_gender"));
        }

        void ShowEmptyEmailError()
        {
            _emailInputField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_login_error_empty_email"));
        }

        void ShowEmptyPrenameError()
        {
            _prenameInputField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_register_error_prename"));
        }

        void ShowEmptySurnameError()
        {
            _surnameInputField.SetHasError(true, LocalizationManager.Instance.Get("account_overlay_register_error_surname"));
        }



        /// <summary>
        /// The four ShowValid methods clear a control's error state by passing false with an empty
        /// message.
        /// </summary>
        void ShowValidGender()
        {
            _accountGenderDropdown.SetHasError(false, "");
        }

        void ShowValidEmail()
        {
            _emailInputField.SetHasError(false, "");
        }

        void ShowValidPrename()
        {
            _prenameInputField.SetHasError(false, "");
        }

        void ShowValidSurname()
        {
            _surnameInputField.SetHasError(false, "");
        }

        /// <summary>
        /// Runs every frame while the form is shown. It resolves the selected UI object's
        /// Selectable, or null when nothing is selected or the object has none. Each key check is
        /// independent, so several keys pressed in the same frame are all handled, in the order
        /// listed.
        /// </summary>
        void KeyboardUpdate()
        {
            EventSystem eventSystem = EventSystem;
            Optional<GameObject> selectedGameObject = Optional<GameObject>.OfNullable(eventSystem.currentSelectedGameObject);
            Optional<Selectable> selected = Optional<Selectable>.OfNullable(selectedGameObject.IsPresent ? selectedGameObject.Get().GetComponent<Selectable>() : null);

            var leftShiftPressed = Input.GetKey(KeyCode.LeftShift);
            var rightShiftPressed = Input.GetKey(KeyCode.RightShift);
            var shiftIsPresed = leftShiftPressed || rightShiftPressed;

            if (Input.GetKeyDown(KeyCode.Tab) && !shiftIsPresed)
            {
                // Tab without Shift moves forward and Shift+Tab moves backward. The Shift state is
                // read with GetKey, so holding Shift before pressing Tab counts.
                OnKeyboardTab(selected.GetOrElse(null));
            }

            if (Input.GetKeyDown(KeyCode.Tab) && shiftIsPresed)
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

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // All four arrow keys make the same call. Only the dropdown reacts, and only while
                // it holds keyboard focus.
                OnKeyboardArrow(selected.GetOrElse(null));
            }

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                OnKeyboardArrow(selected.GetOrElse(null));
            }

            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                OnKeyboardArrow(selected.GetOrElse(null));
            }

            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                OnKeyboardArrow(selected.GetOrElse(null));
            }
        }

        /// <summary>
        /// Moves forward through gender, first name, surname, email, newsletter and back to gender.
        /// The dropdown and the toggle track their own keyboard selection, so they are tested by
        /// flag and deselected explicitly rather than compared with the selected control. Anything
        /// else, including no selection, lands on the first-name field.
        /// </summary>
        void OnKeyboardTab(Selectable selected)
        {
            if (_accountGenderDropdown.IsSelectedByKeyboard)
            {
                _accountGenderDropdown.DeselectByKeyboard();

                _prenameInputField.Select();
                return;
            }

            if (selected == _prenameInputField)
            {
                _surnameInputField.Select();
                return;
            }

            if (selected == _surnameInputField)
            {
                _emailInputField.Select();
                return;
            }

            if (selected == _emailInputField)
            {
                _newsletterToggle.SelectByKeyboard();
                return;
            }

            if (_newsletterToggle.IsSelectedByKeyboard)
            {
                _newsletterToggle.DeselectByKeyboard();

                _accountGenderDropdown.SelectByKeyboard();
                return;
            }

            _prenameInputField.Select();
        }

        /// <summary>
        /// The reverse cycle: gender, newsletter, email, surname, first name, gender. When nothing
        /// in the cycle is focused, it also falls back to the first-name field.
        /// </summary>
        void OnKeyBoardShiftTab(Selectable selected)
        {
            if (_accountGenderDropdown.IsSelectedByKeyboard)
            {
                _accountGenderDropdown.DeselectByKeyboard();

                _newsletterToggle.SelectByKeyboard();
                return;
            }

            if (selected == _prenameInputField)
            {
                _accountGenderDropdown.SelectByKeyboard();
                return;
            }

            if (selected == _surnameInputField)
            {
                _prenameInputField.Select();
                return;
            }

            if (selected == _emailInputField)
            {
                _surnameInputField.Select();
                return;
            }

            if (_newsletterToggle.IsSelectedByKeyboard)
            {
                _newsletterToggle.DeselectByKeyboard();
                _emailInputField.Select();
                return;
            }

            _prenameInputField.Select();
        }

        /// <summary>
        /// Clears the current UI selection, then submits exactly as the register button does. A
        /// failed validation reselects a field at the end of the frame.
        /// </summary>
        void OnKeyboardEnter(Selectable selected)
        {
            EventSystem.SetSelectedGameObject(null);

            OnCreateButtonClicked();
        }

        /// <summary>
        /// Flips the newsletter toggle only while it holds keyboard focus. Space is otherwise
        /// ignored here.
        /// </summary>
        void OnKeyboardSpace(Selectable selected)
        {
            if (_newsletterToggle.IsSelectedByKeyboard)
            {
                _newsletterToggle.SetToggle(!_newsletterToggle.IsToggled);
            }
        }

        void OnKeyboardArrow(Selectable selected)
        {
            if (_accountGenderDropdown.IsSelectedByKeyboard)
            {
                _accountGenderDropdown.SelectGenderByKeyboard();
            }
        }

        /// <summary>
        /// Public so the form can be refocused from outside. The focus change is deferred like
        /// every other automatic selection.
        /// </summary>
        public void SelectInputFieldOnShow()
        {
            StartCoroutine(DelayAutoSelection(() =>
            {
                _accountGenderDropdown.SelectByKeyboard();
            }));
        }

        /// <summary>
        /// After a successful submit, focus goes back to the dropdown, which starts a new keyboard
        /// cycle.
        /// </summary>
        void OnInputFieldsValidationSucceeded()
        {
            StartCoroutine(DelayAutoSelection(() =>
            {
                _accountGenderDropdown.SelectByKeyboard();
            }));
        }

        /// <summary>
        /// The checks follow the form order, so with both the surname and the email invalid, the
        /// surname field receives focus.
        /// </summary>
        void OnInputFieldsValidationFailed(bool genderIsValid, bool prenameIsValid, bool surnameIsValid, bool emailIsValid)
        {
            StartCoroutine(DelayAutoSelection(() =>
            {
                if (!genderIsValid)
                {
                    _accountGenderDropdown.SelectByKeyboard();
                    return;
                }

                if (!prenameIsValid)
                {
                    _prenameInputField.Select();
                    return;
                }

                if (!surnameIsValid)
                {
                    _surnameInputField.Select();
                    return;
                }

                _emailInputField.Select();
            }));
        }

        /// <summary>
        /// Runs the action after the current frame has finished instead of immediately. Each call
        /// starts its own coroutine, so several pending selections run in the order they were
        /// started.
        /// </summary>
        IEnumerator DelayAutoSelection(Action method)
        {
            yield return new WaitForEndOfFrame();
            method();
        }

        /// <summary>
        /// Shortcut to the shared event system, used for reading and clearing the current
        /// selection.
        /// </summary>
        EventSystem EventSystem => TiptoiEventSystem.Instance.EventSystem;
    }
}
