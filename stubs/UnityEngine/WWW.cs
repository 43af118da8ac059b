// Stand-in for Unity's WWW: real HTTP (HttpClient) for http(s) URLs, file reads for file paths and file:// URLs.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // Requests on their way: while there are any, frames keep to real time (Engine.Frame).
        internal static int s_pending;

        private readonly string m_url;
        private volatile bool m_isDone;
        private byte[] m_bytes = new byte[0];
        private string m_error;

        public WWW(string url)
        {
            m_url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Interlocked.Increment(ref s_pending);
                Task.Run(() => Fetch(url));
                return;
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            try
            {
                m_bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                m_error = "Couldn't open file " + path + ": " + e.Message;
            }
            m_isDone = true;
        }

        private async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await s_http.GetAsync(url))
                {
                    m_bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_isDone = true;
            Interlocked.Decrement(ref s_pending);
        }

        /// <summary>
        /// Public in Unity; internal in this stub.
        /// </summary>
        internal bool isDone
        {
            get { return m_isDone; }
        }

        // Null while loading or when it worked.
        public string error
        {
            get { return m_isDone ? m_error : null; }
        }

        public string text
        {
            get
            {
                byte[] b = m_isDone ? m_bytes : new byte[0];
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        // A new blank texture named after the file (nothing is drawn).
        public Texture2D texture
        {
            get { return new Texture2D { name = Path.GetFileNameWithoutExtension(m_url) }; }
        }

        /// <summary>
        /// Unity's Dispose aborts a download that is still running; here it does nothing, so a
        /// pending fetch goes on and counts in s_pending until it ends.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
