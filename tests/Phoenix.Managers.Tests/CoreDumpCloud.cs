using System.Net;
using System.Net.Sockets;
using System.Text;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Newtonsoft.Json;

namespace Phoenix.Managers.Tests;

/// <summary>
/// Stand-in for the core-dump logging cloud service on loopback: answers the last stored core
/// dump id and records the core dumps logged to it.
/// </summary>
internal sealed class CoreDumpCloud : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly long lastStoredId;
    private readonly int statusCode;

    public CoreDumpCloud(long lastStoredId, int statusCode = 200)
    {
        this.lastStoredId = lastStoredId;
        this.statusCode = statusCode;
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        Port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
        listener.Start();
        _ = Task.Run(Serve);
    }

    public int Port { get; }

    public List<(string Path, string Key, string Body)> Requests { get; } = new();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            using var reader = new StreamReader(context.Request.InputStream);
            var body = await reader.ReadToEndAsync();
            lock (Requests)
            {
                Requests.Add((context.Request.Url!.AbsolutePath, context.Request.Headers["Ocp-Apim-Subscription-Key"], body));
            }

            var answer = context.Request.Url.AbsolutePath.EndsWith("/GetLastStoredCoreDump") ? lastStoredId.ToString() : string.Empty;
            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = statusCode;
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}

/// <summary>
/// Stand-in for the component configuration service (CCS): hands out the capability documents
/// it was given, as the service's JSON.
/// </summary>
internal sealed class CapabilitiesServiceStandIn : ICapabilitiesService
{
    private readonly Dictionary<string, string> capabilities;

    public CapabilitiesServiceStandIn(Dictionary<string, string> capabilities) => this.capabilities = capabilities;

    public Task<ServiceResponse<T>> GetCapability<T>(string capability, object additionalParams = null) where T : class
    {
        var found = capabilities.TryGetValue(capability, out var json);
        return Task.FromResult(new ServiceResponse<T>
        {
            ResponseData = found ? JsonConvert.DeserializeObject<T>(json) : null,
            ResponseStatusCode = found ? HttpStatusCode.OK : HttpStatusCode.NotFound,
        });
    }

    public Task RegisterCapability(string capability, Version version, object additionalParams = null) => Task.CompletedTask;

    public Task SetDefaultCountry(string country) => Task.CompletedTask;

    public Task SetDefaultRegion(string region) => Task.CompletedTask;
}
