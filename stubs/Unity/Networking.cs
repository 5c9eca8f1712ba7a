// Stand-in for the Unity engine's UnityWebRequest family over HttpClient. The app's fixed backend
// hosts (*.backend.example) are pointed at the address that the setting BACKEND_URL gives, so no
// run reaches them; file:// URLs are read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        public bool isDone { get; internal set; }
        internal virtual void Complete(UnityWebRequest request) { }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.isDone ? 1f : webRequest.downloadProgress * 0.99f;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        private readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> _responseHeaders;
        private CancellationTokenSource _cancel;
        private volatile bool _done;
        private long _received;
        private long _expected = -1;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => _done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => !isNetworkError && responseCode >= 400;
        public Result result => !_done ? Result.InProgress : isNetworkError ? Result.ConnectionError : isHttpError ? Result.ProtocolError : Result.Success;
        public float downloadProgress => _done ? 1 : _expected > 0 ? (float)_received / _expected : 0;
        public ulong downloadedBytes => (ulong)_received;

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            /// <summary>
            /// No path in this stub ends in DataProcessingError, unlike Unity, which reports it
            /// when a download handler fails to process the received data.
            /// </summary>
            DataProcessingError
        }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var body = string.Join("&", form.fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)) { contentType = "application/x-www-form-urlencoded" });
        }

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public void SetRequestHeader(string name, string value) => _requestHeaders[name] = value;

        public string GetRequestHeader(string name) => _requestHeaders.TryGetValue(name, out var v) ? v : null;

        public string GetResponseHeader(string name) =>
            _responseHeaders != null && _responseHeaders.TryGetValue(name, out var v) ? v : null;

        public Dictionary<string, string> GetResponseHeaders() => _responseHeaders;

        /// <summary>
        /// A second call starts another send on the same object here, unlike Unity, which throws an
        /// InvalidOperationException once a request has been sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            _cancel = new CancellationTokenSource();
            if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            _ = Task.Run(Run);
            return operation;
        }

        /// <summary>The address that a request goes to: backend hosts are pointed at BACKEND_URL.</summary>
        public static string Resolve(string address)
        {
            var backend = Environment.GetEnvironmentVariable("BACKEND_URL");
            if (string.IsNullOrEmpty(backend) || !Uri.TryCreate(address, UriKind.Absolute, out var uri)) return address;
            if (!uri.Host.EndsWith(".backend.example", StringComparison.OrdinalIgnoreCase)) return address;
            return backend.TrimEnd('/') + uri.PathAndQuery;
        }

        private async Task Run()
        {
            try
            {
                var address = Resolve(url);
                if (address.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    // "file:///" + an absolute POSIX path gives four slashes, which the engine accepts
                    var path = "/" + Uri.UnescapeDataString(address.Substring(5)).TrimStart('/');
                    Finish(200, new Dictionary<string, string>(), File.ReadAllBytes(path));
                    return;
                }
                using (var message = new HttpRequestMessage(new HttpMethod(method), address))
                {
                    if (uploadHandler?.data != null)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data);
                        if (uploadHandler.contentType != null) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
                    }
                    foreach (var header in _requestHeaders)
                    {
                        if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                            message.Content.Headers.Remove(header.Key);
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else
                        {
                            message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (var response = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
                    {
                        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                        _expected = response.Content.Headers.ContentLength ?? -1;
                        var buffer = new MemoryStream();
                        using (var stream = await response.Content.ReadAsStreamAsync(_cancel.Token))
                        {
                            var chunk = new byte[81920];
                            int read;
                            while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, _cancel.Token)) > 0)
                            {
                                buffer.Write(chunk, 0, read);
                                Interlocked.Add(ref _received, read);
                            }
                        }
                        Finish((long)response.StatusCode, headers, buffer.ToArray());
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Fail(_aborted ? "Request aborted" : "Request timeout");
            }
            catch (Exception e)
            {
                Fail(e is HttpRequestException ? "Cannot connect to destination host" : e.Message);
            }
        }

        private volatile bool _aborted;

        private void Finish(long code, Dictionary<string, string> headers, byte[] body)
        {
            responseCode = code;
            _responseHeaders = headers;
            if (downloadHandler != null)
            {
                downloadHandler.bytes = body;
                downloadHandler.Complete(this);
                downloadHandler.isDone = true;
            }
            // Writes the HttpStatusCode enum name, such as "HTTP/1.1 404 NotFound", or just the
            // number for a code the enum lacks, unlike Unity, which uses the reason phrase, as in
            // "Not Found".
            if (code >= 400) error = $"HTTP/1.1 {code} {((System.Net.HttpStatusCode)code)}";
            _done = true;
        }

        private void Fail(string message)
        {
            isNetworkError = true;
            error = message;
            responseCode = 0;
            _responseHeaders = new Dictionary<string, string>();
            if (downloadHandler != null) downloadHandler.bytes = Array.Empty<byte>();
            _done = true;
        }

        public void Abort()
        {
            if (_done) return;
            _aborted = true;
            _cancel?.Cancel();
        }

        public void Dispose()
        {
            // Only aborts a running request here, unlike Unity, which by default also disposes the
            // upload and download handlers.
            if (!_done) Abort();
        }
    }
}
