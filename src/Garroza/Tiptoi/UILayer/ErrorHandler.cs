/*
 * Base class for UI error handling: it shows localized one-button popups for common, network,
 * token, timeout, HTTP and SSL failures, logs handled exceptions, and classifies exceptions by
 * type. Subclasses pick a popup with the static Is...Exception checks, then call a Show method
 * with a callback that runs when the popup button is pressed. The network and SSL popups read
 * AppController's current state, so during Bootup their button quits the application whatever
 * callback was passed in. All popup text comes from LocalizationManager keys.
 */
using System;
using UnityEngine;
using Garroza.Tiptoi.API;
using System.IO;

namespace Garroza.Tiptoi.UILayer
{
    public class ErrorHandler
    {
        protected void ShowCommonErrorPopup(OnComplete onComplete = null)
        {
            ShowCommonErrorPopup(null, onComplete);
        }

        /// <summary>
        /// The text always comes from the common keys, whatever exception is passed. onComplete,
        /// when given, runs when the button is pressed.
        /// </summary>
        protected void ShowCommonErrorPopup(Exception exception, OnComplete onComplete = null)
        {
            MainUI.Instance.ShowPopup(new OneButtonPopupData(
                Localizer.Get("popup_error_common_head"),
                Localizer.Get("popup_error_common_message"),
                new PopupButtonData(Localizer.Get("popup_error_common_button"), () =>
                {
                    onComplete?.Invoke();
                })
            ));
        }

        protected void ShowNetworkPopup(OnComplete onComplete = null)
        {
            // During Bootup the bootup_ keys are used and the button requests application quit,
            // ignoring onComplete. In any other state the runtime_ keys are used and onComplete
            // runs.
            bool isBootupErrorHandling = (AppController.Instance.CurrentState == AppState.Bootup);
            string contentHeader = Localizer.Get(isBootupErrorHandling ? "popup_error_bootup_no_internet_head" : "popup_error_runtime_no_internet_head");
            string contentText = Localizer.Get(isBootupErrorHandling ? "popup_error_bootup_no_internet_message" : "popup_error_runtime_no_internet_message");
            string buttonText = Localizer.Get(isBootupErrorHandling ? "popup_error_bootup_no_internet_button" : "popup_error_runtime_no_internet_button");
            OnComplete bootupDependenOnComplete = isBootupErrorHandling ? AppController.Instance.RequestApplicationQuit : onComplete;

            MainUI.Instance.ShowPopup(new OneButtonPopupData(
                contentHeader,
                contentText,
                new PopupButtonData(buttonText, () =>
                {
                    bootupDependenOnComplete?.Invoke();
                })
            ));
        }

        protected void ShowTokenPopup(OnComplete onComplete = null)
        {
            MainUI.Instance.ShowPopup(new OneButtonPopupData(
                Localizer.Get("popup_error_token_expired_head"),
                Localizer.Get("popup_error_token_expired_message"),
                new PopupButtonData(Localizer.Get("popup_error_token_expired_button"), () =>
                {
                    onComplete?.Invoke();
                })
            ));
        }

        protected void ShowTimeoutPopup(OnComplete onComplete = null)
        {
            MainUI.Instance.ShowPopup(new OneButtonPopupData(
                Localizer.Get("popup_error_timeout_head"),
                Localizer.Get("popup_error_timeout_message"),
                new PopupButtonData(Localizer.Get("popup_error_timeout_button"), () =>
                {
                    onComplete?.Invoke();
                })
            ));
        }

        protected void ShowHttpErrorPopup(OnComplete onComplete = null)
        {
            MainUI.Instance.ShowPopup(new OneButtonPopupData(
                Localizer.Get("popup_error_http_head"),
                Localizer.Get("popup_error_http_message"),
                new PopupButtonData(Localizer.Get("popup_error_http_button"), () =>
                {
                    onComplete?.Invoke();
                })
            ));
        }

        protected void ShowSSLErrorPopup(OnComplete onComplete = null)
        {
            bool isBootupErrorHandling = (AppController.Instance.CurrentState == AppState.Bootup);
            // Same bootup split as the network popup: during Bootup the button requests quit, and
            // otherwise it calls onComplete.
            OnComplete bootupDependenOnComplete = isBootupErrorHandling ? AppController.Instance.RequestApplicationQuit : onComplete;
            string contentHeader = Localizer.Get(isBootupErrorHandling ? "popup_error_bootup_ssl_head" : "popup_error_ssl_head");
            string contentText = Localizer.Get(isBootupErrorHandling ? "popup_error_bootup_ssl_message" : "popup_error_ssl_message");
            string buttonText = Localizer.Get(isBootupErrorHandling ? "popup_error_bootup_ssl_button" : "popup_error_ssl_button");
            MainUI.Instance.ShowPopup(new OneButtonPopupData(
                contentHeader,
                contentText,
                new PopupButtonData(buttonText, () =>
                {
                    bootupDependenOnComplete?.Invoke();
                })
            ));
        }

        /// <summary>
        /// Closes both the busy and the progress popup, so the error popup takes the place of any
        /// running process indicator.
        /// </summary>
        protected void TryHideProcessIndicationPopups()
        {
            MainUI.Instance.HidePopup(PopupKind.Busy);
            MainUI.Instance.HidePopup(PopupKind.Progress);
        }

        protected LocalizationManager Localizer
        {
            get
            {
                return LocalizationManager.Instance;
            }
        }

        /// <summary>
        /// Logs as "Handled &lt;type&gt;: &lt;message&gt;", for example "Handled
        /// System.TimeoutException: ...". Warning and Log map to their own Debug calls. Any other
        /// LogType, including Error, Assert and Exception, falls to the default branch and uses
        /// Debug.LogError.
        /// </summary>
        protected virtual void LogError(Exception exception, LogType logType = LogType.Error)
        {
            string logMessage = "Handled " + exception.GetType().ToString() + ": " + exception.Message;
            switch (logType)
            {
                default:
                    Debug.LogError(logMessage);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(logMessage);
                    break;
                case LogType.Log:
                    Debug.Log(logMessage);
                    break;
            }
        }

        protected static bool IsIOException(Exception exception)
        {
            // The check compares exact types, so a subclass such as FileNotFoundException returns
            // false. A null exception throws NullReferenceException.
            bool isIOException = (exception.GetType() == typeof(IOException));
            return isIOException;
        }

        protected static bool IsNetworkException(Exception exception)
        {
            bool isNetworkErrorException = (exception.GetType() == typeof(NetworkErrorException));
            return isNetworkErrorException;
        }

        protected static bool IsTimeoutException(Exception exception)
        {
            // As with the other checks, a type derived from TimeoutException does not match.
            bool isTimeoutException = (exception.GetType() == typeof(TimeoutException));
            return isTimeoutException;
        }

        protected static bool IsSSLException(Exception exception)
        {
            // An SSL failure is a NetworkErrorException whose message contains "SSL connection"
            // (the match is case-sensitive). Such an exception also passes IsNetworkException, so
            // callers must test for SSL first.
            bool isSSLException = (IsNetworkException(exception) && exception.Message.Contains("SSL connection"));
            return isSSLException;
        }
    }
}
