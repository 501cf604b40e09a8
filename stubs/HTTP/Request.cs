// Replacement for UnityHTTP's HTTP.Request: real HTTP through HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
    public class Request
    {
        static readonly HttpClient _client = new HttpClient();
        readonly HttpRequestMessage _message;
        Task _task;

        public Request(string method, string uri, byte[] bytes)
        {
            _message = new HttpRequestMessage(new HttpMethod(method), uri);
            if (bytes != null)
            {
                _message.Content = new ByteArrayContent(bytes);
            }
        }

        /// The answer's HTTP status; 0 when no answer came.
        public int status { get; private set; }

        public void AddHeader(string name, string value)
        {
            if (name.Equals("content-type", StringComparison.OrdinalIgnoreCase) && _message.Content != null)
            {
                _message.Content.Headers.TryAddWithoutValidation("Content-Type", value);
            }
            else
            {
                _message.Headers.TryAddWithoutValidation(name, value);
            }
        }

        public void Send()
        {
            _task = Run();
        }

        async Task Run()
        {
            try
            {
                using (HttpResponseMessage response = await _client.SendAsync(_message))
                {
                    status = (int)response.StatusCode;
                }
            }
            catch (HttpRequestException e)
            {
                UnityEngine.Debug.LogError(e.Message);
            }
        }

        public bool isDone
        {
            get { return _task != null && _task.IsCompleted; }
        }
    }
}
