// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: WWW and WWWForm, fetching for
// real with .NET's HTTP client (http, https) or from a file (file:// or a path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A download that runs in the background; yielding it in a coroutine waits until isDone.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly Task mTask;
        private byte[] mBytes = new byte[0];
        private string mError;

        public WWW(string url) : this(url, null, null)
        {
        }

        /// <summary>
        /// Starts the request: a POST when there is data, else a GET.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
            {
                mTask = Task.Run(() => Fetch(uri, postData, headers));
            }
            else
            {
                string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                try
                {
                    mBytes = File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    mError = "Couldn't open file " + path + ": " + e.Message;
                }
                mTask = Task.CompletedTask;
            }
        }

        private async Task Fetch(Uri uri, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await sClient.SendAsync(request).ConfigureAwait(false))
                {
                    mBytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                mError = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return mTask.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>
        /// Null when the request succeeded, else what went wrong.
        /// </summary>
        public string error { get { return isDone ? mError : null; } }

        public byte[] bytes { get { return isDone ? mBytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>
        /// This returns a readable texture, the same as texture, unlike Unity, whose
        /// textureNonReadable gives one whose pixels can't be read from script.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where it aborts a download still under
        /// way; here the request runs on to its end.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Form fields for a POST, sent as multipart/form-data.
    /// </summary>
    public class WWWForm
    {
        private readonly string mBoundary = "----form" + Guid.NewGuid().ToString("N");
        private readonly List<byte[]> mParts = new List<byte[]>();

        public void AddField(string fieldName, string value)
        {
            mParts.Add(Encoding.UTF8.GetBytes("--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName
                + "\"\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n" + value + "\r\n"));
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, fieldName + ".dat", "application/octet-stream");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            byte[] head = Encoding.UTF8.GetBytes("--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + fieldName
                + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + (mimeType ?? "application/octet-stream") + "\r\n\r\n");
            byte[] part = new byte[head.Length + contents.Length + 2];
            head.CopyTo(part, 0);
            contents.CopyTo(part, head.Length);
            part[part.Length - 2] = (byte)'\r';
            part[part.Length - 1] = (byte)'\n';
            mParts.Add(part);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                // The form is always sent as multipart/form-data in this stub, unlike Unity, which
                // sends a form holding only text fields as application/x-www-form-urlencoded.
                h["Content-Type"] = "multipart/form-data; boundary=\"" + mBoundary + "\"";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                List<byte> all = new List<byte>();
                foreach (byte[] part in mParts)
                {
                    all.AddRange(part);
                }
                all.AddRange(Encoding.UTF8.GetBytes("--" + mBoundary + "--\r\n"));
                return all.ToArray();
            }
        }
    }
}
