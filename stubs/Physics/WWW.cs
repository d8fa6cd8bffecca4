// Stand-in for Unity's WWW: a real GET with HttpClient, started by the constructor; a coroutine
// that yields it resumes once isDone. The environment variable GAME_HOSTS points host names
// elsewhere, e.g. "www.example.com=127.0.0.1:8080,other.org=127.0.0.1" (without a port the URL's
// port stays; "secure.org=http://127.0.0.1:8080" also changes the scheme), so that a run or a test
// need not leave this machine. Unset, URLs are used as given.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        volatile bool done;

        public WWW(string url)
        {
            text = string.Empty;
            bytes = new byte[0];
            Task.Run(() => Fetch(url));
        }

        // Empty until the request ends, and on failure.
        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }

        async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(MapHost(url)))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        bytes = body;
                        text = System.Text.Encoding.UTF8.GetString(body);
                    }
                    else
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        static string MapHost(string url)
        {
            string hosts = Environment.GetEnvironmentVariable("GAME_HOSTS");
            if (string.IsNullOrEmpty(hosts))
            {
                return url;
            }
            UriBuilder uri = new UriBuilder(url);
            foreach (string entry in hosts.Split(','))
            {
                string[] pair = entry.Trim().Split('=');
                if (pair.Length != 2 || !string.Equals(pair[0], uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string to = pair[1];
                int scheme = to.IndexOf("://", StringComparison.Ordinal);
                if (scheme > 0)
                {
                    uri.Scheme = to.Substring(0, scheme);
                    uri.Port = -1;
                    to = to.Substring(scheme + 3);
                }
                string[] target = to.Split(':');
                uri.Host = target[0];
                if (target.Length > 1)
                {
                    uri.Port = int.Parse(target[1]);
                }
                break;
            }
            return uri.Uri.AbsoluteUri;
        }
    }
}
