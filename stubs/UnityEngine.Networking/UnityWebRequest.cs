// Stand-in for Unity's UnityWebRequest: HTTP over HttpClient (local paths and file:// read from disk), completed on the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        static readonly HttpClient s_Client = new HttpClient();

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        Task m_Task;
        byte[] m_Body;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone => result != Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public void SetRequestHeader(string name, string value) => m_RequestHeaders[name] = value;
        public string GetResponseHeader(string name)
        {
            foreach (var kv in m_ResponseHeaders) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return null;
        }

        /// <summary>Starts the request; the operation completes on the loop once the response is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Task = Task.Run(Fetch);
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.m_Poll = () =>
            {
                if (!m_Task.IsCompleted) return false;
                Complete();
                return true;
            };
            Engine.Track(op);
            return op;
        }

        async Task Fetch()
        {
            var u = url ?? "";
            if (Uri.TryCreate(u, UriKind.Absolute, out var uri) && uri.IsFile || !u.Contains("://"))
            {
                var path = uri != null && uri.IsFile ? uri.LocalPath : u;
                if (downloadHandler is DownloadHandlerAssetBundle) { if (Directory.Exists(path)) responseCode = 200; else error = "Cannot connect to destination host"; }
                else if (File.Exists(path)) { m_Body = await File.ReadAllBytesAsync(path); responseCode = 200; }
                else { error = "Cannot connect to destination host"; responseCode = 0; }
                return;
            }
            // A remote asset bundle sets responseCode to 0 with an error, so Complete marks it
            // ConnectionError instead of downloading it as Unity does.
            if (downloadHandler is DownloadHandlerAssetBundle) { error = "Remote asset bundles are not available in the stand-in"; responseCode = 0; return; }
            using var msg = new HttpRequestMessage(new HttpMethod(method), u);
            var content = uploadHandler?.data;
            if (content != null)
            {
                msg.Content = new ByteArrayContent(content);
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (var h in m_RequestHeaders)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            try
            {
                // A timeout of 0 or less means 100 seconds here, unlike Unity, where 0 means no
                // timeout at all.
                using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 100));
                using var resp = await s_Client.SendAsync(msg, cts.Token);
                responseCode = (long)resp.StatusCode;
                var headers = new Dictionary<string, string>();
                foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                m_ResponseHeaders = headers;
                m_Body = await resp.Content.ReadAsByteArrayAsync();
                if (responseCode >= 400) error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}";
            }
            catch (TaskCanceledException) { error = "Request timeout"; responseCode = 0; }
            catch (Exception e) { error = e.GetBaseException().Message; responseCode = 0; }
        }

        void Complete()
        {
            if (isDone) return;
            result = error == null ? Result.Success : responseCode >= 400 ? Result.ProtocolError : Result.ConnectionError;
            downloadHandler?.ReceiveData(this, m_Body ?? new byte[0], error == null);
        }

        /// <summary>
        /// Does nothing in this stub, and disposeDownloadHandlerOnDispose is never read, whereas
        /// Unity frees the request and disposes its handlers here.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        protected byte[] m_Data = new byte[0];
        public bool isDone { get; private set; }
        public byte[] data => m_Data;
        public string text => Encoding.UTF8.GetString(m_Data);
        internal virtual void ReceiveData(UnityWebRequest request, byte[] body, bool success) { m_Data = body; isDone = true; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void ReceiveData(UnityWebRequest request, byte[] body, bool success)
        {
            base.ReceiveData(request, body, success);
            if (success) { texture = new Texture2D(2, 2) { name = Path.GetFileName(request.url ?? "") }; texture.LoadImage(body); }
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    /// <summary>Opens the bundle folder named by the request url (a local path; a remote bundle is a data-processing error).</summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; private set; }
        internal override void ReceiveData(UnityWebRequest request, byte[] body, bool success)
        {
            base.ReceiveData(request, body, success);
            if (success) assetBundle = AssetBundle.LoadFromFile(request.url);
        }
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
        /// <summary>
        /// nonReadable is ignored in this stub, so the texture stays readable, unlike Unity, which
        /// can drop the CPU copy.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => GetTexture(uri);
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u, 0u);
        /// <summary>
        /// version and crc are ignored in this stub, unlike Unity, which uses them to cache the
        /// bundle and to check it.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(), null);
    }
}
