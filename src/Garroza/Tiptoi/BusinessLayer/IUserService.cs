/*
 * Manages the signed-in user: login and logout, registration, password reset, newsletter
 * subscription and license lookup. Unlike the API accessor's versions, the newsletter and license
 * calls take no user id or locale. CurrentUser is an Optional that callers check before use.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.BusinessLayer
{
    public interface IUserService
    {
        bool RememberUser { get; }

        Optional<User> CurrentUser { get; }

        bool HasLoggedInBefore { get; }

        void Login(string userMail, string password, OnComplete<User> onComplete, OnError onError, OnProgress onProgress = null, bool rememberUser = true);

        /// <summary>
        /// Takes no callbacks at all, unlike the accessor's Logout.
        /// </summary>
        void Logout();

        void RegisterUser(UserRegistration registration, OnComplete<User> onComplete, OnError onError, OnProgress onProgress = null);

        void LoadCurrentUser(OnComplete<User> onComplete, OnError onError, OnProgress onProgress = null);

        void InitiatePasswordReset(string userEmail, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null);

        void LoadLicenses(OnComplete<List<AudioContentLicense>> onComplete, OnError onError, OnProgress onProgress = null);

        void RegisterForNewsletter(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null);

        void UnregisterFromNewsletter(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null);
    }
}
