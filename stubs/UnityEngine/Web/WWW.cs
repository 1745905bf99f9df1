// Stand-in for UnityEngine.WWW: downloads file:// and http(s):// URLs for real (a local file at once,
// the web in the background); a coroutine that yields it resumes once it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();

        volatile bool done;
        string downloaded = string.Empty;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            _ = Download(url);
        }

        async Task Download(string address)
        {
            try
            {
                Uri uri = new Uri(address);
                if (uri.IsFile)
                {
                    // A file is read with no await before it, so isDone is already true when the
                    // constructor returns, whereas Unity's WWW completes even a file URL on a
                    // later frame.
                    downloaded = File.ReadAllText(uri.LocalPath);
                }
                else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    using (HttpResponseMessage response = await client.GetAsync(uri))
                    {
                        string body = await response.Content.ReadAsStringAsync();
                        if (response.IsSuccessStatusCode) downloaded = body;
                        else failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else
                {
                    failure = "Unsupported URL: " + address;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public string text { get { return done && failure == null ? downloaded : string.Empty; } }

        public override bool keepWaiting { get { return !done; } }
    }
}
