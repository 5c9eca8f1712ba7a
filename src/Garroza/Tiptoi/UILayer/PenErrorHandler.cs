/*
 * Turns exceptions from pen operations into log entries, popups and follow-up calls. Each public
 * error callback logs the exception, then lets ShowPopupByException pick one popup by exception
 * type and, where a callback is given, runs it when that popup finishes. These callbacks lead back
 * into the PenController, its ownership division or the language manager. Install and download
 * errors also cancel the current queue item or clear the whole queue. Wake must run first, because
 * the callbacks reach both controllers through the references it stores.
 */
#region

using System;
using System.IO;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using UnityEngine;

#endregion

namespace Garroza.Tiptoi.UILayer
{
    public class PenErrorHandler : ErrorHandler
    {
        /// <summary>
        /// Used here only to request the faulty-data-transfer popup.
        /// </summary>
        private IPenControllerAuthority _appController;
        private PenController _penController;
        /// <summary>
        /// Completion for a pending faulty-data-transfer popup. A second request before the first
        /// finishes replaces it, and it is cleared once it has run.
        /// </summary>
        private OnComplete _onFaultyDataTransferPopupComplete;

        public void Wake(IPenControllerAuthority appController, PenController penController)
        {
            _appController = appController;
            _penController = penController;
        }

        #region Error Callbacks

        /// <summary>
        /// Closes the process popups and shows the matching popup. When that popup finishes, the
        /// language manager is set back to the pen language and the controller clears its critical
        /// flag.
        /// </summary>
        public void OnUpdateFirmwareError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            DoFirmwareRelatedErrorChecking(exception, OnFirmwareErrorCheckingCompleted);
        }

        void OnFirmwareErrorCheckingCompleted()
        {
            PenController.OnErrorHandlingCompleted();
        }

        /// <summary>
        /// The exception is not classified here: every initialization error ends in the same
        /// disconnect-pen popup, and no completion callback is passed.
        /// </summary>
        public void OnInitializePenError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            TryHideProcessIndicationPopups();

            // Fatal Error: Pen startup was not completed fully at least one time. 
            MainUI.Instance.ShowPopup(new PopupData(Localizer.Get("popup_disconnect_pen_on_error_head"),
                                                    Localizer.Get("popup_disconnect_pen_on_error_message")
                                                   ));
        }

        public void OnChangePenLanguageError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            DoFirmwareRelatedErrorChecking(exception, OnChangeLanguageErrorCheckingCompleted);
        }

        void OnChangeLanguageErrorCheckingCompleted()
        {
            PenController.OnErrorHandlingCompleted();
        }

        /// <summary>
        /// Both steps run only when a popup is shown; a cancellation shows none, so neither the
        /// language reset nor onPopupCompleted runs.
        /// </summary>
        private void DoFirmwareRelatedErrorChecking(Exception exception, OnComplete onPopupCompleted)
        {
            TryHideProcessIndicationPopups();
            ShowPopupByException(exception, () =>
                                            {
                                                AppController.Instance.LanguageDivision.SetManagerToPenLanguage();

                                                onPopupCompleted();
                                            }
                                );
        }

        /// <summary>
        /// The four ownership callbacks share one path that ends in the ownership division's
        /// OnOwnerShipErrorHandled.
        /// </summary>
        public void OnCheckRegistrationStatusError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            DoOwnershipRelatedErrorChecking(exception);
        }

        public void OnCheckIsRegisteredToUserError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            DoOwnershipRelatedErrorChecking(exception);
        }

        public void OnRegisterPenError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            DoOwnershipRelatedErrorChecking(exception);
        }


        public void OnTakePenOwnershipError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            DoOwnershipRelatedErrorChecking(exception);
        }

        private void DoOwnershipRelatedErrorChecking(Exception exception)
        {
            TryHideProcessIndicationPopups();
            ShowPopupByException(exception, PenController.OwnershipDivision.OnOwnerShipErrorHandled);
        }

        /// <summary>
        /// The queue is handled at once rather than after the popup; when the popup closes, it
        /// reports completion to the controller.
        /// </summary>
        public void OnInstallProductError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            ShowPopupByException(exception, () => { PenController.OnErrorHandlingCompleted(); });
            HandleInstallQueue(exception);
        }

        public void OnUninstallProductError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            ShowPopupByException(exception);
        }

        /// <summary>
        /// Closes the busy popup and cancels every pending audio uninstall before the shared
        /// uninstall error handling runs.
        /// </summary>
        public void OnUninstallAudioError(Exception exception)
        {
            MainUI.Instance.HidePopup(PopupKind.Busy);
            PenController.InstallDivision.CancelAllAudioUninstalls();

            OnUninstallProductError(exception);
        }

        public void OnDownloadProductError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            ShowPopupByException(exception);
            HandleInstallQueue(exception);
        }

        public void OnUpdateProductError(Exception exception)
        {
            OnInstallProductError(exception);
        }

        public void OnCheckAndDeleteCorruptGameFilesError(Exception exception)
        {
            TryHideProcessIndicationPopups();
            LogErrorDependingOnSeverity(exception);
            ShowPopupByException(exception);
        }

        public void OnDeleteRecordingsError(Exception exception)
        {
            LogErrorDependingOnSeverity(exception);
            ShowPopupByException(exception);
        }

        /// <summary>
        /// The popup is requested from the app controller. Control returns here when
        /// PenController.OnPenErrorPopupComplete calls OnFaultyDataTransferPopuptCompleted.
        /// </summary>
        private void RequestFaultyDataTransferPopup(OnComplete onComplete = null)
        {
            _onFaultyDataTransferPopupComplete = onComplete;
            _appController.OnPenError();
        }

        public void OnFaultyDataTransferPopuptCompleted()
        {
            _onFaultyDataTransferPopupComplete?.Invoke();

            _onFaultyDataTransferPopupComplete = null;
        }

        private void ShowNotEnoughDiscSpacePopup(OnComplete onComplete = null)
        {
            MainUI.Instance.ShowPopup(new OneButtonPopupData
                                      (Localizer.Get("popup_error_pen_full_head"),
                                       Localizer.Get("popup_error_pen_full_message"),
                                       new PopupButtonData(Localizer.Get("popup_error_pen_full_button"),
                                                           () => { onComplete?.Invoke(); }
                                                          )
                                      ));
        }

        private void ShowSharingViolationPopup(OnComplete onComplete = null)
        {
            MainUI.Instance.ShowPopup(new OneButtonPopupData
                                      (Localizer.Get("popup_error_sharing_violation_head"),
                                       Localizer.Get("popup_error_sharing_violation_message"),
                                       new PopupButtonData(Localizer.Get("popup_error_sharing_violation_button"),
                                                           () => { onComplete?.Invoke(); }
                                                          )
                                      ));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Uses is, so subclasses of OperationCanceledException also count as cancellations and are
        /// logged at Log level.
        /// </summary>
        private void LogErrorDependingOnSeverity(Exception exception)
        {
            if (exception is OperationCanceledException)
            {
                LogError(exception, LogType.Log);
            }
            else
            {
                LogError(exception, LogType.Error);
            }
        }

        /// <summary>
        /// Cancellations show no popup and never invoke onPopupCompleted. Otherwise the first
        /// matching test wins. The two IO-code checks come before the faulty-data-transfer test
        /// because that test also passes for anything IsIOException accepts; placed after it, they
        /// would never be reached.
        /// </summary>
        private void ShowPopupByException(Exception exception, OnComplete onPopupCompleted = null)
        {
            if (exception is OperationCanceledException)
            {
                return;
            }

            if (IsNetworkException(exception))
            {
                ShowNetworkPopup(onPopupCompleted);
            }
            else if (IsTimeoutException(exception))
            {
                ShowTimeoutPopup(onPopupCompleted);
            }
            else if (IsTokenExpiredException(exception))
            {
                ShowTokenPopup(onPopupCompleted);
            }
            else if (IsHttpErrorException(exception))
            {
                ShowHttpErrorPopup(onPopupCompleted);
            }
            else if (IsSSLException(exception))
            {
                // The completion callback is passed on for SSL errors as for the others.
                ShowSSLErrorPopup(onPopupCompleted);
            }
            else if (IsNotEnoughDiskSpaceException(exception))
            {
                ShowNotEnoughDiscSpacePopup(onPopupCompleted);
            }
            else if (IsSharingViolationException(exception))
            {
                ShowSharingViolationPopup(onPopupCompleted);
            }
            else if (IsFaultyDataTransferException(exception))
            {
                RequestFaultyDataTransferPopup(onPopupCompleted);
            }
            else
            {
                ShowCommonErrorPopup(exception, onPopupCompleted);
            }
        }

        /// <summary>
        /// A cancellation marks only the current item as cancelled; any other error force-cancels
        /// and clears the whole queue.
        /// </summary>
        private void HandleInstallQueue(Exception exception)
        {
            if (exception is OperationCanceledException)
            {
                PenController.InstallDivision.CurrentItemCanceledSuccessfully();
            }
            else
            {
                PenController.InstallDivision.ForceCancelQueueAndClear();
            }
        }

        #region Specific Exceptions

        /// <summary>
        /// Compares exact types, so a subclass does not match; the same holds for the other type
        /// tests below.
        /// </summary>
        private static bool IsTokenExpiredException(Exception exception)
        {
            return exception.GetType() == typeof(RefreshTokenExpiredException);
        }

        private static bool IsFileNotFoundException(Exception exception)
        {
            return exception.GetType() == typeof(FileNotFoundException);
        }

        /// <summary>
        /// A missing directory counts the same as a missing pen.
        /// </summary>
        private static bool IsNoPenConnectedException(Exception exception)
        {
            return exception.GetType() == typeof(PenAccess.NoPenConnectedException) ||
                   exception.GetType() == typeof(DirectoryNotFoundException);
        }

        private static bool IsHttpErrorException(Exception exception)
        {
            return exception.GetType() == typeof(HttpErrorException);
        }

        /// <summary>
        /// Keeps the low 16 bits of HResult and compares them with 32. Example: 0x80070020 masks to
        /// 0x20, which is 32, so it passes.
        /// </summary>
        private static bool IsSharingViolationException(Exception exception)
        {
            return IsIOException(exception) && (((IOException)exception).HResult & 0xFFFF) == 32;
        }

        /// <summary>
        /// Same mask compared with 112. Example: 0x80070070 masks to 0x70, which is 112.
        /// </summary>
        private static bool IsNotEnoughDiskSpaceException(Exception exception)
        {
            return IsIOException(exception) && (((IOException)exception).HResult & 0xFFFF) == 112;
        }

        /// <summary>
        /// Any no-pen, IO or file-not-found exception counts here, so this test must run after the
        /// narrower IO checks.
        /// </summary>
        private static bool IsFaultyDataTransferException(Exception exception)
        {
            return IsNoPenConnectedException(exception) || IsIOException(exception) || IsFileNotFoundException(exception);
        }

        #endregion

        #endregion

        #region Reference

        private IPenControllerAuthority Authority => _appController;
        private PenController PenController => _penController;

        #endregion
    }
}
