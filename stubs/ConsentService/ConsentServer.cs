// Stand-in for the cloud's consent service (not reachable here): answers the region match of the end users registered with it, on loopback.
namespace ConsentService.StandIn;

using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// Answers GET /person/region-match?email=... for a caller signed in with a bearer token: the caller's region is the
/// token's extension_user_region claim; the reply's status is Match or NoMatch against the end user's region,
/// NoRegionAssigned when the end user has none, UserNotFound for an end user not registered. An email without '@' is
/// refused with a bad request (code InvalidParameter), a request without a token with 401.
/// </summary>
public sealed class ConsentServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly ConcurrentDictionary<string, string> endUserRegions = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public ConsentServer(IPAddress address)
    {
        if (!IPAddress.IsLoopback(address))
        {
            throw new ArgumentException("The stand-in serves on a loopback address only", nameof(address));
        }

        var probe = new TcpListener(address, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        this.Url = $"http://{address}:{port}";
        this.listener.Prefixes.Add(this.Url + "/");
        this.listener.Start();
        _ = Task.Run(this.Serve);
    }

    /// <summary>The consent service address (the capability's consentServiceUrl).</summary>
    public string Url { get; }

    /// <summary>An end user with the region the cloud keeps for them (null: none assigned).</summary>
    public void RegisterEndUser(string email, string region) => this.endUserRegions[email] = region;

    private async Task Serve()
    {
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await this.listener.GetContextAsync();
            }
            catch (Exception) when (!this.listener.IsListening)
            {
                return;
            }

            this.Answer(context);
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        if (request.HttpMethod != "GET" || request.Url.AbsolutePath.TrimEnd('/') != "/person/region-match")
        {
            Reply(context, 404, null);
            return;
        }

        var callerRegion = RegionOf(request.Headers["Authorization"]);
        if (callerRegion == null)
        {
            Reply(context, 401, null);
            return;
        }

        var email = request.QueryString["email"];
        if (string.IsNullOrEmpty(email) || !email.Contains('@'))
        {
            Reply(context, 400, new JObject { ["Code"] = "InvalidParameter", ["Error"] = "The email is not valid" });
            return;
        }

        string status;
        if (!this.endUserRegions.TryGetValue(email, out var endUserRegion))
        {
            status = "UserNotFound";
        }
        else if (string.IsNullOrEmpty(endUserRegion))
        {
            status = "NoRegionAssigned";
        }
        else
        {
            status = string.Equals(endUserRegion, callerRegion, StringComparison.OrdinalIgnoreCase) ? "Match" : "NoMatch";
        }

        Reply(context, 200, new JObject { ["status"] = status });
    }

    /// <summary>The region claim of a bearer JWT; "" for a token without one, null for no readable token.</summary>
    private static string RegionOf(string authorization)
    {
        if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var parts = authorization.Substring(7).Trim().Split('.');
        if (parts.Length < 2)
        {
            return null;
        }

        try
        {
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            return (string)claims["extension_user_region"] ?? string.Empty;
        }
        catch (Exception e) when (e is FormatException || e is Newtonsoft.Json.JsonException)
        {
            return null;
        }
    }

    private static void Reply(HttpListenerContext context, int statusCode, JObject body)
    {
        var response = context.Response;
        response.StatusCode = statusCode;
        if (body != null)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToString());
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        response.Close();
    }

    public void Dispose()
    {
        this.listener.Stop();
        this.listener.Close();
    }
}
