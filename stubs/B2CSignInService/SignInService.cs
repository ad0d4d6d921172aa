// Stand-in for the B2C sign-in service (not reachable here): a loopback token endpoint that signs in the one account it was given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace B2CSignInService
{
    /// <summary>
    /// Answers POST {Instance}/{tenant}/{policy}/oauth2/v2.0/token for the password and
    /// refresh_token grants. Tokens are unsigned JWTs carrying the account's claims (emails, name,
    /// oid, extension_ra_role, extension_user_region, extension_user_country). Any other user or
    /// password is refused with a B2C error reply.
    /// </summary>
    public sealed class SignInService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string user;
        private readonly string password;
        private readonly string role;
        private readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();

        public SignInService(IPAddress address, string user, string password, string role)
        {
            this.user = user;
            this.password = password;
            this.role = role;

            var probe = new TcpListener(address, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Instance = string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}", address, port);
            listener.Prefixes.Add(Instance + "/");
        }

        /// <summary>The base address to configure as the B2C instance.</summary>
        public string Instance { get; }

        public int TokensIssued { get; private set; }

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Close();
            }
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                int status;
                string body;
                // Only the method and the end of the path are checked, so any tenant and policy
                // segments before /oauth2/v2.0/token are accepted, whereas B2C answers only for
                // its own tenant and existing policies.
                if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/oauth2/v2.0/token", StringComparison.Ordinal))
                {
                    status = 404;
                    body = Error("invalid_request", "AADB2C90117: The scope or endpoint is not supported.");
                }
                else
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        (status, body) = Token(Form(await reader.ReadToEndAsync().ConfigureAwait(false)));
                    }
                }

                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, string) Token(IDictionary<string, string> form)
        {
            form.TryGetValue("grant_type", out var grant);
            if (grant == "password")
            {
                form.TryGetValue("username", out var name);
                form.TryGetValue("password", out var secret);
                if (name != user || secret != password)
                {
                    return (400, Error("invalid_grant", "AADB2C90225: The username or password provided in the request are invalid."));
                }
            }
            else if (grant == "refresh_token")
            {
                form.TryGetValue("refresh_token", out var refresh);
                lock (refreshTokens)
                {
                    if (refresh == null || !refreshTokens.Remove(refresh))
                    {
                        return (400, Error("invalid_grant", "AADB2C90080: The provided grant has expired."));
                    }
                }
            }
            else
            {
                return (400, Error("unsupported_grant_type", "AADB2C90086: The supplied grant_type is not supported."));
            }

            var expires = DateTimeOffset.UtcNow.AddHours(1);
            // The token has no signing credentials, so the handler writes it unsigned (alg none),
            // unlike B2C's signed tokens; the region and country claims are fixed, and each token
            // gets a new oid, whereas B2C's oid stays the same for a user.
            var jwt = new JwtSecurityToken("b2c-sign-in-stand-in", form.TryGetValue("client_id", out var client) ? client : null, new[]
            {
                new Claim("emails", user),
                new Claim("name", user),
                new Claim("oid", Guid.NewGuid().ToString()),
                new Claim("extension_ra_role", role ?? string.Empty),
                new Claim("extension_user_region", "EU"),
                new Claim("extension_user_country", "DK")
            }, DateTime.UtcNow, expires.UtcDateTime);

            var refreshToken = Guid.NewGuid().ToString("N");
            lock (refreshTokens)
            {
                refreshTokens[refreshToken] = user;
            }

            TokensIssued++;
            return (200, JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "access_token", new JwtSecurityTokenHandler().WriteToken(jwt) },
                { "token_type", "Bearer" },
                { "expires_in", "3600" },
                { "expires_on", expires.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture) },
                { "refresh_token", refreshToken }
            }));
        }

        private static string Error(string error, string description)
        {
            return JsonSerializer.Serialize(new Dictionary<string, string> { { "error", error }, { "error_description", description } });
        }

        private static IDictionary<string, string> Form(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }

            return form;
        }
    }
}
