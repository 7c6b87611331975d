// Stand-in for UnityEngine.Networking: real HTTP through HttpClient on a background task; env STUB_WEB redirects every URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly string _method;
        private long _responseCode;
        internal CachedAssetBundle? _cachedBundle;

        public string url { get; }
        public DownloadHandler downloadHandler { get; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => _responseCode >= 400;
        /// <summary>Bytes received over the network: 0 when served from the cache.</summary>
        public ulong downloadedBytes { get; private set; }

        internal UnityWebRequest(string url, string method, DownloadHandler handler)
        {
            var web = Environment.GetEnvironmentVariable("STUB_WEB");
            this.url = string.IsNullOrEmpty(web) ? url : web.TrimEnd('/') + new Uri(url).PathAndQuery;
            _method = method;
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandler());
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD", null);

        /// <summary>
        /// Each call starts a new send task, whereas Unity throws InvalidOperationException when a
        /// request is sent a second time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation(this, Task.Run(Send));

        public string GetResponseHeader(string name) => _headers.TryGetValue(name, out var value) ? value : null;
        public Dictionary<string, string> GetResponseHeaders() => _headers;

        public void Dispose() => _cancel.Cancel();

        private async Task Send()
        {
            try
            {
                if (_cachedBundle is CachedAssetBundle cached && Caching.IsVersionCached(cached))
                {
                    downloadHandler.data = await System.IO.File.ReadAllBytesAsync(Caching.PathOf(cached), _cancel.Token);
                    return;
                }
                using var response = await _client.SendAsync(new HttpRequestMessage(new HttpMethod(_method), url), _cancel.Token);
                _responseCode = (long)response.StatusCode;
                foreach (var header in response.Headers.Concat(response.Content.Headers))
                    _headers[header.Key] = string.Join(", ", header.Value);
                var data = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                downloadedBytes = (ulong)data.Length;
                // On an HTTP error status the body never reaches downloadHandler.data, unlike
                // Unity, which keeps the server's error response in downloadHandler.data and text.
                if (isHttpError)
                {
                    error = $"HTTP/1.1 {_responseCode} {response.ReasonPhrase}";
                    return;
                }
                if (downloadHandler != null)
                    downloadHandler.data = data;
                if (_cachedBundle is CachedAssetBundle store)
                    Caching.Store(store, data);
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task _task;

        public UnityWebRequest webRequest { get; }
        public override bool isDone => _task.IsCompleted;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request, Task task)
        {
            webRequest = request;
            _task = task;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle _bundle;

        /// <summary>The bundle is parsed here, on the main thread, on first call; null when the request failed.</summary>
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var handler = (DownloadHandlerAssetBundle)www.downloadHandler;
            return handler._bundle ??= handler.data == null ? null : new AssetBundle(handler.text);
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        /// <summary>With a cached bundle: served from Caching when that version is stored, else downloaded and stored.</summary>
        public static UnityWebRequest GetAssetBundle(string uri, CachedAssetBundle? cachedAssetBundle = null) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle()) { _cachedBundle = cachedAssetBundle };
    }
}
