// Stand-in for the package configuration server (no such server can be had here): a small HTTP server on loopback.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PackageConfigurationServer.StandIn;

/// <summary>
/// Serves the package listings (release packages, HIID packages, UTL service contracts, device
/// data update packages) and the package downloads from the packages published to it. Every
/// request must carry the reader secret in the X-Authorization header; others get 401.
/// </summary>
public sealed class PackageConfigurationServer : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly ConcurrentDictionary<string, PublishedPackage> packages = new();
    private readonly string readerSecret;
    private readonly CancellationTokenSource stop = new();

    private static readonly HashSet<string> Listings = new()
    {
        "releasepackageconfigurations", "hiidpackageconfigurations", "utlservicecontractsconfigurations", "ddupackageconfigurations"
    };

    public PackageConfigurationServer(string readerSecret)
    {
        this.readerSecret = readerSecret;
        var port = FreePort();
        BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        listener.Prefixes.Add(BaseAddress.ToString());
        listener.Start();
        _ = Task.Run(Serve);
    }

    /// <summary>The address clients take as their PCS base URL.</summary>
    public Uri BaseAddress { get; }

    /// <summary>Paths of the requests served, in order.</summary>
    public ConcurrentQueue<string> Requests { get; } = new();

    /// <summary>
    /// Publishes a package under a listing ("releasepackageconfigurations", "hiidpackageconfigurations",
    /// "utlservicecontractsconfigurations" or "ddupackageconfigurations"). The package is downloadable
    /// at packages/{name}/{version}; its listing entry carries the given metadata and, for release
    /// packages, the branding information.
    /// </summary>
    public Uri Publish(string listing, string packageName, string packageVersion, byte[] content,
        IDictionary<string, string> metaData = null, IEnumerable<IDictionary<string, string>> brandingInformation = null)
    {
        var url = new Uri(BaseAddress, $"packages/{packageName}/{packageVersion}");
        packages[url.AbsolutePath] = new PublishedPackage(listing, packageName, packageVersion, url, content,
            metaData ?? new Dictionary<string, string>(), brandingInformation?.ToArray());
        return url;
    }

    private async Task Serve()
    {
        while (!stop.IsCancellationRequested)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception) when (stop.IsCancellationRequested || !listener.IsListening)
            {
                return;
            }

            try
            {
                Answer(context);
            }
            catch (Exception)
            {
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var path = context.Request.Url!.AbsolutePath;
        Requests.Enqueue(context.Request.Url.PathAndQuery);

        if (path == "/status/isalive")
        {
            context.Response.StatusCode = 200;
            return;
        }

        if (context.Request.Headers["X-Authorization"] != readerSecret)
        {
            context.Response.StatusCode = 401;
            return;
        }

        // A package published without content is listed but no longer held: its download is not found.
        if (packages.TryGetValue(path, out var package) && package.Content != null)
        {
            context.Response.ContentType = "application/zip";
            context.Response.OutputStream.Write(package.Content);
            return;
        }

        var listing = path.Trim('/').Split('/')[0];
        if (!Listings.Contains(listing))
        {
            context.Response.StatusCode = 404;
            return;
        }

        var published = packages.Values.Where(p => p.Listing == listing).ToArray();
        var category = context.Request.QueryString["category"];
        var entries = new JsonArray();
        foreach (var p in published.Where(p => category == null || !p.MetaData.TryGetValue("DduPackageCategory", out var c) || c == category))
        {
            var metaData = new JsonObject();
            foreach (var (key, value) in p.MetaData)
            {
                metaData[key] = value;
            }

            var entry = new JsonObject
            {
                ["package"] = new JsonObject
                {
                    ["packageName"] = p.Name,
                    ["packageVersion"] = p.Version,
                    ["packageUrl"] = p.Url.ToString(),
                    ["isDevelopmentPackage"] = false,
                    ["metaData"] = metaData
                }
            };
            if (p.BrandingInformation != null)
            {
                entry["brandingInformation"] = new JsonArray(p.BrandingInformation
                    .Select(b => (JsonNode)new JsonObject(b.Select(kv => new KeyValuePair<string, JsonNode>(kv.Key, kv.Value)))).ToArray());
            }

            entries.Add(entry);
        }

        var answer = new JsonObject { ["updateLevel"] = "Release", ["packages"] = entries };
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(answer));
    }

    private static int FreePort()
    {
        using var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        return ((IPEndPoint)socket.LocalEndpoint).Port;
    }

    public void Dispose()
    {
        stop.Cancel();
        listener.Close();
    }

    private sealed record PublishedPackage(string Listing, string Name, string Version, Uri Url, byte[] Content,
        IDictionary<string, string> MetaData, IDictionary<string, string>[] BrandingInformation);
}
