// Stand-in for the cloud's consent service (not reachable here): answers the region match of the end users registered with it, keeps their consents and moves their data to another country, on loopback.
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
/// Keeps each signed-in user's consents (the token's oid): POST /Grant, /Withdraw and /Reject record the consent's last
/// action (Grant also its version), POST /Read answers the last action, version and date, or 404 for a consent the user
/// never decided. A body without a ConsentType is refused with a bad request, a request without a token with 401.
/// Moves a signed-in user's data to another country: GET /CanSetUserCountry answers true; POST /SetUserCountry with a
/// countryCode starts the move and answers its statusKey (a body without one is refused with a bad request); the
/// stand-in keeps the data in one place, so GET /GetMigrationStatus/{statusKey} answers Completed for a move the user
/// started, 404 for any other key.
/// </summary>
public sealed class ConsentServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly ConcurrentDictionary<string, string> endUserRegions = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<(string User, Guid Consent), JObject> consents = new ConcurrentDictionary<(string User, Guid Consent), JObject>();
    private readonly ConcurrentDictionary<(string User, Guid Migration), string> migrations = new ConcurrentDictionary<(string User, Guid Migration), string>();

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
        if (request.HttpMethod == "POST" && Actions.TryGetValue(request.Url.AbsolutePath.TrimEnd('/'), out var action))
        {
            this.AnswerConsent(context, action);
            return;
        }

        if (this.AnswerDataLocation(context))
        {
            return;
        }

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

    /// <summary>The consent actions by path; Read only answers.</summary>
    private static readonly System.Collections.Generic.Dictionary<string, string> Actions = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["/Read"] = null, ["/Grant"] = "Granted", ["/Withdraw"] = "Withdrawn", ["/Reject"] = "Rejected",
    };

    private void AnswerConsent(HttpListenerContext context, string action)
    {
        var user = (string)ClaimsOf(context.Request.Headers["Authorization"])?["oid"];
        if (string.IsNullOrEmpty(user))
        {
            Reply(context, 401, null);
            return;
        }

        JObject body;
        try
        {
            using var reader = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8);
            body = JObject.Parse(reader.ReadToEnd());
        }
        catch (Newtonsoft.Json.JsonException)
        {
            body = null;
        }

        if (!Guid.TryParse((string)body?["ConsentType"], out var consentId))
        {
            Reply(context, 400, new JObject { ["Code"] = "InvalidParameter", ["Error"] = "The consent type is not valid" });
            return;
        }

        var key = (user, consentId);
        if (action == null)
        {
            Reply(context, this.consents.TryGetValue(key, out var kept) ? 200 : 404, kept);
            return;
        }

        this.consents.AddOrUpdate(
            key,
            _ => new JObject { ["ConsentType"] = consentId, ["LastAction"] = action, ["Version"] = body["Version"], ["Date"] = DateTime.UtcNow.ToString("o") },
            (_, kept) => new JObject { ["ConsentType"] = consentId, ["LastAction"] = action, ["Version"] = body["Version"] ?? kept["Version"], ["Date"] = DateTime.UtcNow.ToString("o") });
        Reply(context, 200, null);
    }

    /// <summary>Answers the data location requests; false for any other request.</summary>
    private bool AnswerDataLocation(HttpListenerContext context)
    {
        var request = context.Request;
        var path = request.Url.AbsolutePath.TrimEnd('/');
        var isStatus = request.HttpMethod == "GET" && path.StartsWith("/GetMigrationStatus/", StringComparison.OrdinalIgnoreCase);
        var isSet = request.HttpMethod == "POST" && path.Equals("/SetUserCountry", StringComparison.OrdinalIgnoreCase);
        var isCanSet = request.HttpMethod == "GET" && path.Equals("/CanSetUserCountry", StringComparison.OrdinalIgnoreCase);
        if (!isStatus && !isSet && !isCanSet)
        {
            return false;
        }

        var user = (string)ClaimsOf(request.Headers["Authorization"])?["oid"];
        if (string.IsNullOrEmpty(user))
        {
            Reply(context, 401, null);
        }
        else if (isCanSet)
        {
            Reply(context, 200, new JObject { ["canSetUserCountry"] = true });
        }
        else if (isStatus)
        {
            var known = Guid.TryParse(path.Substring("/GetMigrationStatus/".Length), out var migration) && this.migrations.ContainsKey((user, migration));
            Reply(context, known ? 200 : 404, known ? new JObject { ["status"] = "Completed" } : null);
        }
        else
        {
            using var reader = new System.IO.StreamReader(request.InputStream, Encoding.UTF8);
            string country;
            try
            {
                country = (string)JObject.Parse(reader.ReadToEnd())["countryCode"];
            }
            catch (Newtonsoft.Json.JsonException)
            {
                country = null;
            }

            if (string.IsNullOrEmpty(country))
            {
                Reply(context, 400, new JObject { ["Code"] = "InvalidParameter", ["Error"] = "The country code is not valid" });
            }
            else
            {
                var migration = Guid.NewGuid();
                this.migrations[(user, migration)] = country;
                Reply(context, 200, new JObject { ["statusKey"] = migration });
            }
        }

        return true;
    }

    /// <summary>The region claim of a bearer JWT; "" for a token without one, null for no readable token.</summary>
    private static string RegionOf(string authorization)
    {
        var claims = ClaimsOf(authorization);
        return claims == null ? null : (string)claims["extension_user_region"] ?? string.Empty;
    }

    /// <summary>The claims of a bearer JWT; null for no readable token.</summary>
    private static JObject ClaimsOf(string authorization)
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
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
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
