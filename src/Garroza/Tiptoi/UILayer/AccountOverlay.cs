/*
 * Account overlay that holds the welcome, login and register screens. It switches which one is
 * visible and routes their input to the user account manager. Wake first runs the base setup,
 * activates every display and then calls each display type's own Wake with the matching handlers.
 * On show, it opens Login if the user has logged in before and Welcome otherwise. ShowDisplay
 * shows the displays whose kind matches and hides the rest. Error messages from the account
 * manager are forwarded to the display of the matching kind.
 */
namespace Garroza.Tiptoi.UILayer
{
    using System;
    using System.Collections.Generic;
    using SolbeVan.Fenvitia.Attributo;
    using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
    using UnityEngine;

    //--------------------------------------------------------------------------
    public class AccountOverlay : ContentOverlay
    {
        [InjectedComponent][SerializeField] private List<AccountDisplay> _displays = null;

        private IUserAccountManager _userAccountManager;
        private Action<ContentOverlayKind> _onCloseCallback;

        //----------------------------------------------------------------------
        public void Wake(IUserAccountManager userAccountManager, Action<ContentOverlayKind> onCloseCallback)
        {
            base.Wake();
            _userAccountManager = userAccountManager;
            _onCloseCallback = onCloseCallback;
            _displays.ForEach((AccountDisplay display) =>
            {
                // Every display object is activated before its Wake runs.
                display.Active = true;
            });
            WakeChildren();
        }

        //----------------------------------------------------------------------
        private void WakeChildren()
        {
            _displays.ForEach((AccountDisplay display) =>
            {
                // Each concrete type gets its own handler set. A display of any other type is
                // activated but never woken here.
                if(display is AccountWelcomeDisplay)
                {
                    (display as AccountWelcomeDisplay).Wake(
                        OnShowRegisterButtonClick,
                        OnShowLoginButtonClick,
                        OnDontWantAccountButtonClick
                    );
                } else if(display is LoginDisplay)
                {
                    (display as LoginDisplay).Wake(
                        OnShowRegisterButtonClick,
                        OnLoginRequested,
                        OnNewPasswordRequested
                    );
                } else if (display is RegisterDisplay)
                {
                    (display as RegisterDisplay).Wake(
                        OnShowLoginButtonClick,
                        OnRegisterRequested
                    );
                }
            });
        }

        //----------------------------------------------------------------------
        public override void Localize()
        {
            _displays.ForEach((AccountDisplay display) =>
            {
                display.Localize();
            });
        }

        //----------------------------------------------------------------------
        protected override void OnShow()
        {
            base.OnShow();
            
            // Returning users go straight to Login and skip the welcome screen.
            if(_userAccountManager.HasLoggedInBefore)
            {
                ShowDisplay(AccountDisplay.DisplayKind.Login);
                return;
            }

            ShowDisplay(AccountDisplay.DisplayKind.Welcome);
        }

        //----------------------------------------------------------------------
        protected override void OnHide()
        {
            base.OnHide();
            // On close, every display is hidden and unsubscribed from resize events, whichever one
            // was showing.
            _displays.ForEach((AccountDisplay display) =>
            {
                display.OnHide();
            });
        }

        //----------------------------------------------------------------------
        private void ShowDisplay(AccountDisplay.DisplayKind kind)
        {
            _displays.ForEach((AccountDisplay display) =>
            {
                // Each display whose Kind matches is shown, and every other display is hidden.
                if(display.Kind == kind)
                {
                    display.OnShow();
                } else
                {
                    display.OnHide();
                }
            });
        }

        //----------------------------------------------------------------------
        public void ShowAuthenticationError()
        {
            (_displays.Find((AccountDisplay display) =>
            {
                // This needs a display of Login kind that is a LoginDisplay. If none matches, or
                // the cast gives null, the call throws a NullReferenceException.
                return display.Kind == AccountDisplay.DisplayKind.Login;
            }) as LoginDisplay).ShowAuthenticationError();
        }

        //----------------------------------------------------------------------
        public void ShowRegisterConflictError()
        {
            (_displays.Find((AccountDisplay display) =>
            {
                // The same requirement applies to a Register-kind RegisterDisplay.
                return display.Kind == AccountDisplay.DisplayKind.Register;
            }) as RegisterDisplay).ShowEmailAlreadyExistsError();
        }

        //----------------------------------------------------------------------
        protected override void OnCloseButtonClick()
        {
            // This replaces the base behaviour of hiding through MainUI and lets the owner close
            // the overlay by its kind.
            _onCloseCallback(OverlayKind);
        }

        //----------------------------------------------------------------------
        private void OnShowRegisterButtonClick()
        {
            ShowDisplay(AccountDisplay.DisplayKind.Register);
        }
        //----------------------------------------------------------------------
        private void OnShowLoginButtonClick()
        {
            ShowDisplay(AccountDisplay.DisplayKind.Login);
        }
        //----------------------------------------------------------------------
        private void OnLoginRequested(string userEMail, string password, bool stayLoggedIn)
        {
            _userAccountManager.OnAccountOverlayLoginInput(userEMail, password, stayLoggedIn);

        }
        //----------------------------------------------------------------------
        private void OnRegisterRequested(AccountGender gender, string prename, string surname, string userEMail, bool registerNewsletter)
        {
            // The display's arguments are reordered to fit the manager's signature, with the
            // e-mail first and the gender fourth.
            _userAccountManager.OnAccountOverlayRegisterInput(userEMail, prename, surname, gender, registerNewsletter);
        }
        //----------------------------------------------------------------------
        private void OnNewPasswordRequested(string userEMail, Action<string> onNonExistentEmailCallback)
        {
            _userAccountManager.RequestNewPassword(userEMail, onNonExistentEmailCallback);
        }

        //----------------------------------------------------------------------
        private void OnDontWantAccountButtonClick()
        {
            // The opt-out is stored before the overlay closes.
            PersistenceManager.Instance.UserIsInterestedInAccount = false;
            _onCloseCallback(OverlayKind);
        }

        //----------------------------------------------------------------------
        public override ContentOverlayKind OverlayKind {
            get { return ContentOverlayKind.Account; }
        }
    }
}
