// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient (GET, or a form POST), which honours
// the http_proxy environment setting and keeps the cookies a device's HTTP stack would keep.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        private volatile bool done;
        private string body = string.Empty;
        private string failure;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, new HttpRequestMessage(HttpMethod.Get, url))
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
            : this(url, post(url, postData, headers))
        {
        }

        private WWW(string url, HttpRequestMessage request)
        {
            this.url = url;
            Task.Run(() => send(request));
        }

        private static HttpRequestMessage post(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData ?? new byte[0]) };
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            if (headers != null)
            {
                foreach (var header in headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return request;
        }

        private async Task send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    body = await response.Content.ReadAsStringAsync();
                    // Unlike Unity's WWW, no STATUS entry holding the response's status line is
                    // added to these headers.
                    foreach (var header in response.Headers.Concat(response.Content.Headers))
                        headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    if (!response.IsSuccessStatusCode)
                        failure = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (HttpRequestException ex) when (ex.InnerException is SocketException)
            {
                failure = "couldn't connect to host";
            }
            catch (Exception ex)
            {
                failure = ex.Message;
            }
            done = true;
        }

        public string url { get; }

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>Null on success, a message on failure.</summary>
        public string error
        {
            get { return done ? failure : null; }
        }

        public string text
        {
            get { return done ? body : string.Empty; }
        }

        /// <summary>The response's headers with upper-case names, as Unity gives them.</summary>
        public Dictionary<string, string> responseHeaders
        {
            get { return headers; }
        }

        /// <summary>
        /// Does nothing here: a request still under way runs on and keeps filling its fields,
        /// whereas Unity's Dispose aborts it.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class WWWForm
    {
        private readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        /// <summary>The fields as application/x-www-form-urlencoded.</summary>
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); }
        }
    }
}
