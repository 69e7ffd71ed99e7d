// Stand-in for Unity's networking: WWW and UnityEngine.Networking.UnityWebRequest
// (with its download and upload handlers) do real HTTP through System.Net.Http to the URL given, and a
// coroutine yields on them until the answer is in; a file:// URL reads the file. Also Unity's
// ISerializationCallbackReceiver interface, HeaderAttribute's several-per-field usage, and UnityEngine.Assertions
// (a failed assertion is logged as an error).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// What came back from one HTTP exchange: the status, the headers and the body, or the transport error.
    /// </summary>
    internal sealed class HttpExchangeResult
    {
        public long StatusCode;
        public string ReasonPhrase = string.Empty;
        public string HttpVersion = "1.1";
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
        public string TransportError;
        public bool Aborted;
    }

    /// <summary>
    /// The one HTTP client that WWW and UnityWebRequest share, as the player's network stack is shared.
    /// </summary>
    internal static class HttpTransport
    {
        private static HttpClient s_client;

        private static HttpClient Client
        {
            get
            {
                if (s_client == null)
                {
                    var handler = new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = true };
                    s_client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
                }
                return s_client;
            }
        }

        /// <summary>Sends one request; the task never throws, failures come back in TransportError.</summary>
        public static Task<HttpExchangeResult> Send(string method, string url, byte[] body, IDictionary<string, string> headers, CancellationToken cancel, int timeoutSeconds)
        {
            if (!string.IsNullOrEmpty(url) && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return Task.Run(() => ReadFile(url));
            }
            return SendHttp(method, url, body, headers, cancel, timeoutSeconds);
        }

        private static HttpExchangeResult ReadFile(string url)
        {
            var result = new HttpExchangeResult();
            try
            {
                string path = new Uri(url).LocalPath;
                result.Body = File.ReadAllBytes(path);
                result.StatusCode = 200;
                result.ReasonPhrase = "OK";
            }
            catch (Exception e)
            {
                result.TransportError = "Cannot read file: " + e.Message;
            }
            return result;
        }

        private static async Task<HttpExchangeResult> SendHttp(string method, string url, byte[] body, IDictionary<string, string> headers, CancellationToken cancel, int timeoutSeconds)
        {
            var result = new HttpExchangeResult();
            CancellationTokenSource timeout = null;
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method), url);
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                }
                if (headers != null)
                {
                    foreach (var h in headers)
                    {
                        if (string.Equals(h.Key, "content-type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (message.Content == null) message.Content = new ByteArrayContent(new byte[0]);
                            message.Content.Headers.Remove("Content-Type");
                            message.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
                        }
                        else if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        {
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }

                CancellationToken token = cancel;
                if (timeoutSeconds > 0)
                {
                    timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel);
                    timeout.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                    token = timeout.Token;
                }

                using (HttpResponseMessage response = await Client.SendAsync(message, token).ConfigureAwait(false))
                {
                    result.StatusCode = (long)response.StatusCode;
                    result.ReasonPhrase = response.ReasonPhrase ?? string.Empty;
                    result.HttpVersion = response.Version.ToString(2);
                    foreach (var h in response.Headers) result.Headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) result.Headers[h.Key] = string.Join(", ", h.Value);
                    result.Body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                if (cancel.IsCancellationRequested)
                {
                    result.Aborted = true;
                    result.TransportError = "Request aborted";
                }
                else
                {
                    result.TransportError = "Request timeout";
                }
            }
            catch (HttpRequestException e)
            {
                result.TransportError = "Cannot connect to destination host (" + e.Message + ")";
            }
            catch (Exception e)
            {
                result.TransportError = e.Message;
            }
            finally
            {
                if (timeout != null) timeout.Dispose();
            }
            return result;
        }
    }

    /// <summary>
    /// Unity's WWW: a GET (no post data) or POST to the URL, started at once. A coroutine yields on it
    /// until the answer is in. error is set for a failed connection and for an HTTP status of 400 and above
    /// ("404 Not Found"); the body is in text and bytes either way. responseHeaders holds the status line
    /// under "STATUS", as Unity's does.
    /// </summary>
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private readonly Task<HttpExchangeResult> m_task;
        private HttpExchangeResult m_result;
        private bool m_disposed;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_task = HttpTransport.Send(postData != null ? "POST" : "GET", url, postData,
                headers != null ? new Dictionary<string, string>(headers) : null, m_cancel.Token, 0);
        }

        public string url { get; private set; }

        public override bool keepWaiting { get { return !isDone; } }

        public bool isDone { get { return m_disposed || m_task.IsCompleted; } }

        public float progress { get { return isDone ? 1f : 0f; } }

        public float uploadProgress { get { return isDone ? 1f : 0f; } }

        private HttpExchangeResult Result
        {
            get
            {
                if (m_result == null && m_task.IsCompleted) m_result = m_task.Result;
                return m_result;
            }
        }

        public string error
        {
            get
            {
                if (m_disposed && Result == null) return "Request aborted";
                HttpExchangeResult r = Result;
                if (r == null) return null;
                if (r.TransportError != null) return r.TransportError;
                if (r.StatusCode >= 400) return string.Format("{0} {1}", r.StatusCode, r.ReasonPhrase);
                return null;
            }
        }

        public byte[] bytes
        {
            get
            {
                HttpExchangeResult r = Result;
                return r != null ? r.Body : new byte[0];
            }
        }

        public int bytesDownloaded { get { return bytes.Length; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                HttpExchangeResult r = Result;
                if (r == null || r.TransportError != null) return headers;
                foreach (var h in r.Headers) headers[h.Key] = h.Value;
                headers["STATUS"] = string.Format("HTTP/{0} {1} {2}", r.HttpVersion, r.StatusCode, r.ReasonPhrase);
                return headers;
            }
        }

        /// <summary>Stops the exchange if it is still running.</summary>
        public void Dispose()
        {
            if (m_disposed) return;
            m_disposed = true;
            if (!m_task.IsCompleted) m_cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            return s == null ? null : System.Net.WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }

    /// <summary>A field may carry several headers, as in Unity.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public sealed partial class HeaderAttribute
    {
    }

    /// <summary>Unity's hook for types that fix themselves up around serialization.</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Unity's DownloadHandler: where the body of the answer is kept.</summary>
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_data;

        public byte[] data { get { return m_data; } }

        public string text { get { return m_data != null ? Encoding.UTF8.GetString(m_data) : null; } }

        public bool isDone { get; internal set; }

        public void Dispose()
        {
        }
    }

    /// <summary>Unity's DownloadHandlerBuffer: keeps the body in memory.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Unity's UploadHandler: the body that is sent.</summary>
    public class UploadHandler : IDisposable
    {
        internal byte[] m_data;

        public byte[] data { get { return m_data; } }

        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    /// <summary>Unity's UploadHandlerRaw: sends the bytes as they are.</summary>
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_data = data;
        }
    }

    /// <summary>The operation that SendWebRequest returns; it is done when the answer is in.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    /// <summary>
    /// Unity's UnityWebRequest: real HTTP to the URL. SendWebRequest starts it; the answer is taken in on the
    /// main loop, so isDone, the operation's completed event and the coroutines waiting on it all move together.
    /// </summary>
    public partial class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        private readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private CancellationTokenSource m_cancel;
        private Task<HttpExchangeResult> m_task;
        private HttpExchangeResult m_result;
        private UnityWebRequestAsyncOperation m_operation;

        public UnityWebRequest() : this(null, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method) : this(url, method, null, null)
        {
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method ?? kHttpVerbGET;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; }

        public bool isDone { get; private set; }
        public bool isModifiable { get { return m_task == null; } }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return isDone && !isNetworkError && responseCode >= 400; } }
        public float downloadProgress { get { return isDone ? 1f : m_task != null ? 0f : -1f; } }
        public float uploadProgress { get { return isDone ? 1f : m_task != null ? 0f : -1f; } }
        public ulong downloadedBytes { get { return m_result != null && m_result.Body != null ? (ulong)m_result.Body.Length : 0UL; } }
        public ulong uploadedBytes { get { return isDone && uploadHandler != null && uploadHandler.data != null ? (ulong)uploadHandler.data.Length : 0UL; } }

        #region Factories

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbDELETE);
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD);
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? string.Empty));
        }

        /// <summary>A POST of the text as a form body (application/x-www-form-urlencoded), as Unity sends it.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? string.Empty)) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var body = new StringBuilder();
            if (formFields != null)
            {
                foreach (var f in formFields)
                {
                    if (body.Length > 0) body.Append('&');
                    body.Append(EscapeURL(f.Key)).Append('=').Append(EscapeURL(f.Value));
                }
            }
            return Post(uri, body.ToString());
        }

        public static string EscapeURL(string s)
        {
            return WWW.EscapeURL(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WWW.UnEscapeURL(s);
        }

        #endregion

        #region Headers

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with an empty name");
            m_requestHeaders[name] = value ?? string.Empty;
        }

        public string GetRequestHeader(string name)
        {
            string value;
            return m_requestHeaders.TryGetValue(name, out value) ? value : null;
        }

        public string GetResponseHeader(string name)
        {
            string value;
            return m_result != null && m_result.Headers.TryGetValue(name, out value) ? value : null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return m_result != null ? new Dictionary<string, string>(m_result.Headers, StringComparer.OrdinalIgnoreCase) : null;
        }

        #endregion

        #region Sending

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_operation != null) return m_operation;

            var headers = new Dictionary<string, string>(m_requestHeaders, StringComparer.OrdinalIgnoreCase);
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            if (uploadHandler != null && !string.IsNullOrEmpty(uploadHandler.contentType) && !headers.ContainsKey("Content-Type"))
            {
                headers["Content-Type"] = uploadHandler.contentType;
            }

            m_cancel = new CancellationTokenSource();
            m_task = HttpTransport.Send(method, url, body, headers, m_cancel.Token, timeout);
            m_operation = new UnityWebRequestAsyncOperation { webRequest = this };
            EngineLoop.StartCoroutine(null, TakeInAnswer(), null);
            return m_operation;
        }

        /// <summary>The older name of SendWebRequest.</summary>
        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        public void Abort()
        {
            if (m_cancel != null && m_task != null && !m_task.IsCompleted) m_cancel.Cancel();
        }

        // Runs on the main loop: waits for the exchange, then fills in the answer and finishes the operation
        private IEnumerator TakeInAnswer()
        {
            while (!m_task.IsCompleted)
            {
                yield return null;
            }

            m_result = m_task.Result;
            if (m_result.TransportError != null)
            {
                isNetworkError = true;
                error = m_result.TransportError;
            }
            else
            {
                responseCode = m_result.StatusCode;
                if (m_result.StatusCode >= 400) error = string.Format("HTTP/{0} {1} {2}", m_result.HttpVersion, m_result.StatusCode, m_result.ReasonPhrase);
                if (downloadHandler != null)
                {
                    downloadHandler.m_data = m_result.Body;
                    downloadHandler.isDone = true;
                }
            }

            isDone = true;
            m_operation.isDone = true;
        }

        #endregion

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
            if (disposeUploadHandlerOnDispose && uploadHandler != null) uploadHandler.Dispose();
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Unity's failed assertion.</summary>
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(string.IsNullOrEmpty(userMessage) ? message : userMessage + "\n" + message)
        {
        }
    }

    /// <summary>
    /// Unity's assertions: a failed one is logged as an error, or thrown when raiseExceptions is set.
    /// </summary>
    public static class Assert
    {
        public static bool raiseExceptions = false;

        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Fail("Value was False", message);
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition) Fail("Value was True", message);
        }

        public static void IsNull(object value, string message = null)
        {
            if (!IsNullValue(value)) Fail("Value was not Null", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (IsNullValue(value)) Fail("Value was Null", message);
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail(string.Format("Values are not equal.\nExpected: {0} == {1}", actual, expected), message);
        }

        public static void AreNotEqual<T>(T expected, T actual, string message = null)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail(string.Format("Values are equal.\nExpected: {0} != {1}", actual, expected), message);
        }

        // A destroyed engine object counts as null, as Unity's == says
        private static bool IsNullValue(object value)
        {
            var o = value as Object;
            return value == null || (!ReferenceEquals(o, null) && !o);
        }

        private static void Fail(string message, string userMessage)
        {
            var e = new AssertionException("Assertion failed. " + message, userMessage);
            if (raiseExceptions) throw e;
            Debug.LogError(e.Message);
        }
    }
}
