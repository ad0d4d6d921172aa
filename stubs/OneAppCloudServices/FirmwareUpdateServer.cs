// Plain stand-in for the firmware update service (not reachable here), served on loopback:
//  - POST v2/wfu/get-available-packages answers the package published for the request's InternalInstrumentModel
//    (the package's "Blob.ContentURL" points back at this server), or 204 No Content when none is published;
//  - POST v2/wfu/update-consent, update-started, update-ended, update-failed store the request body (200);
//  - GET packages/{name}/v2/wfu/package (the client's download route under the package's content URL) answers
//    the published package's bytes.
// Every request body received is kept, by path.
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace OneAppCloudServices
{
    public sealed class FirmwareUpdateServer : IDisposable
    {
        private readonly HttpListener _listener = new();
        private readonly ConcurrentDictionary<int, JsonObject> _packagesByModel = new();
        private readonly ConcurrentDictionary<string, byte[]> _packageContents = new(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentQueue<(string Path, string Body)> _received = new();
        private readonly CancellationTokenSource _stop = new();

        public FirmwareUpdateServer(int port)
        {
            BaseAddress = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            _ = Task.Run(ServeAsync);
        }

        public string BaseAddress { get; }

        /// <summary>The requests received (path without slashes at the ends, body), in order.</summary>
        public IReadOnlyCollection<(string Path, string Body)> Received => _received.ToArray();

        /// <summary>
        /// Publishes a package for the instrument model: the availability answer (the fields the service sends,
        /// given as JSON) and the package content, served under packages/{packageName}/v2/wfu/package.
        /// </summary>
        public void PublishPackage(int internalInstrumentModel, string packageName, JsonObject availability, byte[] content)
        {
            availability["Blob"] = new JsonObject { ["ContentType"] = "application/zip", ["ContentURL"] = BaseAddress + "packages/" + packageName };
            _packagesByModel[internalInstrumentModel] = availability;
            _packageContents[packageName] = content;
        }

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
                var path = context.Request.Url!.AbsolutePath.Trim('/');
                var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                _received.Enqueue((path, body));

                if (context.Request.HttpMethod == "GET" && path.StartsWith("packages/", StringComparison.OrdinalIgnoreCase)
                    && path.EndsWith("/v2/wfu/package", StringComparison.OrdinalIgnoreCase)
                    && _packageContents.TryGetValue(path["packages/".Length..^"/v2/wfu/package".Length], out var content))
                {
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.ContentType = "application/octet-stream";
                    response.ContentLength64 = content.Length;
                    response.OutputStream.Write(content);
                }
                else if (context.Request.HttpMethod == "POST" && path.Equals("v2/wfu/get-available-packages", StringComparison.OrdinalIgnoreCase))
                {
                    var model = (int?)Property(JsonNode.Parse(body)!.AsObject(), "InternalInstrumentModel");
                    if (model is { } m && _packagesByModel.TryGetValue(m, out var package))
                        Reply(response, package.ToJsonString());
                    else
                        response.StatusCode = (int)HttpStatusCode.NoContent;
                }
                else if (context.Request.HttpMethod == "POST" && path.StartsWith("v2/wfu/", StringComparison.OrdinalIgnoreCase))
                {
                    response.StatusCode = (int)HttpStatusCode.OK;
                }
                else
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                }
            }
            catch (Exception)
            {
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }

            response.Close();
        }

        private static JsonNode? Property(JsonObject node, string name) =>
            node.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        private static void Reply(HttpListenerResponse response, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            response.StatusCode = (int)HttpStatusCode.OK;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes);
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
            _listener.Close();
        }
    }
}
