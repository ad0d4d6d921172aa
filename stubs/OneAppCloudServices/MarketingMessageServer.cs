// Plain stand-in for the marketing message service (not reachable here), served on loopback:
//  - GET notifications answers the published messages (JSON array) with an ETag header; a request whose
//    If-None-Match equals the current ETag gets 304 (with the ETag); a request without the service's x-api-key gets 401.
// Every request's query string is kept.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace OneAppCloudServices
{
    public sealed class MarketingMessageServer : IDisposable
    {
        private readonly HttpListener _listener = new();
        private readonly ConcurrentQueue<string> _queries = new();
        private readonly CancellationTokenSource _stop = new();
        private readonly string _apiKey;
        private JsonArray _messages = new();
        private int _version;

        public MarketingMessageServer(int port, string apiKey)
        {
            _apiKey = apiKey;
            BaseAddress = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            _ = Task.Run(ServeAsync);
        }

        public string BaseAddress { get; }

        /// <summary>The query strings of the requests received, in order.</summary>
        public IReadOnlyCollection<string> Queries => _queries.ToArray();

        /// <summary>Publishes these messages (the fields the service sends, as JSON); the ETag changes.</summary>
        public void Publish(params JsonObject[] messages)
        {
            _messages = new JsonArray(messages.Select(m => (JsonNode)m.DeepClone()).ToArray());
            Interlocked.Increment(ref _version);
        }

        private string ETag => $"\"v{Volatile.Read(ref _version)}\"";

        private async Task ServeAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (_stop.IsCancellationRequested || !_listener.IsListening)
                {
                    return;
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                _queries.Enqueue(request.Url!.Query);
                if (request.HttpMethod != "GET" || !request.Url.AbsolutePath.Trim('/').Equals("notifications", StringComparison.OrdinalIgnoreCase))
                {
                    response.StatusCode = 404;
                }
                else if (request.Headers["x-api-key"] != _apiKey)
                {
                    response.StatusCode = 401;
                }
                else if (request.Headers["If-None-Match"] == ETag)
                {
                    response.StatusCode = 304;
                    response.Headers["ETag"] = ETag;
                }
                else
                {
                    var body = Encoding.UTF8.GetBytes(_messages.ToJsonString());
                    response.StatusCode = 200;
                    response.ContentType = "application/json";
                    response.Headers["ETag"] = ETag;
                    response.OutputStream.Write(body);
                }
            }
            finally
            {
                response.Close();
            }
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Close();
        }
    }
}
