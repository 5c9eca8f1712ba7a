/*
 * A singleton that tracks the logged-in user and fronts the user-related API calls. The current
 * user lives in _user: only LoadCurrentUser fills it and Logout empties it. Login calls the API,
 * stores the logged-in-before flag, then chains LoadCurrentUser, so onComplete receives the loaded
 * User. License and newsletter calls need a current user and run as coroutines on that User.
 * RememberUser and HasLoggedInBefore read stored flags and are false when nothing is stored.
 */
using Garroza.Tiptoi.API;
using Garroza.Tiptoi.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Garroza.Tiptoi.BusinessLayer
{
    public class UserService : UnitySingleton<UserService>, IUserService
    {
        private IApiAccessor _apiAccessor;
        private DataService _dataService;
        /// <summary>
        /// Empty until LoadCurrentUser succeeds.
        /// </summary>
        private Optional<User> _user = Optional<User>.Empty();

        private UserService()
        {
        }

        public bool RememberUser => _dataService.RememberUser.HasValue && _dataService.RememberUser.Get();

        public Optional<User> CurrentUser => _user;

        public bool HasLoggedInBefore => _dataService.LoggedInBefore.HasValue && _dataService.LoggedInBefore.Get();

        public override void Awake()
        {
            base.Awake();
            _apiAccessor = ApiAccessor.Instance;
            _dataService = DataService.Instance;
            Debug.Log("UserService initialized");
        }

        public void Login(string userMail, string password, OnComplete<User> onComplete, OnError onError,
            OnProgress onProgress = null, bool rememberUser = true)
        {
            Debug.Log($"Login called with userMail={userMail} and rememberUser={rememberUser}");

            // The returned token is not used here; onProgress is shared by the login call and the
            // chained user load.
            _apiAccessor.Login(userMail, password, userToken =>
            {
                // Set before the user load, so the flag is true even if loading the user then
                // fails.
                _dataService.LoggedInBefore.SetAndSave(true);
                LoadCurrentUser(onComplete, onError, onProgress);
            }
            , onError, onProgress, rememberUser);
        }

        public void Logout()
        {
            // The local user is cleared before the API logout, which is given no callback.
            _user = Optional<User>.Empty();
            _apiAccessor.Logout(null);
        }

        public void RegisterUser(UserRegistration registration, OnComplete<User> onComplete, OnError onError,
            OnProgress onProgress = null)
        {
            Debug.Log($"RegisterUser called with registration={registration.ToJson()}");
            UserRegistrationSkeleton skeleton = UserRegistrationSkeleton.FromUserRegistration(registration);
            // Registering does not set _user; a current user appears only after Login or
            // LoadCurrentUser.
            _apiAccessor.RegisterUser(skeleton, user =>
            {
                onComplete?.Invoke(User.FromSkeleton(user));
            }, onError, onProgress);
        }

        public void LoadCurrentUser(OnComplete<User> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("LoadCurrentUser called");
            _apiAccessor.GetCurrentUser(user =>
            {
                // Replaces any previous user before onComplete runs, so CurrentUser already holds
                // the new value inside the callback.
                _user = Optional<User>.Of(User.FromSkeleton(user));
                onComplete?.Invoke(_user.Get());
            }, onError, onProgress);
        }

        public void InitiatePasswordReset(string userEmail, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log($"InitiatePasswordReset called with userEmail={userEmail}");
            _apiAccessor.InitiatePasswordReset(userEmail, obj =>
            {
                onComplete?.Invoke(obj);
            }, onError, onProgress);
        }

        public void LoadLicenses(OnComplete<List<AudioContentLicense>> onComplete, OnError onError, OnProgress onProgress = null)
        {
            // Without a current user, the error goes to onError and no coroutine is started.
            if (!_user.IsPresent) { onError?.Invoke(new System.InvalidOperationException("No current user present, log in user first.")); return; }
            CoroutineUtils.StartSmoothCoroutine(this, _user.Get().LoadLicenses(onComplete, onError, onProgress));
        }

        public void RegisterForNewsletter(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!_user.IsPresent) { onError?.Invoke(new System.InvalidOperationException("No current user present, log in user first.")); return; }
            CoroutineUtils.StartSmoothCoroutine(this, _user.Get().RegisterForNewsletter(onComplete, onError, onProgress));
        }

        public void UnregisterFromNewsletter(OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            if (!_user.IsPresent) { onError?.Invoke(new System.InvalidOperationException("No current user present, log in user first.")); return; }
            CoroutineUtils.StartSmoothCoroutine(this, _user.Get().UnregisterFromNewsletter(onComplete, onError, onProgress));
        }
    }
}
