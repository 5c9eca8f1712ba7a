/*
 * Two contracts for the user side: views register through one to receive user-state updates, and
 * account input (sign-in, registration, password reset and sign-out) goes through the other.
 */
using System;

namespace Garroza.Tiptoi.UILayer {
    /// <summary>
    /// Views that show user state register here while the UI is woken.
    /// </summary>
    public interface IUserDisplayRegistrable {
        void RegisterAudioScreen(AudioScreen audioScreen);
        void RegisterPenScreen(PenScreen penScreen);
        void RegisterProductDetailOverlay(ProductDetailOverlay productDetailOverlay);
        void RegisterUserHubRegion(UserHubRegion userHubRegion);
    }

    public interface IUserAccountManager {
        bool HasLoggedInBefore { get; }
        void OnAccountOverlayLoginInput(string userEmail, string password, bool stayLoggedIn);
        /// <summary>
        /// Registration carries no password; only the login call takes one.
        /// </summary>
        void OnAccountOverlayRegisterInput(string userEmail, string prename, string surname, AccountGender gender, bool registerNewsletter);
        void RequestNewPassword(string userEmail, Action<string> onNonExistentEmailCallback);
        void OnLogoutInput();
    }
}
