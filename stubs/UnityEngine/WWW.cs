// Stand-in for Unity's WWW: real HTTP through HttpClient. A coroutine that yields it resumes
// when the answer is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task _task;
        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (h.Key.Equals("content-type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null)
                        {
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
                        }
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
            }
            _task = Send(request);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await _client.SendAsync(request))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _task.IsCompleted; }
        }

        public string error
        {
            get { return isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? _bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get { return new Texture2D(bytes); }
        }

        public void Dispose()
        {
        }
    }
}
