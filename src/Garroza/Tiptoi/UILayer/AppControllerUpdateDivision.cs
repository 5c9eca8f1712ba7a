/*
 * Checks for an app update and walks the user through it before startup carries on.
 * StartUpdateChecks stores the completion callback, then asks the manager whether an update is
 * required or available and shows the matching two-button dialogue, or completes at once when
 * neither is true. Accepting either dialogue downloads the installer behind a progress popup and
 * then offers to install it, which starts the installer and quits the app. Declining an available
 * update completes the checks; declining a required one quits.
 */
using System;
using System.Diagnostics;
using System.IO;
using Garroza.Tiptoi.Common;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Garroza.Tiptoi.UILayer
{
    public class AppControllerUpdateDivision : MonoBehaviour
    {
        public void StartUpdateChecks(Action onComplete)
        {
            // Only one run at a time: while a callback is stored, further calls log a warning and
            // return without ever calling their own callback.
            if (_onUpdateChecksComplete.IsPresent)
            {
                Debug.LogWarning("StartUpdateChecks(), another updateCheck is currently running");
                return;
            }
            _onUpdateChecksComplete = Optional<Action>.Of(onComplete);
            
            // Exceptions thrown while reading the update flags or showing a dialogue go to the
            // manager's error handler.
            try
            {
                if (ManagerController.UpdateIsRequired)
                {
                    ShowUpdateRequiredDialogue();
                }
                else if (ManagerController.UpdateIsAvailable)
                {
                    ShowUpdateAvailableDialogue();
                }
                else
                {
                    OnUpdateChecksComplete();
                }
            }
            catch (Exception exception)
            {
                ManagerErrorHandler.OnCompareAppUpdateError(exception);
            }
        }
        
        private void DownloadUpdate()
        {
            ShowDownloadProgressPopup();
            
            // A config must be present, since Get is called on it; progress and completion arrive
            // through the callbacks below.
            ManagerController.Config.Get().Manager.LoadFile(
                OnDownloadComplete,
                ManagerErrorHandler.OnDownloadAppUpdateFileError,
                OnDownloadProgress
            );
        }

        private static void OnDownloadProgress(float progress)
        {
            // Progress is dropped unless the progress popup is on screen.
            if (MainUI.Instance.PopupIsShown(PopupKind.Progress))
            {
                MainUI.Instance.SetProgressPopupProgress(progress);
            }
        }
        
        private void OnDownloadComplete(string filePath)
        {
            _installerFilePath = Optional<string>.Of(filePath);
            ShowInstallPopup();
        }
        
        private void InstallUpdate()
        {
            // Reached only from the install popup, which appears after OnDownloadComplete has
            // stored the path, so the path is present here.
            string installerFilePath = _installerFilePath.Get();
            string installDirectoryPath = Path.GetDirectoryName(installerFilePath);
            
            // The bare file name is started through the shell with the installer's own folder as
            // working directory, so the name resolves to the downloaded file; the app quits right
            // after.
            Process.Start(new ProcessStartInfo()
            {
                FileName = Path.GetFileName(installerFilePath),
                WorkingDirectory = installDirectoryPath,
                UseShellExecute = true,
            });

            AppController.Instance.RequestApplicationQuit();
        }

        /// <summary>
        /// The callback runs before the state is reset, so a StartUpdateChecks call made from
        /// inside it still finds a callback stored and is refused. This runs only when no update
        /// applies or an available update is declined; the install and required-decline paths quit
        /// instead.
        /// </summary>
        private void OnUpdateChecksComplete()
        {
            _onUpdateChecksComplete.Get().Invoke();
            _onUpdateChecksComplete = Optional<Action>.Empty();
            _installerFilePath = Optional<string>.Empty();
        }

        private void ShowUpdateAvailableDialogue()
        {
            MainUI.Instance.HidePopup(PopupKind.Busy);
            LocalizationManager localizer = LocalizationManager.Instance;
            MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                localizer.Get("popup_manager_update_available_head"),
                localizer.Get("popup_manager_update_available_message"),
                new PopupButtonData(localizer.Get("popup_manager_update_available_accept"), OnUpdateAvailableAccepted),
                new PopupButtonData(localizer.Get("popup_manager_update_available_decline"), OnUpdateAvailableDeclined)
            ));
        }
        
        private void ShowUpdateRequiredDialogue()
        {
            MainUI.Instance.HidePopup(PopupKind.Busy);
            LocalizationManager localizer = LocalizationManager.Instance;
            MainUI.Instance.ShowPopup(new TwoButtonPopupData(
                localizer.Get("popup_manager_update_required_head"),
                localizer.Get("popup_manager_update_required_message"),
                new PopupButtonData(localizer.Get("popup_manager_update_required_accept"), OnUpdateRequiredAccepted),
                new PopupButtonData(localizer.Get("popup_manager_update_required_decline"), OnUpdateRequiredDeclined)
            ));
        }
        
        private void ShowDownloadProgressPopup()
        {
            MainUI.Instance.HidePopup(PopupKind.Busy);
            LocalizationManager localizer = LocalizationManager.Instance;
            MainUI.Instance.ShowPopup(new ProgressPopupData(
                localizer.Get("popup_manager_update_download_progress_head"),
                localizer.Get("popup_manager_update_download_progress_message")
            ));
        }
        
        private void ShowInstallPopup()
        {
            MainUI.Instance.HidePopup(PopupKind.Busy);
            MainUI.Instance.HidePopup(PopupKind.Progress);
            LocalizationManager localizer = LocalizationManager.Instance;
            MainUI.Instance.ShowPopup(new OneButtonPopupData(
                localizer.Get("popup_manager_update_download_complete_head"),
                localizer.Get("popup_manager_update_download_complete_message"),
                new PopupButtonData(localizer.Get("popup_manager_update_download_complete_confirm"), OnInstallUpdateAccepted),
                null,
                false
            ));
        }
        
        private void OnUpdateAvailableAccepted()
        {
            DownloadUpdate();
        }
        
        private void OnUpdateAvailableDeclined()
        {
            OnUpdateChecksComplete();
        }

        private void OnUpdateRequiredAccepted()
        {
            DownloadUpdate();
        }

        /// <summary>
        /// A required update cannot be skipped: declining quits the app instead of completing the
        /// checks.
        /// </summary>
        private void OnUpdateRequiredDeclined()
        {
            AppController.Instance.RequestApplicationQuit();
        }

        private void OnInstallUpdateAccepted()
        {
            InstallUpdate();
        }
        
        private ManagerController ManagerController => TiptoiServices.ManagerController;
        
        private ManagerErrorHandler ManagerErrorHandler => ManagerController.ErrorHandler;

        /// <summary>
        /// Empty means no update check is in progress; StartUpdateChecks refuses to start while it
        /// holds a value.
        /// </summary>
        private Optional<Action> _onUpdateChecksComplete = Optional<Action>.Empty();
        private Optional<string> _installerFilePath = Optional<string>.Empty();
    }
}
