/*
 * Turns web view and shop failures into log entries and popups, building on ErrorHandler for
 * logging and for the common and network popups. Session and wrong-user errors hide the web view
 * before showing the session popup. The popup's button then either retries login and reopens the
 * cart, or logs the user out.
 */
using System;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    public class WebViewErrorHandler : ErrorHandler
    {
        public void OnLoginError(Exception exception)
        {
            // A missing login is logged only as a warning. Confirming opens the Account overlay,
            // and the decline button has no action.
            LogError(exception, LogType.Warning);
            System.Action onConfirmAction = () => { MainUI.Instance.RequestShowOverlay(ContentOverlayKind.Account, new ContentOverlayData()); };
            MainUI.Instance.ShowPopup(new TwoButtonPopupData(Localizer.Get("popup_error_needs_login_head"),
                Localizer.Get("popup_error_needs_login_message"),
                new PopupButtonData(Localizer.Get("popup_error_needs_login_confirm"), onConfirmAction),
                new PopupButtonData(Localizer.Get("popup_error_needs_login_decline"), null)));
        }

        public void OnWebViewModeError(Exception exception)
        {
            LogError(exception, LogType.Error);
            ShowCommonErrorPopup(exception);
        }

        public void OnNetworkError(Exception exception)
        {
            LogError(exception, LogType.Error);
            ShowNetworkPopup();
            // The web view is hidden after the network popup is requested, so the popup does not
            // depend on the web view being open.
            WebViewController.Hide();
        }

        public void OnSessionError(Exception exception)
        {
            LogError(exception, LogType.Error);
            WebViewController.Hide();
            ShowSessionPopup(OnSessionErrorPopupCompleted);
        }

        private void OnSessionErrorPopupCompleted()
        {
            // When the language has no user functionality, closing the popup does nothing further.
            if (UserController.LanguageSupportsUserFunctionality)
            {
                TiptoiServices.UserController.LoginAutomaticallyOrShowAccountOverlay(
                    OnSessionErrorUserReloggedIn
                );
            }
        }

        void OnSessionErrorUserReloggedIn()
        {
            // ShowCart checks membership again, so a failed re-login produces the login popup
            // instead of an unauthenticated cart.
            WebViewController.ShowCart();
        }

        public void OnWrongUserError(Exception exception)
        {
            LogError(exception, LogType.Error);
            WebViewController.Hide();
            ShowSessionPopup(OnWrongUserErrorPopupCompleted);
        }

        private void OnWrongUserErrorPopupCompleted()
        {
            TiptoiServices.UserController.LogoutUser();
        }

        private void ShowSessionPopup(OnComplete onComplete = null)
        {
            // Wrapping the callback lets a null onComplete still give the button a non-null
            // action, one that does nothing extra.
            var eject = new System.Action(() => { onComplete?.Invoke(); });
            MainUI.Instance.ShowPopup(new OneButtonPopupData(Localizer.Get("popup_error_webview_session_head"),
                Localizer.Get("popup_error_webview_session_message"),
                new PopupButtonData(Localizer.Get("popup_error_webview_session_button"), eject)));
        }

        public void OnCommonError(Exception exception)
        {
            LogError(exception, LogType.Error);
            ShowCommonErrorPopup(exception);
        }
    }
}
