// Stand-in for the capability web service (CCS), a server that can't be had here: serves on loopback the capabilities published to it.
namespace CcsCapabilityService.StandIn;

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// Answers POST /{capability}/{version} with { version, message, data } for a published
/// capability, 404 for any other; the request bodies are kept in <see cref="Requests"/>.
/// </summary>
public sealed class CapabilityServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly ConcurrentDictionary<string, JToken> capabilities = new ConcurrentDictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);

    public ConcurrentQueue<(string Capability, JObject Body)> Requests { get; } = new ConcurrentQueue<(string, JObject)>();

    /// <param name="prefix">The base address, e.g. http://127.0.0.1:5391/ (loopback only).</param>
    public CapabilityServer(string prefix)
    {
        var uri = new Uri(prefix);
        if (!IPAddress.TryParse(uri.Host, out var address) || !IPAddress.IsLoopback(address))
        {
            throw new ArgumentException("The stand-in serves on a loopback address only", nameof(prefix));
        }

        this.listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
        this.listener.Start();
        _ = Task.Run(this.Serve);
    }

    public void Publish(string capability, Version version, object data)
    {
        this.capabilities[$"{capability}/{version}"] = JToken.FromObject(data);
    }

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
        var response = context.Response;
        var key = context.Request.Url.AbsolutePath.Trim('/');
        if (context.Request.HttpMethod != "POST")
        {
            response.StatusCode = 405;
            response.Close();
            return;
        }

        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
            var text = reader.ReadToEnd();
            this.Requests.Enqueue((key, string.IsNullOrEmpty(text) ? new JObject() : JObject.Parse(text)));
        }

        if (!this.capabilities.TryGetValue(Uri.UnescapeDataString(key), out var data))
        {
            response.StatusCode = 404;
            response.Close();
            return;
        }

        var version = key.Substring(key.LastIndexOf('/') + 1);
        var bytes = Encoding.UTF8.GetBytes(new JObject { ["version"] = version, ["message"] = "OK", ["data"] = data }.ToString());
        response.ContentType = "application/json";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    public void Dispose()
    {
        this.listener.Stop();
        this.listener.Close();
    }
}
