using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Phoenix.RemoteAssistance.Tests;

/// <summary>
/// Stand-in for the firmware update service (a server that can't be had here), on loopback: answers the data engine's
/// POST {base}/{request} with the one package it holds for any device (its info, its zip: for a hearing instrument, product
/// category "HI", the package files themselves; for an accessory a firmware zip with the package files inside), registers
/// started/ended/failed updates under an update id.
/// </summary>
internal sealed class UpgradeServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string packageId;
    private readonly string version;
    private readonly Dictionary<string, byte[]> files;
    // The update id the service registers an update under (a GUID, as the business logic reads it).
    private readonly string updateId = Guid.NewGuid().ToString();

    public UpgradeServer(string prefix, string packageId, string version, Dictionary<string, byte[]> files)
    {
        this.packageId = packageId;
        this.version = version;
        this.files = files;
        listener.Prefixes.Add(prefix);
        listener.Start();
        _ = Task.Run(Serve);
    }

    /// <summary>The requests in order with the serial number they named.</summary>
    public ConcurrentQueue<(string Request, string SerialNumber)> Requests { get; } = new();

    /// <summary>The requests answered 404 (Not Found).</summary>
    public ConcurrentDictionary<string, bool> NotFound { get; } = new();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }

            var request = context.Request.Url!.AbsolutePath.Trim('/').Split('/').Last();
            var query = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
            Requests.Enqueue((request, (string)query["SerialNumber"]));
            object answer = NotFound.ContainsKey(request) ? null : request switch
            {
                "packageinfo" => new { UpdatePackageUid = packageId, FinalImageVersion = version },
                "package" => new { UpdatePackageIdentificationData = new { UpdatePackageUid = packageId, FinalImageVersion = version, PrimaryAppVersion = version, ReleaseNote = "Fixes" }, ZipData = Zip((string)query["ProductCategory"] == "HI") },
                "updatestarted" or "updateended" or "updatefailed" => updateId,
                _ => null,
            };
            var response = context.Response;
            if (answer == null)
            {
                response.StatusCode = 404;
            }
            else
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            response.Close();
        }
    }

    private byte[] Zip(bool filesOnly)
    {
        var inner = new MemoryStream();
        using (var firmware = new ZipArchive(inner, ZipArchiveMode.Create, true))
        {
            foreach (var (name, content) in files)
            {
                using var stream = firmware.CreateEntry(name).Open();
                stream.Write(content, 0, content.Length);
            }
        }

        if (filesOnly)
        {
            return inner.ToArray();
        }

        var outer = new MemoryStream();
        using (var package = new ZipArchive(outer, ZipArchiveMode.Create, true))
        {
            using var stream = package.CreateEntry(packageId + ".zip").Open();
            stream.Write(inner.ToArray(), 0, (int)inner.Length);
        }

        return outer.ToArray();
    }

    public void Dispose()
    {
        listener.Stop();
        listener.Close();
    }
}
