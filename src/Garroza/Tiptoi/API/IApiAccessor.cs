/*
 * Declares the remote server calls the app makes: config, catalog and stock queries, user accounts
 * and login, newsletter subscription, pen registration and key files, and assignment of audio
 * licenses. No call returns a value; each reports through OnComplete with its result or OnError
 * with the exception, and onProgress may be left out. The user's token is exposed as an Optional,
 * so callers check IsPresent before calling Get.
 */
using System.Collections.Generic;
using Garroza.Tiptoi.Common;

namespace Garroza.Tiptoi.API
{
    public interface IApiAccessor
    {
        Optional<UserToken> UserToken { get; }

        void GetConfig(string locale, OperatingSystem os, OnComplete<ConfigSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        void GetCatalog(string locale, OnComplete<CatalogSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        void GetProductStockStatus(string locale, string productId, OnComplete<ProductStockStatusSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        /// <summary>
        /// Result is a list holding one skeleton per license of the given user.
        /// </summary>
        void GetAudioContentLicenses(string userId, OnComplete<List<AudioContentLicenseSkeleton>> onComplete, OnError onError, OnProgress onProgress = null);

        void GetCurrentUser(OnComplete<UserSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        void GetUser(string userId, OnComplete<UserSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        /// <summary>
        /// Result carries no data; only success versus error matters to the caller.
        /// </summary>
        void InitiatePasswordReset(string userId, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null);

        /// <summary>
        /// rememberUser is an extra optional flag after onProgress and defaults to true, so callers
        /// that omit it ask for the user to be remembered.
        /// </summary>
        void Login(string userMail, string password, OnComplete<UserToken> onComplete, OnError onError, OnProgress onProgress = null, bool rememberUser = true);

        /// <summary>
        /// Takes only an optional completion callback and no OnError, so a failing logout has no
        /// error path to the caller.
        /// </summary>
        void Logout(OnComplete<bool> onComplete = null);

        void RegisterForNewsletter(string userId, string locale, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null);

        void UnregisterFromNewsletter(string userId, string locale, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null);

        void RegisterUser(UserRegistrationSkeleton registration, OnComplete<UserSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        void RegisterPen(PenRegistrationSkeleton pen, OnComplete<PenRegistrationSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        void GetPen(string serialnumber, OnComplete<PenRegistrationSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        void UpdatePenDisplayName(string serialnumber, string newDisplayName, OnComplete<PenRegistrationSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        void UpdatePenUser(string serialnumber, string newUserId, OnComplete<PenRegistrationSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        /// <summary>
        /// Delivers the key file as raw bytes rather than as a parsed skeleton.
        /// </summary>
        void GetPenKeyFile(string serialnumber, OnComplete<byte[]> onComplete, OnError onError, OnProgress onProgress = null);

        void UpdateAssignedPen(string licenseId, string newSerialnumber, OnComplete<AudioContentLicenseSkeleton> onComplete, OnError onError, OnProgress onProgress = null);

        void ReleaseLicense(string licenseId, OnComplete<AudioContentLicenseSkeleton> onComplete, OnError onError, OnProgress onProgress = null);
    }
}
