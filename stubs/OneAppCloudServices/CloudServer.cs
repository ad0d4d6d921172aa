// Plain stand-in for the app's cloud services (not reachable here), served on loopback:
//  - the cloud configuration service: POST /{capabilityName}/{capabilityVersion} answers the capability
//    given to it, wrapped as {"version","message","data"}, with an ETag; the caller's If-None-Match
//    equal to it gets 304; a wrong Authorization header gets 401; an unknown capability 404.
//  - the core dump logging service: POST {prefix}/GetLastStoredCoreDump answers the highest stored
//    core dump id of the serial number (or null), POST {prefix}/LogCoreDumpData stores the items;
//    a wrong Ocp-Apim-Subscription-Key gets 401.
//  - the identity provider's account service: POST onecustomer/passwordreset with {"email",...} sends the password
//    reset mail to an account it holds (200, an empty JSON object); an email without '@' gets 400 with code
//    InvalidEmail, an email it holds no account for 404 with code UserNotExistsInTenant.
// The core dump logging service can be set to be unavailable (503) for its next requests.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OneAppCloudServices
{
    public sealed class CloudServer : IDisposable
    {
        private readonly HttpListener _listener = new();
        private readonly ConcurrentDictionary<string, string> _capabilities = new(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, SortedSet<long>> _coreDumps = new();
        private readonly ConcurrentDictionary<string, bool> _accounts = new(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentQueue<string> _resetMails = new();
        private readonly string _authorizationKey;
        private readonly string _coreDumpSubscriptionKey;
        private int _unavailableRequests;
        private int _coreDumpRequests;
        private readonly CancellationTokenSource _stop = new();

        public CloudServer(int port, string authorizationKey, string coreDumpSubscriptionKey)
        {
            _authorizationKey = authorizationKey;
            _coreDumpSubscriptionKey = coreDumpSubscriptionKey;
            BaseAddress = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            _ = Task.Run(ServeAsync);
        }

        public string BaseAddress { get; }

        public string CoreDumpEndpoint => BaseAddress + "coredumps";

        public string AccountServiceEndpoint => BaseAddress + "onecustomer";

        /// <summary>The account service holds an account for this email.</summary>
        public void AddAccount(string email) => _accounts[email] = true;

        /// <summary>The addresses the account service sent the password reset mail to, in order.</summary>
        public IReadOnlyCollection<string> ResetMails => _resetMails.ToArray();

        /// <summary>Answers the capability with this JSON (the "data" part).</summary>
        public void SetCapability(string name, string dataJson) => _capabilities[name] = dataJson;

        /// <summary>The next <paramref name="count"/> core dump requests get 503 Service Unavailable.</summary>
        public void MakeCoreDumpServiceUnavailableFor(int count) => Interlocked.Exchange(ref _unavailableRequests, count);

        public IReadOnlyCollection<long> StoredCoreDumpIds(string serialNumber) =>
            _coreDumps.TryGetValue(serialNumber, out var ids) ? ids.ToArray() : Array.Empty<long>();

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
                if (path.StartsWith("coredumps/", StringComparison.OrdinalIgnoreCase))
                    Interlocked.Increment(ref _coreDumpRequests);
                // The 503 switch exists only in this stub. Each core dump request takes one from
                // the count before any other check. After MakeCoreDumpServiceUnavailableFor(2),
                // the first two requests get 503, and the third sees -1 and is served. The count
                // keeps falling below zero until the next call resets it.
                if (path.StartsWith("coredumps/", StringComparison.OrdinalIgnoreCase) && Interlocked.Decrement(ref _unavailableRequests) >= 0)
                {
                    Reply(response, HttpStatusCode.ServiceUnavailable, null);
                    return;
                }

                var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (context.Request.HttpMethod != "POST")
                    Reply(response, HttpStatusCode.MethodNotAllowed, null);
                else if (path.StartsWith("coredumps/", StringComparison.OrdinalIgnoreCase))
                    HandleCoreDumps(context, path.Substring("coredumps/".Length), body);
                else if (path.Equals("onecustomer/passwordreset", StringComparison.OrdinalIgnoreCase))
                    HandlePasswordReset(response, body);
                else
                    HandleCapability(context, path);
            }
            catch (Exception e)
            {
                Reply(response, HttpStatusCode.InternalServerError, JsonSerializer.Serialize(new { error = e.Message }));
            }
        }

        private void HandleCapability(HttpListenerContext context, string path)
        {
            var parts = path.Split('/');
            if (context.Request.Headers["Authorization"] != _authorizationKey)
            {
                Reply(context.Response, HttpStatusCode.Unauthorized, null);
                return;
            }

            if (parts.Length != 2 || !_capabilities.TryGetValue(parts[0], out var data))
            {
                Reply(context.Response, HttpStatusCode.NotFound, null);
                return;
            }

            // The tag is the first 16 hex digits of the SHA-256 of the stored JSON text, so it
            // changes only when SetCapability stores different text. The check below is plain
            // string equality, so a weak tag, a list of tags or * gets the full answer rather than
            // 304.
            var eTag = "\"" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data)))[..16] + "\"";
            context.Response.Headers["ETag"] = eTag;
            if (context.Request.Headers["If-None-Match"] == eTag)
            {
                Reply(context.Response, HttpStatusCode.NotModified, null);
                return;
            }

            var envelope = new JsonObject
            {
                ["version"] = parts[1],
                ["message"] = "OK",
                ["data"] = JsonNode.Parse(data)
            };
            Reply(context.Response, HttpStatusCode.OK, envelope.ToJsonString());
        }

        /// <summary>Number of core dump requests received, unavailable answers included.</summary>
        public int CoreDumpRequestCount => _coreDumpRequests;

        private void HandleCoreDumps(HttpListenerContext context, string operation, string body)
        {
            if (context.Request.Headers["Ocp-Apim-Subscription-Key"] != _coreDumpSubscriptionKey)
            {
                Reply(context.Response, HttpStatusCode.Unauthorized, null);
                return;
            }

            var request = JsonNode.Parse(body)!.AsObject();
            switch (operation)
            {
                case "GetLastStoredCoreDump":
                {
                    var serial = (string?)Property(request, "serialNumber") ?? string.Empty;
                    var last = _coreDumps.TryGetValue(serial, out var ids) && ids.Count > 0 ? ids.Max : (long?)null;
                    Reply(context.Response, HttpStatusCode.OK, last?.ToString() ?? "null");
                    return;
                }
                case "LogCoreDumpData":
                {
                    var serial = (string?)Property(Property(request, "hiid")!.AsObject(), "SerialNumber") ?? string.Empty;
                    var ids = _coreDumps.GetOrAdd(serial, _ => new SortedSet<long>());
                    lock (ids)
                    {
                        foreach (var item in Property(request, "items")!.AsArray())
                        {
                            var id = Property(item!.AsObject(), "CoreDumpId");
                            if (id != null)
                                ids.Add((long)id);
                        }
                    }

                    Reply(context.Response, HttpStatusCode.OK, null);
                    return;
                }
                default:
                    Reply(context.Response, HttpStatusCode.NotFound, null);
                    return;
            }
        }

        private void HandlePasswordReset(HttpListenerResponse response, string body)
        {
            var email = (string?)Property(JsonNode.Parse(body)!.AsObject(), "email") ?? string.Empty;
            if (!email.Contains('@'))
            {
                Reply(response, HttpStatusCode.BadRequest, new JsonObject { ["code"] = "InvalidEmail", ["error"] = "The email is not valid" }.ToJsonString());
            }
            else if (!_accounts.ContainsKey(email))
            {
                Reply(response, HttpStatusCode.NotFound, new JsonObject { ["code"] = "UserNotExistsInTenant", ["error"] = "No account for this email" }.ToJsonString());
            }
            else
            {
                _resetMails.Enqueue(email);
                Reply(response, HttpStatusCode.OK, "{}");
            }
        }

        private static JsonNode? Property(JsonObject node, string name) =>
            node.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        private static void Reply(HttpListenerResponse response, HttpStatusCode status, string? json)
        {
            response.StatusCode = (int)status;
            if (json != null)
            {
                var bytes = Encoding.UTF8.GetBytes(json);
                response.ContentType = "application/json";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes);
            }

            response.Close();
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
            _listener.Close();
        }
    }
}
