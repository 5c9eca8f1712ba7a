/*
 * Wraps a versioned REST API for configuration, catalog, product stock, users, pens and audio
 * content licences behind callback-style methods. Awake picks the API host, the OAuth host and
 * matching credentials through DeploymentEnvironment, and restores any saved tokens from
 * DataService. Calls that act for the application carry the client token, while user-specific
 * calls carry the user token that Login obtains. When a token is missing or expired, the method
 * first authorizes or refreshes, then calls itself again with the same arguments. Responses come
 * back through OnComplete as parsed skeleton objects, raw strings or bytes; failures go to
 * OnError; all HTTP traffic goes through the Communicator singleton.
 */
using Garroza.Tiptoi.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garroza.Tiptoi.API
{
    /// <summary>
    /// Awake must have run before any request method is used, because the base URL, the
    /// authenticator and the data service are set up there.
    /// </summary>
    public sealed class ApiAccessor : UnitySingleton<ApiAccessor>, IApiAccessor
    {
        /// <summary>
        /// The trailing space separates the scheme from the token, giving "Bearer &lt;token&gt;" in
        /// BuildAuthHeader.
        /// </summary>
        private const string _bearerTokenPrefix = "Bearer ";
        /// <summary>
        /// Awake appends this to the chosen host, and BuildApiPath puts the result in front of
        /// every endpoint it builds.
        /// </summary>
        private const string _apiPath = "api/v2";
        /// <summary>
        /// The path segment constants are joined with "/" by BuildApiPath. For example, _userPath,
        /// an id and _userLicensesPath give {apiUrl}/user/{id}/audio-content-licenses.
        /// </summary>
        private const string _userPath = "user";
        private const string _userLicensesPath = "audio-content-licenses";
        private const string _licensePath = "audio-content-license";
        private const string _newsletterPath = "newsletter";
        private const string _passwordResetPath = "password-reset";
        private const string _penPath = "pen";
        private const string _keyFilePath = "keyfile";
        private const string _configPath = "config";
        private const string _catalogPath = "catalog";
        private const string _productPath = "product";
        private const string _statusPath = "status";

        /// <summary>
        /// Created in Awake with the OAuth host and credentials. It issues client tokens, user
        /// tokens from mail and password, and refreshed user tokens.
        /// </summary>
        private IAuthenticator _authenticator;
        /// <summary>
        /// Holds the persisted client token, user token and RememberUser flag, so a session can be
        /// picked up again after a restart.
        /// </summary>
        private DataService _dataService;
        /// <summary>
        /// Base for all endpoints, formed as host + "/" + _apiPath. It stays null until Awake runs.
        /// </summary>
        private string _apiUrl;

        /// <summary>
        /// Awake chooses between the testing and production pairs with the same selector it uses
        /// for the hosts, so the credentials always belong to the host being called.
        /// </summary>
        [SerializeField] private string _clientIdTesting;
        [SerializeField] private string _clientSecretTesting;
        [SerializeField] private string _clientIdProduction;
        [SerializeField] private string _clientSecretProdution;
        /// <summary>
        /// In-memory client token. It starts Empty and is filled either from DataService in Awake
        /// or by AutorizeClient.
        /// </summary>
        private Optional<ClientToken> _clientToken = Optional<ClientToken>.Empty();
        /// <summary>
        /// In-memory user token. Login and RefreshUser set it, and Logout clears it; the user-token
        /// methods read it on every call.
        /// </summary>
        private Optional<UserToken> _userToken = Optional<UserToken>.Empty();

        /// <summary>
        /// Private, so no code outside the class can create an instance with new.
        /// </summary>
        private ApiAccessor() { }

        #region Unity Methods
        /// <summary>
        /// Sets up the URL, authenticator and tokens before any public method can use them.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            // The first argument is the testing host and the second the production host;
            // DeploymentEnvironment decides which one is returned.
            string backend = DeploymentEnvironment.GetBackendString("https://api-test.backend.example", "https://api.backend.example");
            _apiUrl = backend + "/" + _apiPath;
            string oAuthBackend = DeploymentEnvironment.GetBackendString("https://oauth-test.backend.example", "https://oauth.backend.example");
            string clientId = DeploymentEnvironment.GetBackendString(_clientIdTesting, _clientIdProduction);
            string clientSecret = DeploymentEnvironment.GetBackendString(_clientSecretTesting, _clientSecretProdution);
            // The authenticator gets the OAuth host, which is separate from the API host in
            // _apiUrl.
            _authenticator = new OAuthAuthenticator(oAuthBackend, clientId, clientSecret);

            _dataService = UnitySingleton<DataService>.Instance;
            // This runs before the stored tokens are read below, so anything it deletes for a
            // changed backend never reaches the token fields.
            _dataService.DeleteLocalDataOnBackendChange(backend);
            // A token is copied only if one was stored. Otherwise the field stays Empty, and the
            // first request will trigger authorization.
            if (_dataService.ClientToken.HasValue)
                _clientToken = _dataService.ClientToken.GetOptional();
            if (_dataService.UserToken.HasValue)
                _userToken = _dataService.UserToken.GetOptional();
            Debug.Log("ApiAccessor initialized with apiUrl=" + _apiUrl);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Fetches the configuration for a locale and OS. With locale "de-DE" and an enum value
        /// named Android, the endpoint is {apiUrl}/config/de-DE/Android. A missing or locally
        /// expired client token leads to AutorizeClient, whose callback re-enters this method; that
        /// second run finds the stored fresh token and sends the request.
        /// </summary>
        public void GetConfig(string locale, OperatingSystem os, OnComplete<ConfigSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("GetConfig called with locale=" + locale + " and os=" + os);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                // The ClientToken passed to the callback is ignored, because AutorizeClient has
                // already stored it in _clientToken, and the retried call reads it from there.
                AutorizeClient((ClientToken complete) =>
                {
                    GetConfig(locale, os, onComplete, onError, onProgress);
                },
                onError);
            }
            else
            {
                string endpoint = BuildApiPath(_configPath, locale, os.ToString());
                UnitySingleton<Communicator>.Instance.Get(
                    endpoint,
                    BuildAuthHeader(_clientToken.Get().AccessToken),
                    (string json) =>
                    {
                        onComplete?.Invoke(JsonSerializable<ConfigSkeleton>.FromJson(json));
                    },
                    (Exception error) =>
                    {
                        // The server can reject a token that still looks valid locally. Only the
                        // exact type AccessTokenExpiredException triggers re-authorization and a
                        // retry; a null error or any other error, including subclasses, goes to
                        // onError.
                        if (error != null && error.GetType() == typeof(AccessTokenExpiredException))
                        {
                            Debug.Log("Received token expired response from server, reauthorizing client...");
                            AutorizeClient(
                                (ClientToken complete) =>
                                {
                                    GetConfig(locale, os, onComplete, onError, onProgress);
                                },
                                onError);
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    },
                    onProgress
                );
            }
        }

        /// <summary>
        /// Fetches the catalog for a locale from {apiUrl}/catalog/{locale}. It uses the same check,
        /// authorize and retry sequence as GetConfig.
        /// </summary>
        public void GetCatalog(string locale, OnComplete<CatalogSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("GetCatalog called with locale=" + locale);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        GetCatalog(locale, onComplete, onError, onProgress);
                    },
                    onError
                );
            }
            else
            {
                string endpoint = BuildApiPath(_catalogPath, locale);
                UnitySingleton<Communicator>.Instance.Get(
                    endpoint,
                    BuildAuthHeader(_clientToken.Get().AccessToken),
                    (string json) =>
                    {
                        onComplete?.Invoke(JsonSerializable<CatalogSkeleton>.FromJson(json));
                    },
                    (Exception error) =>
                    {
                        // This compares types with Equals, which gives the same exact-type result
                        // as the == comparison in GetConfig.
                        if (error != null && error.GetType().Equals(typeof(AccessTokenExpiredException)))
                        {
                            Debug.Log("Received token expired response from server, reauthorizing client...");
                            AutorizeClient(
                                (ClientToken complete) =>
                                {
                                    GetCatalog(locale, onComplete, onError, onProgress);
                                },
                                onError);
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    },
                    onProgress
                );
            }
        }

        /// <summary>
        /// Reads stock status from {apiUrl}/product/{locale}/{productId}/status. For example,
        /// locale "en" and productId "123" give .../product/en/123/status.
        /// </summary>
        public void GetProductStockStatus(string locale, string productId, OnComplete<ProductStockStatusSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("GetProductStockStatus called with locale=" + locale + " and productId=" + productId);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        GetProductStockStatus(locale, productId, onComplete, onError, onProgress);
                    },
                    onError);
            }
            else
            {
                string endpoint = BuildApiPath(_productPath, locale, productId, _statusPath);
                UnitySingleton<Communicator>.Instance.Get(
                    endpoint,
                    BuildAuthHeader(_clientToken.Get().AccessToken),
                    (string json) =>
                    {
                        onComplete?.Invoke(JsonSerializable<ProductStockStatusSkeleton>.FromJson(json));
                    },
                    (Exception error) =>
                    {
                        if (error != null && error.GetType().Equals(typeof(AccessTokenExpiredException)))
                        {
                            Debug.Log("Received token expired response from server, reauthorizing client...");
                            AutorizeClient(
                                (ClientToken complete) =>
                                {
                                    GetProductStockStatus(locale, productId, onComplete, onError, onProgress);
                                },
                                onError);
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    },
                    onProgress
                );
            }
        }

        /// <summary>
        /// Lists the licences of a user with the client token. Server errors, including an
        /// expired-token response, are passed straight to onError here without re-authorization.
        /// </summary>
        public void GetAudioContentLicenses(string userId, OnComplete<List<AudioContentLicenseSkeleton>> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("GetAudioContentLicenses called with userId=" + userId);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        GetAudioContentLicenses(userId, onComplete, onError, onProgress);
                    },
                    onError);
            }
            else
            {
                string endpoint = BuildApiPath(_userPath, userId, _userLicensesPath);
                UnitySingleton<Communicator>.Instance.Get(
                    endpoint,
                    BuildAuthHeader(_clientToken.Get().AccessToken),
                    (string json) =>
                    {
                        // The response is a bare JSON array, so it is wrapped as
                        // {"ContentLicenses":[...]} to parse it into AudioContentLicensesSkeleton,
                        // and the inner list is handed on. An empty array "[]" yields an empty
                        // list.
                        onComplete?.Invoke(JsonSerializable<AudioContentLicensesSkeleton>.FromJson("{\"ContentLicenses\":" + json + "}").ContentLicenses);
                    },
                    onError,
                    onProgress
                );
            }
        }

        /// <summary>
        /// Loads the logged-in user by passing the UserId stored in the user token to GetUser.
        /// Without a token it fails at once with InvalidOperationException and makes no request;
        /// with an expired token it refreshes first and re-enters.
        /// </summary>
        public void GetCurrentUser(OnComplete<UserSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("GetCurrentUser called");
            if (!_userToken.IsPresent)
            {
                onError?.Invoke(new InvalidOperationException("No user credentials present. You have to login the user first."));
            }
            else
            {
                if (_userToken.Get().IsExpired)
                {
                    RefreshUser(
                        (UserToken complete) =>
                        {
                            GetCurrentUser(onComplete, onError, onProgress);
                        },
                        onError);
                }
                else
                {
                    GetUser(_userToken.Get().UserId, onComplete, onError, onProgress);
                }
            }
        }

        /// <summary>
        /// Fetches {apiUrl}/user/{userId} with the user token. Local expiry is handled through
        /// RefreshUser, but server errors go directly to onError.
        /// </summary>
        public void GetUser(string userId, OnComplete<UserSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("GetUser called with userId=" + userId);
            if (!_userToken.IsPresent)
            {
                onError?.Invoke(new InvalidOperationException("No user credentials present. You have to login the user first."));
            }
            else
            {
                // IsExpired covers only the access token; RefreshUser itself checks whether the
                // refresh token is still usable.
                if (_userToken.Get().IsExpired)
                {
                    RefreshUser(
                        (UserToken complete) =>
                        {
                            GetUser(userId, onComplete, onError, onProgress);
                        },
                        onError);
                }
                else
                {
                    string endpoint = BuildApiPath(_userPath, userId);
                    UnitySingleton<Communicator>.Instance.Get(
                        endpoint,
                        BuildAuthHeader(_userToken.Get().AccessToken),
                        (string json) =>
                        {
                            onComplete?.Invoke(JsonSerializable<UserSkeleton>.FromJson(json));
                        },
                        onError,
                        onProgress
                    );
                }
            }
        }

        /// <summary>
        /// Starts a password reset with a POST to user/{userId}/password-reset, sent with an empty
        /// body and the client token, so no logged-in user is needed. The raw response string is
        /// passed to onComplete as object.
        /// </summary>
        public void InitiatePasswordReset(string userId, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("InitiatePasswordReset called with userId=" + userId);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        InitiatePasswordReset(userId, onComplete, onError, onProgress);
                    },
                    onError
                );
            }
            else
            {
                string endpoint = BuildApiPath(_userPath, userId, _passwordResetPath);
                UnitySingleton<Communicator>.Instance.Post(
                    endpoint,
                    string.Empty,
                    BuildAuthHeader(_clientToken.Get().AccessToken),
                    (string json) =>
                    {
                        onComplete?.Invoke(json);
                    },
                    (Exception error) =>
                    {
                        if (error != null && error.GetType().Equals(typeof(AccessTokenExpiredException)))
                        {
                            Debug.Log("Received token expired response from server, reauthorizing client...");
                            AutorizeClient(
                                (ClientToken complete) =>
                                {
                                    InitiatePasswordReset(userId, onComplete, onError, onProgress);
                                },
                                onError);
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    },
                    onProgress
                );
            }
        }

        /// <summary>
        /// Exchanges mail and password for a user token. The token is always kept in memory, but it
        /// is written to DataService only when rememberUser is true. The RememberUser flag itself
        /// is saved either way, and RefreshUser later reads it to decide whether refreshed tokens
        /// get persisted.
        /// </summary>
        public void Login(string userMail, string password, OnComplete<UserToken> onComplete, OnError onError, OnProgress onProgress = null, bool rememberUser = true)
        {
            // The password is left out of the log line; only the mail and the flag are logged.
            Debug.Log("Login called with userMail=" + userMail + " and rememberUser=" + rememberUser);
            _authenticator.AuthorizeUser(
                userMail,
                password,
                (UserToken token) =>
                {
                    _userToken = Optional<UserToken>.Of(token);
                    if (rememberUser)
                        _dataService.UserToken.SetAndSave(_userToken.Get());
                    // With rememberUser false, any older stored UserToken is not removed here;
                    // only the flag is updated.
                    _dataService.RememberUser.SetAndSave(rememberUser);
                    onComplete?.Invoke(_userToken.Get());
                },
                onError,
                onProgress
            );
        }

        /// <summary>
        /// Ends the session locally and makes no server request. The stored token and flag are
        /// deleted, then the in-memory token is cleared, so later user calls fail with
        /// InvalidOperationException until the next Login.
        /// </summary>
        public void Logout(OnComplete<bool> onComplete = null)
        {
            Debug.Log("Logout called");
            _dataService.UserToken.SetEmptyAndDelete();
            _dataService.RememberUser.SetEmptyAndDelete();
            _userToken = Optional<UserToken>.Empty();
            if (onComplete != null)
            {
                // If a callback is given, it receives true.
                onComplete(true);
                return;
            }
        }

        /// <summary>
        /// Subscribes the user by passing receive = true to the shared update method.
        /// </summary>
        public void RegisterForNewsletter(string userId, string locale, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("RegisterForNewsletter called with userId=" + userId + ", locale=" + locale);
            UpdateNewsletterRegistration(userId, locale, true, onComplete, onError, onProgress);
        }

        /// <summary>
        /// Unsubscribes by passing receive = false to the same method; the locale is still sent in
        /// the body.
        /// </summary>
        public void UnregisterFromNewsletter(string userId, string locale, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("UnregisterFromNewsletter called with userId=" + userId + ", locale=" + locale);
            UpdateNewsletterRegistration(userId, locale, false, onComplete, onError, onProgress);
        }

        /// <summary>
        /// Sends a PUT to user/{userId}/newsletter with a JSON body built from locale and receive,
        /// carrying the user token. It follows the same no-token, expired-token and refresh
        /// sequence as GetUser.
        /// </summary>
        private void UpdateNewsletterRegistration(string userId, string locale, bool receive, OnComplete<object> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("UpdateNewsletterRegistration called with userId=" + userId + ", locale=" + locale + " and receive=" + receive);
            if (!_userToken.IsPresent)
            {
                onError?.Invoke(new InvalidOperationException("No user credentials present. You have to login the user first."));
            }
            else
            {
                if (_userToken.Get().IsExpired)
                {
                    RefreshUser(
                        (UserToken complete) =>
                        {
                            UpdateNewsletterRegistration(userId, locale, receive, onComplete, onError, onProgress);
                        },
                        onError);
                }
                else
                {
                    var headers = BuildAuthHeader(_userToken.Get().AccessToken);
                    // BuildAuthHeader returns a new dictionary, so adding Content-Type here
                    // affects only this request.
                    headers.Add("Content-Type", "application/json");
                    var registration = new NewsletterRegistration()
                    {
                        locale = locale,
                        receive = receive
                    };
                    string endpoint = BuildApiPath(_userPath, userId, _newsletterPath);
                    UnitySingleton<Communicator>.Instance.Put(
                        endpoint,
                        registration.ToJson(),
                        headers,
                        (string json) =>
                        {
                            onComplete?.Invoke(json);
                        },
                        onError,
                        onProgress
                    );
                }
            }
        }

        /// <summary>
        /// Creates an account with a POST of the registration JSON to {apiUrl}/user, carrying the
        /// client token, so it works before any user is logged in. The response is parsed as the
        /// created UserSkeleton.
        /// </summary>
        public void RegisterUser(UserRegistrationSkeleton registration, OnComplete<UserSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            // The full registration JSON is written to the log here.
            Debug.Log("RegisterUser called with registration=" + registration.ToJson());
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        RegisterUser(registration, onComplete, onError, onProgress);
                    },
                    onError);
            }
            else
            {
                var headers = BuildAuthHeader(_clientToken.Get().AccessToken);
                headers.Add("Content-Type", "application/json");
                string endpoint = BuildApiPath(_userPath);
                UnitySingleton<Communicator>.Instance.Post(
                    endpoint,
                    registration.ToJson(),
                    headers,
                    (string json) =>
                    {
                        onComplete?.Invoke(JsonSerializable<UserSkeleton>.FromJson(json));
                    },
                    (Exception error) =>
                    {
                        if (error != null && error.GetType().Equals(typeof(AccessTokenExpiredException)))
                        {
                            Debug.Log("Received token expired response from server, reauthorizing client...");
                            AutorizeClient(
                                (ClientToken complete) =>
                                {
                                    RegisterUser(registration, onComplete, onError, onProgress);
                                },
                                onError);
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    },
                    onProgress
                );
            }
        }

        /// <summary>
        /// Registers a pen with a POST of its JSON to {apiUrl}/pen using the client token, and
        /// returns the pen record from the response.
        /// </summary>
        public void RegisterPen(PenRegistrationSkeleton pen, OnComplete<PenRegistrationSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("RegisterPen called with pen=" + pen.ToJson());
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        RegisterPen(pen, onComplete, onError, onProgress);
                    },
                    onError);
            }
            else
            {
                var headers = BuildAuthHeader(_clientToken.Get().AccessToken);
                headers.Add("Content-Type", "application/json");
                string endpoint = BuildApiPath(_penPath);
                UnitySingleton<Communicator>.Instance.Post(
                    endpoint,
                    pen.ToJson(),
                    headers,
                    (string json) =>
                    {
                        onComplete?.Invoke(JsonSerializable<PenRegistrationSkeleton>.FromJson(json));
                    },
                    (Exception error) =>
                    {
                        if (error != null && error.GetType().Equals(typeof(AccessTokenExpiredException)))
                        {
                            Debug.Log("Received token expired response from server, reauthorizing client...");
                            AutorizeClient(
                                (ClientToken complete) =>
                                {
                                    RegisterPen(pen, onComplete, onError, onProgress);
                                },
                                onError);
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    },
                    onProgress
                );
            }
        }

        /// <summary>
        /// Looks up a pen by serial number at {apiUrl}/pen/{serialnumber}. Server errors go
        /// directly to onError without re-authorization.
        /// </summary>
        public void GetPen(string serialnumber, OnComplete<PenRegistrationSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("GetPen called with serialnumber=" + serialnumber);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        GetPen(serialnumber, onComplete, onError, onProgress);
                    },
                    onError);
            }
            else
            {
                string endpoint = BuildApiPath(_penPath, serialnumber);
                UnitySingleton<Communicator>.Instance.Get(
                    endpoint,
                    BuildAuthHeader(_clientToken.Get().AccessToken),
                    (string json) =>
                    {
                        onComplete?.Invoke(JsonSerializable<PenRegistrationSkeleton>.FromJson(json));
                    },
                    onError,
                    onProgress
                );
            }
        }

        /// <summary>
        /// Renames a pen in two requests. It first fetches the pen with GetPen to read its current
        /// userId, then sends a PUT containing that userId and the new display name, so the owner
        /// is sent back unchanged. If the PUT gets an expired-token response, the whole method runs
        /// again, including the GetPen lookup.
        /// </summary>
        public void UpdatePenDisplayName(string serialnumber, string newDisplayName, OnComplete<PenRegistrationSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("UpdatePenDisplayName called with serialnumber=" + serialnumber + " and newDisplayName=" + newDisplayName);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        UpdatePenDisplayName(serialnumber, newDisplayName, onComplete, onError, onProgress);
                    },
                    onError);
            }
            else
            {
                // This callback runs only after GetPen succeeds. A failed lookup goes to onError,
                // and no PUT is sent.
                OnComplete<PenRegistrationSkeleton> penFound = (PenRegistrationSkeleton pen) =>
                {
                    var update = new PenUpdate()
                    {
                        userId = pen.userId,
                        displayName = newDisplayName
                    };
                    // The header is built inside the callback, so it uses whatever client token is
                    // current when the lookup returns.
                    var headers = BuildAuthHeader(_clientToken.Get().AccessToken);
                    headers.Add("Content-Type", "application/json");
                    string endpoint = BuildApiPath(_penPath, serialnumber);
                    UnitySingleton<Communicator>.Instance.Put(
                        endpoint,
                        update.ToJson(),
                        headers,
                        (string json) =>
                        {
                            onComplete?.Invoke(JsonSerializable<PenRegistrationSkeleton>.FromJson(json));
                        },
                        (Exception error) =>
                        {
                            if (error != null && error.GetType().Equals(typeof(AccessTokenExpiredException)))
                            {
                                Debug.Log("Received token expired response from server, reauthorizing client...");
                                AutorizeClient(
                                    (ClientToken complete) =>
                                    {
                                        UpdatePenDisplayName(serialnumber, newDisplayName, onComplete, onError, onProgress);
                                    },
                                    onError);
                            }
                            else
                            {
                                onError?.Invoke(error);
                            }
                        },
                        onProgress
                    );
                };
                // No onProgress is passed to the lookup, so progress is reported only for the PUT.
                GetPen(serialnumber, penFound, onError);
            }
        }

        /// <summary>
        /// Moves a pen to another user with a PUT to pen/{serialnumber} whose body sets only
        /// userId. Unlike UpdatePenDisplayName, it does not read the pen first.
        /// </summary>
        public void UpdatePenUser(string serialnumber, string newUserId, OnComplete<PenRegistrationSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("UpdatePenUser called with serialnumber=" + serialnumber + " and newUserId=" + newUserId);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        UpdatePenUser(serialnumber, newUserId, onComplete, onError, onProgress);
                    },
                    onError);
            }
            else
            {
                var update = new PenUpdate()
                {
                    userId = newUserId
                };
                var headers = BuildAuthHeader(_clientToken.Get().AccessToken);
                headers.Add("Content-Type", "application/json");
                string endpoint = BuildApiPath(_penPath, serialnumber);
                UnitySingleton<Communicator>.Instance.Put(
                    endpoint,
                    update.ToJson(),
                    headers,
                    (string json) =>
                    {
                        onComplete?.Invoke(JsonSerializable<PenRegistrationSkeleton>.FromJson(json));
                    },
                    (Exception error) =>
                    {
                        if (error != null && error.GetType().Equals(typeof(AccessTokenExpiredException)))
                        {
                            Debug.Log("Received token expired response from server, reauthorizing client...");
                            AutorizeClient(
                                (ClientToken complete) =>
                                {
                                    UpdatePenUser(serialnumber, newUserId, onComplete, onError, onProgress);
                                },
                                onError);
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    },
                    onProgress
                );
            }
        }

        /// <summary>
        /// Downloads the key file of a pen as raw bytes from pen/{serialnumber}/keyfile. It uses
        /// the user token, so a Login is required, and it refreshes the token when it has expired
        /// locally.
        /// </summary>
        public void GetPenKeyFile(string serialnumber, OnComplete<byte[]> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("GetPenKeyFile called with serialnumber=" + serialnumber);
            if (!_userToken.IsPresent)
            {
                onError?.Invoke(new InvalidOperationException("No user credentials present. You have to login the user first."));
            }
            else
            {
                if (_userToken.Get().IsExpired)
                {
                    RefreshUser(
                        (UserToken complete) =>
                        {
                            GetPenKeyFile(serialnumber, onComplete, onError, onProgress);
                        },
                        onError);
                }
                else
                {
                    string endpoint = BuildApiPath(_penPath, serialnumber, _keyFilePath);
                    UnitySingleton<Communicator>.Instance.GetBytes(
                        endpoint,
                        BuildAuthHeader(_userToken.Get().AccessToken),
                        (byte[] bytes) =>
                        {
                            onComplete?.Invoke(bytes);
                        },
                        onError,
                        onProgress
                    );
                }
            }
        }

        /// <summary>
        /// Assigns a licence to a pen with a PUT to audio-content-license/{licenseId} whose body
        /// sets penSerialNumber. The updated licence is returned, and an expired-token response
        /// leads to re-authorization and a retry.
        /// </summary>
        public void UpdateAssignedPen(string licenseId, string newSerialnumber, OnComplete<AudioContentLicenseSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("UpdateAssignedPen called with licenseId=" + licenseId + " and newSerialnumber=" + newSerialnumber);
            if (!_clientToken.IsPresent || _clientToken.Get().IsExpired)
            {
                Debug.Log("No client token found or token expires, reauthorizing client...");
                AutorizeClient(
                    (ClientToken complete) =>
                    {
                        UpdateAssignedPen(licenseId, newSerialnumber, onComplete, onError, onProgress);
                    },
                    onError);
            }
            else
            {
                var headers = BuildAuthHeader(_clientToken.Get().AccessToken);
                headers.Add("Content-Type", "application/json");
                var update = new AudioContentLicenseUpdate()
                {
                    penSerialNumber = newSerialnumber
                };
                string endpoint = BuildApiPath(_licensePath, licenseId);
                UnitySingleton<Communicator>.Instance.Put(
                    endpoint,
                    update.ToJson(),
                    headers,
                    (string json) =>
                    {
                        onComplete?.Invoke(JsonSerializable<AudioContentLicenseSkeleton>.FromJson(json));
                    },
                    (Exception error) =>
                    {
                        if (error != null && error.GetType().Equals(typeof(AccessTokenExpiredException)))
                        {
                            Debug.Log("Received token expired response from server, reauthorizing client...");
                            AutorizeClient(
                                (ClientToken complete) =>
                                {
                                    UpdateAssignedPen(licenseId, newSerialnumber, onComplete, onError, onProgress);
                                },
                                onError);
                        }
                        else
                        {
                            onError?.Invoke(error);
                        }
                    },
                    onProgress
                );
            }
        }

        /// <summary>
        /// Releases a licence by assigning it to an empty serial number through UpdateAssignedPen,
        /// so it shares that method's token handling and retry.
        /// </summary>
        public void ReleaseLicense(string licenseId, OnComplete<AudioContentLicenseSkeleton> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log("ReleaseLicense called with licenseId=" + licenseId);
            UpdateAssignedPen(
                licenseId,
                string.Empty,
                onComplete,
                onError,
                onProgress
            );
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Joins _apiUrl and the elements with "/". For example, ("pen", "A1", "keyfile") gives
        /// {apiUrl}/pen/A1/keyfile. With no elements, the result is _apiUrl followed by a single
        /// "/".
        /// </summary>
        private string BuildApiPath(params string[] elements)
        {
            return _apiUrl + "/" + string.Join("/", elements);
        }

        /// <summary>
        /// Returns a new dictionary on each call, so callers can add headers such as Content-Type
        /// without changing other requests.
        /// </summary>
        private Dictionary<string, string> BuildAuthHeader(string accessToken)
        {
            return new Dictionary<string, string>() {
                { "Authorization", _bearerTokenPrefix + accessToken }
            };
        }

        /// <summary>
        /// Gets a new client token and stores it in the field and in DataService before calling
        /// onComplete. The retried caller depends on this order, because it reads _clientToken.
        /// Unlike the user token, the client token is persisted regardless of any flag. Failures go
        /// to onError, and the retry does not happen.
        /// </summary>
        private void AutorizeClient(OnComplete<ClientToken> onComplete, OnError onError)
        {
            _authenticator.AuthorizeClient(
                (ClientToken token) =>
                {
                    _clientToken = Optional<ClientToken>.Of(token);
                    _dataService.ClientToken.SetAndSave(_clientToken.Get());
                    onComplete?.Invoke(token);
                },
                onError
            );
        }

        /// <summary>
        /// Renews the user token in one of three ways. With no token it reports
        /// InvalidOperationException; with an expired refresh token it reports
        /// RefreshTokenExpiredException, and the user must log in again; otherwise it asks the
        /// authenticator for a new token using the stored refresh token.
        /// </summary>
        private void RefreshUser(OnComplete<UserToken> onComplete, OnError onError)
        {
            if (!_userToken.IsPresent)
            {
                if (onError != null)
                    onError(new InvalidOperationException("No user credentials present. You have to login the user first."));
            }
            else
            {
                if (_userToken.Get().IsRefreshExpired)
                {
                    if (onError != null)
                        onError(new RefreshTokenExpiredException("The users refresh token expired. You have to login the user again."));
                }
                else
                {
                    _authenticator.RefreshUserToken(
                        _userToken.Get().RefreshToken,
                        (UserToken token) =>
                        {
                            _userToken = Optional<UserToken>.Of(token);
                            // The refreshed token is persisted only when RememberUser was saved as
                            // true. After Login with rememberUser false, the new token lives only
                            // in memory.
                            if (_dataService.RememberUser.HasValue && _dataService.RememberUser.Get())
                                _dataService.UserToken.SetAndSave(_userToken.Get());
                            if (onComplete != null)
                                onComplete(token);
                        },
                        onError);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read-only view of the current user token; callers can check IsPresent to see whether a
        /// user is logged in.
        /// </summary>
        public Optional<UserToken> UserToken
        {
            get { return _userToken; }
        }
        #endregion
    }
}
