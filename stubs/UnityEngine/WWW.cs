// Stand-in for Unity's legacy WWW and WWWForm: a GET (or form POST) over HttpClient, or a file read for local paths, awaited by yielding it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data => new FormUrlEncodedContent(m_Fields).ReadAsByteArrayAsync().Result;
        internal HttpContent ToContent() => new FormUrlEncodedContent(m_Fields);
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task<byte[]> m_Task;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            m_Task = Fetch(url, form);
        }

        private static async Task<byte[]> Fetch(string url, WWWForm form)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile) return await File.ReadAllBytesAsync(uri.LocalPath);
            if (!url.Contains("://")) return await File.ReadAllBytesAsync(url);
            using var response = form == null ? await s_Client.GetAsync(url) : await s_Client.PostAsync(url, form.ToContent());
            if (!response.IsSuccessStatusCode) throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}");
            return await response.Content.ReadAsByteArrayAsync();
        }

        public string url { get; }
        public bool isDone => m_Task.IsCompleted;
        /// <summary>
        /// Jumps from 0 to 1 here; Unity reports progress while the download runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !m_Task.IsCompleted;
        public string error => m_Task.IsFaulted ? m_Task.Exception.GetBaseException().Message : m_Task.IsCanceled ? "Request timeout" : null;
        public byte[] bytes => m_Task.IsCompletedSuccessfully ? m_Task.Result : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Does nothing here; Unity aborts a running download and frees it.
        /// </summary>
        public void Dispose() { }
    }
}
