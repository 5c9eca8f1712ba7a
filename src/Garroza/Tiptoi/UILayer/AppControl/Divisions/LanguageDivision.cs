/*
 * Keeps the manager's language and the connected pen's language in agreement through a chain of
 * popups, where each button calls the next step. A chain starts either when a pen connects, via
 * PerformStartupLanguageCheck with no requested language, or from the language switcher, via
 * OnLanguageSwitchInput with the chosen language. StartChainOfLanguageChecks stores the completion
 * callback and the requested language, which later steps read. Branches end in Complete, Cancel,
 * pen initialization, a pen language change, or a manager language change. A manager change
 * reboots the app controller and resumes in OnAppControllerRebootCompleted. Wake must run first,
 * because the UI controller is reached through the stored app controller.
 */
using System;
using System.Linq;
using UnityEngine;

using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using Garroza.Tiptoi.PenAccess;
using Garroza.Tiptoi.UILayer;

using LanguageEnum = Garroza.Tiptoi.Common.Language;

namespace Garroza.Tiptoi.UILayer.AppControl.Divisions {

    /// <summary>
    /// Inspects the manager and the tiptoi pen each time the pen is connected
    /// and makes sure that their languages are always in sync.
    /// Allows to change both systems' language simultaneously.
    /// </summary>
    public class LanguageDivision : MonoBehaviour {
        AppController _appController = null;

        /// <summary>
        /// Completion callback of the current chain. It is replaced whenever a chain starts,
        /// invoked by Complete, and not cleared afterwards.
        /// </summary>
        OnComplete _onCompleted = null;
        /// <summary>
        /// Continuation to run once the app controller finishes rebooting after a manager language
        /// change. Only one can be pending at a time.
        /// </summary>
        OnComplete _onManagerLanguageSwitchComplete = null;

        public void Wake(AppController appController) {
            _appController = appController;
            // Assigning rather than subscribing makes this division the sole handler of switch
            // requests.
            UserInterfaceController.LanguageSwitcher.OnLanguageSwitchRequest = OnLanguageSwitchInput;
        }

        /// <summary>
        /// Entry point when a pen connects. Without a pen it goes through Cancel, which then
        /// completes with the caller's callback.
        /// </summary>
        public void PerformStartupLanguageCheck(OnComplete onCompleted = null) {
            Debug.Log("AppControllerLanguageDivision.PerformStartupLanguageCheck()");
            MainUI.Instance.HideAllPopups();

            if (PenIsConnectedAndReady) {
                StartChainOfLanguageChecks(onCompleted);
            }
            else {
                _onCompleted = onCompleted;
                Cancel();
            }
        }

        public void CancelStartupLanguageCheck() {
            Cancel();
        }

        void OnLanguageSwitchInput(LanguageKind languageKind) {
            Debug.Log("AppControllerLanguageDivision.OnSwitchLanguage()");

            // With installs queued, the switch proceeds only after the user confirms cancelling
            // them. The deny button carries no action, so the queue and the language stay as they
            // are.
            if (!PenController.InstallQueueIsEmpty) {
                MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                        LanguageHelper.GetText("popup_installations_will_cancel_head"),
                        LanguageHelper.GetText("popup_installations_will_cancel_message"),
                        new PopupButtonData(LanguageHelper.GetText("popup_installations_will_cancel_confirm"), () => {
                            PenController.InstallDivision.ForceCancelQueueAndClear();
                            StartChainOfLanguageChecks(null, LanguageHelper.ConvertLanguageKindToLanguage(languageKind));
                        }),
                        new PopupButtonData(LanguageHelper.GetText("popup_installations_will_cancel_deny"))));
            }
            else {
                StartChainOfLanguageChecks(null, LanguageHelper.ConvertLanguageKindToLanguage(languageKind));
            }
        }

        /// <summary>
        /// UNINITIALIZED as userLanguage marks a startup check; any other value is a user request.
        /// The switcher's none entry converts to UNINITIALIZED and is therefore treated like a
        /// startup check. User switches pass a null callback, which replaces whatever was stored.
        /// </summary>
        void StartChainOfLanguageChecks(OnComplete onCompleted = null, LanguageEnum userLanguage = LanguageEnum.UNINITIALIZED) {
            _onCompleted = onCompleted;
            CurrentUserLanguage = userLanguage;
            CheckPenConnection();
        }

        void CheckPenConnection() {
            Debug.Log("AppControllerLanguageDivision.CheckPenConnection()");

            if (PenIsConnectedAndReady) {
                CheckPenInitialization();
            }
            else {
                CheckManagerLanguageSwitchWithoutPen();
            }
        }

        void CheckPenInitialization() {
            Debug.Log("AppControllerLanguageDivision.CheckPenInitialization()");

            // Get is safe to call here only because CheckPenConnection has just confirmed a pen is
            // present.
            if (PenController.CurrentPen.Get().IsInitialized) {
                CheckPenLanguageSupportWhenPenIsInitialized();
            }
            else {
                CheckPenLanguageSupportWhenPenIsNotInitialized();
            }
        }

        void CheckManagerLanguageSwitchWithoutPen() {
            Debug.Log("AppControllerLanguageDivision.CheckManagerLanguage()");

            // Without a pen only the manager can change. A popup appears only when the user asked
            // for a language other than the current one; a startup check completes at once.
            if (CurrentUserLanguage != LanguageEnum.UNINITIALIZED && CurrentUserLanguage != CurrentManagerLanguage) {
                MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                    LanguageHelper.GetText("popup_switch_manager_language_head"),
                    LanguageHelper.GetText("popup_switch_manager_language_message"),
                    new PopupButtonData(LanguageHelper.GetText("popup_switch_manager_language_button_confirm"), SwitchManagerToUserLanguageAndComplete),
                    new PopupButtonData(LanguageHelper.GetText("popup_switch_manager_language_button_deny"), Complete)));
            }
            else {
                Complete();
            }
        }

        void CheckPenLanguageSupportWhenPenIsInitialized() {
            Debug.Log("AppControllerLanguageDivision.CheckPenLanguageSupportWhenPenIsInitialized()");

            // A user request is either offered for both systems together or refused when the pen
            // lacks that language. No manager-only switch is offered in this branch.
            if (CurrentUserLanguage != LanguageEnum.UNINITIALIZED) {
                if (PenSupportsLanguage(CurrentUserLanguage)) {
                    MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                        LanguageHelper.GetText("popup_switch_manager_and_pen_language_head"),
                        LanguageHelper.GetText("popup_switch_manager_and_pen_language_message"),
                        new PopupButtonData(LanguageHelper.GetText("popup_switch_manager_and_pen_language_button_confirm"), SwitchManagerAndPenToUserLanguageAndComplete),
                        new PopupButtonData(LanguageHelper.GetText("popup_switch_manager_and_pen_language_button_deny"), Complete)));
                }
                else {
                    MainUI.Instance.ShowPopup(new OneButtonPopupData(
                        LanguageHelper.GetText("popup_pen_does_not_support_language_switch_head"),
                        LanguageHelper.GetText("popup_pen_does_not_support_language_switch_message"),
                        new PopupButtonData(LanguageHelper.GetText("popup_pen_does_not_support_language_switch_button"), Complete)));
                }
            }
            else {
                Debug.Log("Pen supports language " + CurrentManagerLanguage + ": " + PenSupportsLanguage(CurrentManagerLanguage));
                // Startup case: with the manager in GERMAN, the pen in FRENCH, and the pen
                // supporting both, the three-button popup offers manager to French, pen to German,
                // or cancel. If the pen did not support GERMAN, the manager is switched to the
                // pen's language with no alternative.
                if (PenSupportsLanguage(CurrentManagerLanguage)) {
                    // An unknown pen language, or matching languages, needs no action.
                    if (CurrentPenLanguage != LanguageEnum.UNINITIALIZED && CurrentPenLanguage != CurrentManagerLanguage) {
                        MainUI.Instance.ShowPopup(new ThreeButtonPopupData(
                            LanguageHelper.GetText("popup_pen_connected_manager_runs_supported_language_head"),
                            LanguageHelper.GetText("popup_pen_connected_manager_runs_supported_language_message"),
                            new PopupButtonData(LanguageHelper.GetText("popup_pen_connected_manager_runs_supported_language_button_1"), SwitchManagerToPenLanguageAndComplete),
                            new PopupButtonData(LanguageHelper.GetText("popup_pen_connected_manager_runs_supported_language_button_2"), SwitchPenToManagerLanguage),
                            new PopupButtonData(LanguageHelper.GetText("popup_pen_connected_manager_runs_supported_language_button_3"), Cancel)));
                    }
                    else {
                        Complete();
                    }
                }
                else {
                    MainUI.Instance.ShowPopup(new OneButtonPopupData(
                        LanguageHelper.GetText("popup_manager_will_switch_language_head"),
                        LanguageHelper.GetText("popup_manager_will_switch_language_message"),
                        new PopupButtonData(LanguageHelper.GetText("popup_manager_will_switch_language_button"), SwitchManagerToPenLanguageAndComplete)));
                }
            }
        }

        void SwitchManagerAndPenToUserLanguageAndComplete() {
            // The manager switch runs first, and the pen switch is its continuation after the
            // reboot, still using the stored CurrentUserLanguage.
            SwitchManagerLanguage(CurrentUserLanguage, SwitchPenToUserLanguage);
        }

        void CheckPenLanguageSupportWhenPenIsNotInitialized() {
            Debug.Log("AppControllerLanguageDivision.CheckPenLanguageSupportWhenPenIsNotInitialized()");

            // An uninitialized pen is initialized in the manager's language, so the manager must
            // first run a language the pen supports.
            if (!PenSupportsLanguage(CurrentManagerLanguage)) {
                // With exactly one supported language the target is unambiguous, so a switch is
                // offered. Otherwise the user is only told which languages to pick from.
                if (PenController.CurrentPen.Get().SupportedLanguages.Count == 1) {
                    MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                        LanguageHelper.GetText("popup_manager_must_switch_to_pen_language_head"),
                        LanguageHelper.GetText("popup_manager_must_switch_to_pen_language_message"),
                        new PopupButtonData(LanguageHelper.GetText("popup_manager_must_switch_to_pen_language_button_confirm"), SwitchManagerToPenAndInitialize),
                        new PopupButtonData(LanguageHelper.GetText("popup_manager_must_switch_to_pen_language_button_deny"), Cancel)));
                }
                else {
                    string supportedLanguages = "";
                    // Builds a comma-separated list; for three languages this gives name1, name2,
                    // name3, because the separator is added after every entry but the last.
                    for (int i = 0; i < PenController.CurrentPen.Get().SupportedLanguages.Count; i++) {
                        supportedLanguages += LanguageHelper.GetLocalizedLanguageNameByLanguage(PenController.CurrentPen.Get().SupportedLanguages[i]);
                        if (i < PenController.CurrentPen.Get().SupportedLanguages.Count - 1) {
                            supportedLanguages += ", ";
                        }
                    }

                    // This popup carries no continuation, so the chain does not reach Complete
                    // from here.
                    MainUI.Instance.ShowPopup(new PopupData(
                        LanguageHelper.GetText("popup_manager_must_switch_to_supported_language_head"),
                        string.Format(LanguageHelper.GetText("popup_manager_must_switch_to_supported_language_message"), supportedLanguages)));
                }
            }
            else {
                MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                    LanguageHelper.GetText("popup_pen_will_be_initialized_head"),
                    LanguageHelper.GetText("popup_pen_will_be_initialized_message"),
                    new PopupButtonData(LanguageHelper.GetText("popup_pen_will_be_initialized_button_confirm"), InitializePen),
                    new PopupButtonData(LanguageHelper.GetText("popup_pen_will_be_initialized_button_deny"), Cancel)));
            }
        }

        void SwitchManagerToPenAndInitialize() {
            Debug.Log("AppControllerLanguageDivision.SwitchManagerToPenAndInitialize()");
            // Index 0 is the pen's only supported language, since this is reached only from the
            // single-language branch.
            SwitchManagerLanguage(PenController.CurrentPen.Get().SupportedLanguages[0], InitializePen);
        }

        void SwitchManagerToUserLanguageAndComplete() {
            Debug.Log("AppControllerLanguageDivision.SwitchManagerToUserLanguageAndComplete()");
            SwitchManagerLanguage(CurrentUserLanguage, Complete);
        }

        void SwitchPenToUserLanguage() {
            Debug.Log("AppControllerLanguageDivision.SwitchPenToUserLanguageAndComplete()");
            SwitchPenLanguage(CurrentUserLanguage);
        }

        void SwitchManagerToPenLanguageAndComplete() {
            Debug.Log("AppControllerLanguageDivision.SwitchManagerToPenLanguageAndComplete()");
            SwitchManagerLanguage(CurrentPenLanguage, Complete);
        }

        void SwitchPenToManagerLanguage() {
            Debug.Log("AppControllerLanguageDivision.SwitchPenToManagerLanguageAndComplete()");
            SwitchPenLanguage(CurrentManagerLanguage);
        }

        void InitializePen() {
            Debug.Log("AppControllerLanguageDivision.InitializePen()");
            MainUI.Instance.ShowPopup(new ProgressPopupData(
                LanguageHelper.GetText("popup_pen_is_initializing_head"),
                LanguageHelper.GetText("popup_pen_is_initializing_message")));
            // Progress values drive the progress popup opened above; on completion
            // OnPenInitialized swaps it for a result popup.
            PenController.InitializePen(OnPenInitialized, OnPenInitializationProgress);
        }

        void OnPenInitializationProgress(float progress) {
            MainUI.Instance.SetProgressPopupProgress(progress);
        }

        void OnPenInitialized(Firmware firmware) {
            MainUI.Instance.HidePopup(PopupKind.Progress);
            MainUI.Instance.ShowPopup(new PopupData(
                LanguageHelper.GetText("popup_pen_initialization_completed_head"),
                LanguageHelper.GetText("popup_pen_initialization_completed_message")));
        }

        void SwitchPenLanguage(LanguageEnum language) {
            Debug.Log("AppControllerLanguageDivision.SwitchPenLanguage()");
            MainUI.Instance.ShowPopup(new ProgressPopupData(
                LanguageHelper.GetText("popup_pen_language_is_changing_head"),
                LanguageHelper.GetText("popup_pen_language_is_changing_message")));

            // OnPenLanguageSwitchProgress updates the progress popup shown above, and
            // OnPenLanguageChangeCompleted closes it and shows the result.
            PenController.ChangePenLanguage(language, OnPenLanguageChangeCompleted, OnPenLanguageSwitchProgress);
        }

        void OnPenLanguageSwitchProgress(float progress) {
            MainUI.Instance.SetProgressPopupProgress(progress);
        }

        void OnPenLanguageChangeCompleted(Firmware firmware) {
            MainUI.Instance.HidePopup(PopupKind.Progress);
            MainUI.Instance.ShowPopup(new PopupData(
                LanguageHelper.GetText("popup_pen_lanuguage_change_completed_head"),
                LanguageHelper.GetText("popup_pen_lanuguage_change_completed_message")));
        }

        /// <summary>
        /// Does nothing without a pen, and throws when the pen reports no language, since the
        /// manager cannot be set to UNINITIALIZED. It switches, and then completes, only when the
        /// two languages differ.
        /// </summary>
        public void SetManagerToPenLanguage() {
            if (!PenIsConnectedAndReady) {
                return;
            }

            if (CurrentPenLanguage == LanguageEnum.UNINITIALIZED) {
                throw new InvalidOperationException(string.Format("Forbidden: Cannot set manager to {0}", CurrentPenLanguage));
            }

            if (CurrentManagerLanguage != CurrentPenLanguage) {
                SwitchManagerLanguage(CurrentPenLanguage, Complete);
            }
        }

        void SwitchManagerLanguage(LanguageEnum language, OnComplete onComplete) {
            Debug.Log("AppControllerLanguageDivision.SwitchManagerLanguage() - Switch to language: " + language);
            MainUI.Instance.ShowPopup(new BusyPopupData(
                LanguageHelper.GetText("popup_manager_language_is_changing_head"),
                LanguageHelper.GetText("popup_manager_language_is_changing_message")));

            // Stored because the reboot reports back through OnAppControllerRebootCompleted, which
            // takes no arguments. A second switch before the reboot ends would replace it.
            _onManagerLanguageSwitchComplete = onComplete;

            // The current config and catalog are captured before the language changes, and cleared
            // once the reboot has finished.
            LanguageSwitchBackup.Fetch(ManagerController.Config.Get(), ManagerController.Catalog.Get());
            ManagerController.SetLanguage(language);
            _appController.EnterReboot(OnAppControllerRebootCompleted);
        }

        void OnAppControllerRebootCompleted() {
            // After the reboot CurrentManagerLanguage already returns the new language, so the UI
            // is localized to it before the download screen is requested.
            UserInterfaceController.Localize(LanguageHelper.ConvertLanguageToLanguageKind(CurrentManagerLanguage));
            MainUI.Instance.RequestShowScreen(ContentScreenKind.Download, Optional<ContentScreenData>.Empty());
            MainUI.Instance.HidePopup(PopupKind.Busy);

            LanguageSwitchBackup.Clear();

            // Runs last, after the busy popup is hidden, so the continuation can show its own
            // popups.
            _onManagerLanguageSwitchComplete();
        }

        void Cancel() {
            Debug.Log("AppControllerLanguageDivision.Cancel()");

            // With a pen still connected, Cancel does not complete; it only asks the user to
            // disconnect the pen.
            if (PenIsConnectedAndReady) {
                MainUI.Instance.ShowPopup(new PopupData(
                    LanguageHelper.GetText("popup_disconnect_pen_on_cancel_head"),
                    LanguageHelper.GetText("popup_disconnect_pen_on_cancel_message")));
            }
            else {
                Complete();
            }
        }

        void Complete() {
            Debug.Log("AppControllerLanguageDivision.Complete()");
            // The stored callback runs first, then PenController is told the check finished. This
            // happens for user-initiated chains too.
            _onCompleted?.Invoke();
            PenController.OnPenStartupLanguageCheckComplete();
        }

        /// <summary>
        /// Checks only that PenController holds a pen; whether the pen is initialized is checked
        /// separately.
        /// </summary>
        bool PenIsConnectedAndReady {
            get { return PenController.CurrentPen.IsPresent; }
        }

        bool PenSupportsLanguage(LanguageEnum language) {
            return PenController.CurrentPen.Get().SupportedLanguages.Contains(language);
        }

        LanguageEnum CurrentManagerLanguage {
            get { return ManagerController.GetLanguage(); }
        }

        /// <summary>
        /// Returns UNINITIALIZED without a pen, so the checks can compare languages even when none
        /// is connected.
        /// </summary>
        LanguageEnum CurrentPenLanguage {
            get {
                if(!PenIsConnectedAndReady) {
                    return LanguageEnum.UNINITIALIZED;
                }
                else {
                    return PenController.CurrentPen.Get().Language;
                }
            }
        }

        /// <summary>
        /// UNINITIALIZED unless the chain came from a user request; it is set at the start of every
        /// chain.
        /// </summary>
        LanguageEnum CurrentUserLanguage { get; set; }

        #region References

        /// <summary>
        /// These are resolved on every access, so each step sees the current services.
        /// </summary>
        PenController PenController {
            get { return TiptoiServices.PenController; }
        }

        ManagerController ManagerController {
            get { return TiptoiServices.ManagerController; }
        }

        UserInterfaceController UserInterfaceController {
            get { return _appController.UserInterfaceController; }
        }

        #endregion
    }
}
