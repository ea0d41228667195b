// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, a real HTTP request made with HttpClient
// (which honours HTTP_PROXY/http_proxy) on a background task; a coroutine yielding it waits until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Requests here give up after ten seconds and report the error "Request timeout"; Unity's
        /// WWW sets no such time limit.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private string body = "";
        private string failure;

        public WWW(string url)
        {
            Send(() => new HttpRequestMessage(HttpMethod.Get, url));
        }

        public WWW(string url, WWWForm form)
        {
            Send(() => new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) });
        }

        public bool isDone { get { return done; } }
        public string text { get { return done ? body : ""; } }
        public string error { get { return done ? failure : null; } }
        public override bool keepWaiting { get { return !done; } }

        private void Send(Func<HttpRequestMessage> request)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(request(), cancel.Token))
                    {
                        body = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    failure = e is TaskCanceledException && !cancel.IsCancellationRequested ? "Request timeout" : e.Message;
                }
                done = true;
            });
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}
