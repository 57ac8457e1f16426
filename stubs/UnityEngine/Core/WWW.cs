// Stand-in for UnityEngine.WWW: an HTTP (or file://) request started on creation; yielding it waits until it completes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task mTask;
        byte[] mBytes = new byte[0];
        string mError;
        Texture2D mTexture;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            mTask = Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (address.StartsWith("file://"))
                {
                    mBytes = File.ReadAllBytes(new Uri(address).LocalPath);
                    return;
                }
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using (HttpResponseMessage res = await sClient.SendAsync(req).ConfigureAwait(false))
                {
                    mBytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!res.IsSuccessStatusCode) mError = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                mError = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        // The game's clock is simulated, so a yield on the request waits for the answer (or the timeout) in real time.
        public override bool keepWaiting
        {
            // Blocks the calling thread for at most 35 seconds, then stops waiting even if the
            // request is still running; Unity yields without blocking.
            get { mTask.Wait(TimeSpan.FromSeconds(35)); return false; }
        }

        public string url { get; private set; }
        public bool isDone { get { return mTask.IsCompleted; } }
        /// <summary>
        /// Only 0 or 1, unlike Unity, which reports partial progress while downloading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? mError : null; } }
        public byte[] bytes { get { return isDone ? mBytes : new byte[0]; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Texture2D texture
        {
            get
            {
                if (mTexture == null) { mTexture = new Texture2D(2, 2); mTexture.LoadImage(bytes); }
                return mTexture;
            }
        }
        /// <summary>
        /// Does nothing here; Unity's Dispose aborts a running request.
        /// </summary>
        public void Dispose() { }
    }
}
