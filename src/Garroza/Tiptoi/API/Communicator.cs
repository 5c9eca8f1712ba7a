/*
 * Unity singleton that sends HTTP GET, POST and PUT requests as coroutines and reports the results
 * through callbacks. Each public method only starts a coroutine through
 * CoroutineUtils.StartSmoothCoroutine. The coroutine builds a UnityWebRequest, adds the stored
 * session cookie, the caller's headers, a User-Agent and a 20-second timeout, then polls each
 * frame and passes progress out. When the request is done, any JSESSIONID in Set-Cookie is saved
 * through DataService. The response then becomes text or bytes for onComplete, or an exception for
 * onError. Awake must run before any request, because it fetches the DataService that holds the
 * session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Garroza.Tiptoi.Common;
using UnityEngine;
using UnityEngine.Networking;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;

namespace Garroza.Tiptoi.API
{
    public class Communicator : UnitySingleton<Communicator>
    {
        private const string JsessionIdCookieName = "JSESSIONID";
        /// <summary>
        /// Seconds; PrepareRequest assigns it to UnityWebRequest.timeout on every request.
        /// </summary>
        private const int Timeout = 20;
        
        /// <summary>
        /// Substring searched for in request.error; when found, a network error becomes a
        /// TimeoutException instead of a NetworkErrorException.
        /// </summary>
        private const string RequestTimeoutErrorResponse = "Request timeout";

        /// <summary>
        /// Assigned in Awake and read and written by every request coroutine, so Awake has to run
        /// before any call is made.
        /// </summary>
        private DataService _dataService;
        

        /// <summary>
        /// Private, so no instance can be made with new from outside the class.
        /// </summary>
        private Communicator()
        {
        }

        public override void Awake()
        {
            base.Awake();
            _dataService = DataService.Instance;
        }

        /// <summary>
        /// Returns at once; the result arrives later on the coroutine through onComplete or
        /// onError.
        /// </summary>
        public void Post(string url, WWWForm form, Dictionary<string, string> headers,
            OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            CoroutineUtils
                .StartSmoothCoroutine(this,
                    PostText(url, form, headers, onComplete, onError, onProgress));
        }

        /// <summary>
        /// The JSON string is sent as a raw UTF-8 body; a null or empty string sends no body at
        /// all.
        /// </summary>
        public void Post(string url, string json, Dictionary<string, string> headers,
            OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            CoroutineUtils
                .StartSmoothCoroutine(this,
                    PostText(url, json, headers, onComplete, onError, onProgress));
        }

        public void Put(string url, string sendData, Dictionary<string, string> headers,
            OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            CoroutineUtils
                .StartSmoothCoroutine(this,
                    PutText(url, sendData, headers, onComplete, onError, onProgress));
        }

        public void Get(string url, Dictionary<string, string> headers,
            OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            CoroutineUtils
                .StartSmoothCoroutine(this,
                    GetText(url, headers, onComplete, onError, onProgress));
        }

        /// <summary>
        /// Same GET flow as Get; the byte[] callback type selects the GetText overload that hands
        /// downloadHandler.data to onComplete.
        /// </summary>
        public void GetBytes(string url, Dictionary<string, string> headers,
            OnComplete<byte[]> onComplete, OnError onError, OnProgress onProgress = null)
        {
            CoroutineUtils
                .StartSmoothCoroutine(this,
                    GetText(url, headers, onComplete, onError, onProgress));
        }

        private IEnumerator PutText(string url, string sendData, Dictionary<string, string> headers,
            OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log($"Sending \"{sendData}\" to \"{url}\" with headers={headers.PrettyPrint()} using PUT");
            using (var request = UnityWebRequest.Put(url, sendData))
            {
                PrepareRequest(request, headers);

                // Each frame reports async.progress and then yields until isDone; if onProgress is
                // null, the loop only waits.
                var async = request.SendWebRequest();
                while (!request.isDone)
                {
                    // report progress to caller
                    onProgress?.Invoke(async.progress);
                    yield return null;
                }

                // Session saving and response handling share one try, so a failure in either goes
                // to onError; an exception thrown inside onComplete also ends up there.
                try
                {
                    var optionalSessionId = ExtractSessionId(request);
                    if (optionalSessionId.IsPresent)
                    {
                        // The saved value is the whole matching cookie segment, such as
                        // JSESSIONID=abc, which PrepareRequest later sends back as the Cookie
                        // header.
                        _dataService.SessionId.SetAndSave(optionalSessionId.Get());
                    }

                    HandleTextResponse(request, onComplete);
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                }
            }
        }


        private IEnumerator PostText(string url, WWWForm form, Dictionary<string, string> headers,
            OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            // UnityWebRequest.Post encodes the WWWForm body and sets its handlers itself, so none
            // are set here.
            using (var request = UnityWebRequest.Post(url, form))
            {
                PrepareRequest(request, headers);

                var async = request.SendWebRequest();
                while (!request.isDone)
                {
                    // report progress to caller
                    onProgress?.Invoke(async.progress);
                    yield return null;
                }

                try
                {
                    var optionalSessionId = ExtractSessionId(request);
                    if (optionalSessionId.IsPresent)
                    {
                        _dataService.SessionId.SetAndSave(optionalSessionId.Get());
                    }

                    HandleTextResponse(request, onComplete);
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                }
            }
        }

        private IEnumerator PostText(string url, string json, Dictionary<string, string> headers,
            OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log($"Sending \"{json}\" to \"{url}\" with headers={headers.PrettyPrint()} using POST");
            // Built by hand so the JSON goes out unchanged. This constructor creates no download
            // handler, so one is attached below; without it, request.downloadHandler would be null
            // when the response is read.
            using (var request = new UnityWebRequest(url, "POST"))
            {
                // A null or empty json leaves uploadHandler unset, and the POST goes out without a
                // body.
                if (!string.IsNullOrEmpty(json))
                {
                    request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
                }

                request.downloadHandler = new DownloadHandlerBuffer();
                PrepareRequest(request, headers);

                var async = request.SendWebRequest();
                while (!request.isDone)
                {
                    // report progress to caller
                    onProgress?.Invoke(async.progress);
                    yield return null;
                }

                try
                {
                    var optionalSessionId = ExtractSessionId(request);
                    if (optionalSessionId.IsPresent)
                    {
                        _dataService.SessionId.SetAndSave(optionalSessionId.Get());
                    }

                    HandleTextResponse(request, onComplete);
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                }
            }
        }

        /// <summary>
        /// String variant of GET; HandleTextResponse passes downloadHandler.text to onComplete.
        /// </summary>
        private IEnumerator GetText(string url, Dictionary<string, string> headers,
            OnComplete<string> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log($"Getting \"{url}\" with headers={headers.PrettyPrint()} using GET");
            using (var request = UnityWebRequest.Get(url))
            {
                PrepareRequest(request, headers);

                var async = request.SendWebRequest();
                while (!request.isDone)
                {
                    // report progress to caller
                    onProgress?.Invoke(async.progress);
                    yield return null;
                }

                try
                {
                    var optionalSessionId = ExtractSessionId(request);
                    if (optionalSessionId.IsPresent)
                    {
                        _dataService.SessionId.SetAndSave(optionalSessionId.Get());
                    }

                    HandleTextResponse(request, onComplete);
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                }
            }
        }

        /// <summary>
        /// Identical to the string GetText, except that HandleByteResponse delivers the raw bytes.
        /// </summary>
        private IEnumerator GetText(string url, Dictionary<string, string> headers,
            OnComplete<byte[]> onComplete, OnError onError, OnProgress onProgress = null)
        {
            Debug.Log($"Getting \"{url}\" with headers={headers.PrettyPrint()} using GET");
            using (var request = UnityWebRequest.Get(url))
            {
                PrepareRequest(request, headers);

                var async = request.SendWebRequest();
                while (!request.isDone)
                {
                    // report progress to caller
                    onProgress?.Invoke(async.progress);
                    yield return null;
                }

                try
                {
                    var optionalSessionId = ExtractSessionId(request);
                    if (optionalSessionId.IsPresent)
                    {
                        _dataService.SessionId.SetAndSave(optionalSessionId.Get());
                    }

                    HandleByteResponse(request, onComplete);
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                }
            }
        }

        /// <summary>
        /// Adds the session cookie first, then the caller's headers, then the User-Agent, then the
        /// timeout. headers must not be null, because ToList is called on it.
        /// </summary>
        private void PrepareRequest(UnityWebRequest request, Dictionary<string, string> headers)
        {
            if (_dataService.SessionId.HasValue)
            {
                request.SetRequestHeader("Cookie", _dataService.SessionId.Get());
            }

            headers.ToList().ForEach(h => { request.SetRequestHeader(h.Key, h.Value); });
            InjectUserAgentInto(request);
            request.timeout = Timeout;
        }

        /// <summary>
        /// Public and static; the header value is tiptoiManager/ followed by Application.version.
        /// </summary>
        public static void InjectUserAgentInto(UnityWebRequest request)
        {
            var version = Application.version;
            request.SetRequestHeader("User-Agent", $"tiptoiManager/{version}");
        }

        /// <summary>
        /// Splits Set-Cookie on ';' and keeps the first segment that starts with JSESSIONID,
        /// ignoring case. For example, "JSESSIONID=abc; Path=/; HttpOnly" yields "JSESSIONID=abc".
        /// The result is empty when the header is missing or no segment matches.
        /// </summary>
        private Optional<string> ExtractSessionId(UnityWebRequest request)
        {
            var sessionId = Optional<string>.Empty();
            var setCookieHeader = request.GetResponseHeader("Set-Cookie");
            if (!string.IsNullOrEmpty(setCookieHeader))
            {
                sessionId = Optional<string>.OfNullable(setCookieHeader.Split(';')
                    .FirstOrDefault(c => c.StartsWith(JsessionIdCookieName, StringComparison.InvariantCultureIgnoreCase)));
            }

            return sessionId;
        }

        /// <summary>
        /// Joins prefix, a space and message, then adds ", " and the response body when the body is
        /// not empty. For example, prefix "A Http error occured:", message "404 (NotFound)" and
        /// body {"status":404} give "A Http error occured: 404 (NotFound), {"status":404}".
        /// </summary>
        private string BuildErrorMessage(string prefix, string message, UnityWebRequest request)
        {
            var result = $"{prefix} ";
            result += message;
            if (!string.IsNullOrEmpty(request.downloadHandler.text))
            {
                result += $", {request.downloadHandler.text}";
            }

            return result;
        }

        /// <summary>
        /// Formats the status as its number and enum name, for example 404 (NotFound).
        /// </summary>
        private string BuildHttpErrorMessage(HttpStatusCode status, UnityWebRequest request)
        {
            return BuildErrorMessage("A Http error occured:", $"{(int) status} ({status})", request);
        }

        /// <summary>
        /// Throws instead of calling onError; the calling coroutine catches the exception and
        /// forwards it to onError.
        /// </summary>
        private void HandleTextResponse(UnityWebRequest request, OnComplete<string> onComplete)
        {
            // Network failures are checked before any status code. A timeout message becomes a
            // TimeoutException; any other network error becomes a NetworkErrorException with the
            // body appended.
            if (request.isNetworkError)
            {
                if (request.error.Contains(RequestTimeoutErrorResponse))
                {
                    throw new TimeoutException(request.error);
                }

                throw new NetworkErrorException(BuildErrorMessage("A network error occured:", request.error, request));
            }

            // Only 200 and 202 count as success; every other code, including 201 and 204, ends in
            // an exception.
            var statusCode = (HttpStatusCode) request.responseCode;
            switch (statusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.Accepted:
                    onComplete?.Invoke(request.downloadHandler.text);
                    break;
                // Because of the when clause, a 401 without a WWW-Authenticate header skips this
                // case and falls through to the generic HttpErrorException below.
                case HttpStatusCode.Unauthorized
                    when request.GetResponseHeaders().ContainsKey("WWW-Authenticate"):
                {
                    var wwwAuthenticateHeader = request.GetResponseHeader("WWW-Authenticate");
                    // Both strings must be present. The two exception types share the
                    // invalid_token marker, so the expiry text decides which one is thrown; the
                    // access-token check runs first.
                    if (wwwAuthenticateHeader.Contains(AccessTokenExpiredException.InvalidTokenContent) &&
                        wwwAuthenticateHeader.Contains(AccessTokenExpiredException.TokenExpiredContent))
                    {
                        throw new AccessTokenExpiredException(wwwAuthenticateHeader);
                    }

                    if (wwwAuthenticateHeader.Contains(RefreshTokenExpiredException.InvalidTokenContent) &&
                        wwwAuthenticateHeader.Contains(RefreshTokenExpiredException.TokenExpiredContent))
                    {
                        throw new RefreshTokenExpiredException(wwwAuthenticateHeader);
                    }

                    // Any other 401 challenge becomes an HttpErrorException whose message holds
                    // the header, in the form "401(Unauthorized): <header>".
                    throw new HttpErrorException(statusCode, BuildErrorMessage(
                        "A Http error occured:", $"{(int) statusCode}({statusCode}): {wwwAuthenticateHeader}",
                        request));
                }
                // These labels share the default branch, so every code not handled above gets the
                // same HttpErrorException with status and body.
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.PaymentRequired:
                case HttpStatusCode.Forbidden:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.MethodNotAllowed:
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.ProxyAuthenticationRequired:
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.Conflict:
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                default:
                    throw new HttpErrorException(statusCode, BuildHttpErrorMessage(statusCode, request));
            }
        }

        /// <summary>
        /// Follows the same rules as HandleTextResponse, but on success it passes
        /// downloadHandler.data, the raw bytes, to onComplete.
        /// </summary>
        private void HandleByteResponse(UnityWebRequest request, OnComplete<byte[]> onComplete)
        {
            if (request.isNetworkError)
            {
                if (request.error.Contains(RequestTimeoutErrorResponse))
                {
                    throw new TimeoutException(request.error);
                }

                throw new NetworkErrorException(BuildErrorMessage("A network error occured:", request.error, request));
            }

            var statusCode = (HttpStatusCode) request.responseCode;
            switch (statusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.Accepted:
                    onComplete?.Invoke(request.downloadHandler.data);
                    break;
                // A 401 without WWW-Authenticate skips this case and falls through to the generic
                // error below.
                case HttpStatusCode.Unauthorized
                    when request.GetResponseHeaders().ContainsKey("WWW-Authenticate"):
                {
                    var wwwAuthenticateHeader = request.GetResponseHeader("WWW-Authenticate");
                    if (wwwAuthenticateHeader.Contains(AccessTokenExpiredException.InvalidTokenContent) &&
                        wwwAuthenticateHeader.Contains(AccessTokenExpiredException.TokenExpiredContent))
                    {
                        throw new AccessTokenExpiredException(wwwAuthenticateHeader);
                    }

                    if (wwwAuthenticateHeader.Contains(RefreshTokenExpiredException.InvalidTokenContent) &&
                        wwwAuthenticateHeader.Contains(RefreshTokenExpiredException.TokenExpiredContent))
                    {
                        throw new RefreshTokenExpiredException(wwwAuthenticateHeader);
                    }

                    throw new HttpErrorException(statusCode, BuildErrorMessage(
                        "A Http error occured:", $"{(int) statusCode}({statusCode}): {wwwAuthenticateHeader}",
                        request));
                }
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.PaymentRequired:
                case HttpStatusCode.Forbidden:
                case HttpStatusCode.NotFound:
                case HttpStatusCode.MethodNotAllowed:
                case HttpStatusCode.NotAcceptable:
                case HttpStatusCode.ProxyAuthenticationRequired:
                case HttpStatusCode.RequestTimeout:
                case HttpStatusCode.Conflict:
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                default:
                    throw new HttpErrorException(statusCode, BuildHttpErrorMessage(statusCode, request));
            }
        }
    }
}
