// Stand-in for Unity's WWW: real HTTP (HttpClient) for http(s) URLs, file reads for file paths and file:// URLs.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly string m_url;
        private volatile bool m_isDone;
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private Texture2D m_texture;

        public WWW(string url)
        {
            m_url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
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
        }

        internal bool isDone
        {
            get { return m_isDone; }
        }

        // Null while loading or when it worked.
        public string error
        {
            get { return m_isDone ? m_error : null; }
        }

        internal byte[] bytes
        {
            get { return m_isDone ? m_bytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        // A blank texture of the image's size (PNG header), named after the file.
        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    byte[] b = bytes;
                    int w = 0, h = 0;
                    if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                    {
                        w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                        h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                    }
                    m_texture = new Texture2D(w, h);
                    m_texture.name = Path.GetFileNameWithoutExtension(m_url);
                }
                return m_texture;
            }
        }

        public void Dispose()
        {
        }
    }
}
