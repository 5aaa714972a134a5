// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and its handlers: real HTTP through HttpClient.
// With WEB_SERVICES_URL set, https://HOST/PATH?Q is sent to WEB_SERVICES_URL/HOST/PATH?Q. The request is sent
// when SendWebRequest is called and the returned operation is done once the answer (or the error) is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        const int DefaultTimeoutSeconds = 60;

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) => this.url = url;
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        /// <summary>
        /// This call blocks the calling thread until the HTTP exchange ends, where Unity returns at
        /// once and finishes the request in the background.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            if (Application.internetReachability == NetworkReachability.NotReachable) Fail("Cannot resolve destination host");
            else Send();
            isDone = true;
            StandIn.Print($"[web] {method} {url} -> {responseCode}" + (isNetworkError ? " (" + error + ")" : ""));
            operation.Complete();
            return operation;
        }

        void Send()
        {
            using var request = new HttpRequestMessage(new HttpMethod(method), Target(url));
            if (uploadHandler?.data != null) request.Content = new ByteArrayContent(uploadHandler.data);
            foreach (var h in headers)
            {
                if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            // In Unity a timeout of 0 means no timeout; in this stub 0 or less falls back to 60
            // seconds.
            using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : DefaultTimeoutSeconds));
            try
            {
                using var response = client.SendAsync(request, cancel.Token).GetAwaiter().GetResult();
                var body = response.Content.ReadAsByteArrayAsync(cancel.Token).GetAwaiter().GetResult();
                responseCode = (long)response.StatusCode;
                downloadHandler?.SetData(body);
                if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
            catch (OperationCanceledException) { Fail("Request timeout"); }
            catch (HttpRequestException e) { Fail("Cannot connect to destination host: " + e.Message); }
            catch (UriFormatException e) { Fail(e.Message); }
        }

        void Fail(string message)
        {
            isNetworkError = true;
            responseCode = 0;
            error = message;
        }

        static string Target(string url)
        {
            var services = Environment.GetEnvironmentVariable("WEB_SERVICES_URL");
            if (string.IsNullOrEmpty(services)) return url;
            var scheme = url.IndexOf("://", StringComparison.Ordinal);
            return scheme < 0 ? url : services.TrimEnd('/') + "/" + url.Substring(scheme + 3);
        }

        /// <summary>
        /// In this stub Dispose does nothing, while Unity's releases the native request and, by
        /// default, its handlers.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => webRequest = request;
        internal void Complete() => isDone = true;
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        internal void SetData(byte[] bytes) => data = bytes;
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }
}
