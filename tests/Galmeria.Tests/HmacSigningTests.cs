/*
 * Tests the HMAC client handler against a loopback HttpListener server that recomputes each
 * request's signature with the shared app id and key, and signs its own reply. For each request,
 * the server records whether the signature and content hash matched and which timestamp was sent.
 * Respond then chooses the status, the Date header and whether the reply signature covers the real
 * body. The client also signs X-Client-Version. The tests check acceptance, rejection of a bad
 * reply signature, and a single retry using the server's Date after a 401 when the clocks differ
 * by ten minutes either way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using GALMERIA.Security.Hmac.Client;
using GALMERIA.Security.Hmac.Core;
using GALMERIA.Security.Hmac.Core.Headers;

namespace Galmeria.Tests
{
    /// <summary>
    /// A loopback HTTP service that checks each request's HMAC signature with the shared key and
    /// signs its reply the same way; <see cref="Respond"/> decides what it answers.
    /// </summary>
    internal sealed class HmacCheckingServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly HmacAuthentication authentication;

        public HmacCheckingServer(string appId, string appKey)
        {
            authentication = new HmacAuthentication(appId, appKey);
            // A free port is found by binding a TcpListener to port 0 and releasing it, because
            // the HttpListener prefix needs an explicit port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = new Uri($"http://{IPAddress.Loopback}:{((IPEndPoint)probe.LocalEndpoint).Port}/");
            probe.Stop();
            listener.Prefixes.Add(Address.ToString());
            listener.Start();
            // Serve runs in the background for the server's lifetime, and the constructor returns
            // as soon as listening starts.
            Task.Run(Serve);
        }

        public Uri Address { get; }

        public List<bool> SignatureValid { get; } = new List<bool>();

        public List<string> Timestamps { get; } = new List<string>();

        public Func<int, (HttpStatusCode status, DateTimeOffset date, bool signReply)> Respond { get; set; } = n => (HttpStatusCode.OK, DateTimeOffset.UtcNow, true);

        public void Dispose() => listener.Close();

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener in Dispose makes GetContextAsync throw, which ends the
                // loop.
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = await reader.ReadToEndAsync();

                var header = HmacAuthenticationHeader.TryParse(request.Headers["Authorization"]);
                var timestamp = request.Headers[HeaderNames.XAuthorizationTimestamp];
                // An empty body hashes to the empty string, matching an absent content-hash header
                // in the check below.
                var contentHash = body.Length == 0 ? string.Empty : authentication.CreateHashFor(body);
                // Only the headers named in the Authorization header enter the signature, and a
                // header that is absent counts as empty.
                var signedHeaders = header.SignedHeaderNames.ToDictionary(n => n, n => request.Headers[n] ?? string.Empty);
                var expected = authentication.CreateRequestSignature(request.HttpMethod, request.Url, header.Nonce, header.Provider, header.Version,
                    signedHeaders, timestamp, request.ContentType, contentHash);

                int n;
                lock (SignatureValid)
                {
                    // A request is valid only if both the recomputed signature and the content
                    // hash match what the client sent.
                    SignatureValid.Add(expected == header.Signature && contentHash == (request.Headers[HeaderNames.XAuthorizationContentSHA256] ?? string.Empty));
                    Timestamps.Add(timestamp);
                    // n is the 1-based request number, taken under the same lock. Respond can use
                    // it to answer per request, for example 401 when n is 1.
                    n = SignatureValid.Count;
                }

                var (status, date, signReply) = Respond(n);
                var reply = "{\"ok\":true}";
                context.Response.StatusCode = (int)status;
                // The Date header carries the server's chosen time in RFC 1123 form, and the retry
                // test expects the client to adopt it.
                context.Response.Headers["Date"] = date.ToString("r");
                context.Response.Headers[HeaderNames.XServerAuthorizationHMACSHA256] =
                    authentication.CreateResponseSignature(header.Nonce, timestamp, signReply ? reply : reply + " ");
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }

    public class HmacSigningTests
    {
        private const string AppId = "fitting-app";
        private const string AppKey = "c2iptlEbPSjdqZ0wq5FggOOgjUQ=";

        private static HttpClient Client()
        {
            var options = new HmacAuthenticationOptions(AppId, AppKey);
            // Because X-Client-Version is signed, the server must read it back when it recomputes
            // the signature.
            options.AddHeaderToSign("X-Client-Version");
            return new HttpClient(new HmacSecureMessageHandler(options, new HttpClientHandler()));
        }

        private static HttpRequestMessage Post(Uri address)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(address, "sessions"))
            {
                Content = new StringContent("{\"session\":42}", Encoding.UTF8, "application/json")
            };
            request.Headers.Add("X-Client-Version", "1.2.3");
            return request;
        }

        [Fact]
        public async Task SignedRequestIsAcceptedAndTheSignedReplyChecks()
        {
            using var server = new HmacCheckingServer(AppId, AppKey);
            using var client = Client();

            var response = await client.SendAsync(Post(server.Address));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(new[] { true }, server.SignatureValid);
        }

        [Fact]
        public async Task ReplyWithAWrongServerSignatureIsRejected()
        {
            using var server = new HmacCheckingServer(AppId, AppKey) { Respond = n => (HttpStatusCode.OK, DateTimeOffset.UtcNow, false) };
            using var client = Client();

            // A 200 status is not enough: the handler verifies the reply signature and throws
            // SecurityException when it differs.
            await Assert.ThrowsAsync<SecurityException>(() => client.SendAsync(Post(server.Address)));
        }

        [Theory]
        [InlineData(10)]
        [InlineData(-10)]
        public async Task UnauthorizedForClockSkewIsRetriedOnceWithTheServersTime(int serverMinutesAhead)
        {
            var serverTime = DateTimeOffset.UtcNow.AddMinutes(serverMinutesAhead);
            using var server = new HmacCheckingServer(AppId, AppKey)
            {
                Respond = n => (n == 1 ? HttpStatusCode.Unauthorized : HttpStatusCode.OK, serverTime, true)
            };
            using var client = Client();

            var response = await client.SendAsync(Post(server.Address));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(new[] { true, true }, server.SignatureValid);
            // The retry's timestamp is in Unix seconds. With the server 10 minutes ahead, it
            // should sit about 600 seconds after the client's clock, within 5 seconds of
            // serverTime.
            var retried = DateTimeOffset.FromUnixTimeSeconds(long.Parse(server.Timestamps[1]));
            Assert.InRange((serverTime - retried).TotalSeconds, -5, 5);
        }
    }
}
