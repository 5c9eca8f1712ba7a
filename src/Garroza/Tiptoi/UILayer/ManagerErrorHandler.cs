/*
 * Handles failures from ManagerController requests. Each handler logs the exception, and the
 * config and catalog handlers first apply any language-switch backup; then ShowErrorPopup picks an
 * SSL, network or common popup. Config, catalog and app-update errors pass
 * OnErrorHandlingCompleted, which hands control back to pen startup or quits during bootup.
 * Preview-image errors are only logged as warnings.
 */
using UnityEngine;
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.BusinessLayer;
using System;

namespace Garroza.Tiptoi.UILayer
{
    public class ManagerErrorHandler : ErrorHandler
    {
        private ManagerController _managerController;

        public void Wake(ManagerController managerController)
        {
            _managerController = managerController;
        }

        public void OnRequestConfigError(Exception exception)
        {
            LogError(exception, LogType.Error);
            ApplyBackupIfExistent();
            ShowErrorPopup(exception, OnErrorHandlingCompleted);
        }

        public void OnRequestCatalogError(Exception exception)
        {
            LogError(exception, LogType.Error);
            ApplyBackupIfExistent();
            ShowErrorPopup(exception, OnErrorHandlingCompleted);
        }

        public void OnPreloadPreviewImagesError(Exception exception)
        {
            LogError(exception, LogType.Warning);
        }

        public void OnProductStockStatusError(Exception exception)
        {
            LogError(exception, LogType.Error);
            ShowErrorPopup(exception);
        }

        public void OnCompareAppUpdateError(Exception exception)
        {
            LogError(exception, LogType.Error);
            ShowErrorPopup(exception, OnErrorHandlingCompleted);
        }

        public void OnDownloadAppUpdateFileError(Exception exception)
        {
            LogError(exception, LogType.Error);
            ShowErrorPopup(exception, OnErrorHandlingCompleted);
        }

        // Basic error presentation branching strategy
        private void ShowErrorPopup(Exception exception, OnComplete onComplete = null)
        {
            // SSL is tested before network because an SSL error is also a NetworkErrorException,
            // and timeouts share the network popup. Only the common popup receives onComplete; the
            // SSL and network popups get no callback here.
            TryHideProcessIndicationPopups();
            if (IsSSLException(exception))
                ShowSSLErrorPopup();
            else if (IsNetworkException(exception) || IsTimeoutException(exception))
                ShowNetworkPopup();
            else
                ShowCommonErrorPopup(exception, onComplete);
        }

        // Provide backup if existent (handle reboot case)
        private static void ApplyBackupIfExistent()
        {
            if (LanguageSwitchBackup.HasBackup)
                LanguageSwitchBackup.Apply();
        }

        // Check if error handling occured in penStartupDivision and let it either proceed or shutdown app accordingly
        private static void OnErrorHandlingCompleted()
        {
            // Pen startup takes precedence over the Bootup check. While the pen is starting up,
            // its startup division continues; otherwise the app quits during Bootup, and in any
            // other state nothing happens.
            if (TiptoiServices.PenController.IsInStartup)
            {
                TiptoiServices.PenController.StartupDivision.OnErrorHandlingCompleted();
            }
            else if (AppController.Instance.CurrentState == AppState.Bootup)
            {
                AppController.Instance.RequestApplicationQuit();
            }
        }
    }
}
