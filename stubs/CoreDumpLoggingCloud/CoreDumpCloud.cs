// Stand-in for the core-dump logging cloud service, a server that can't be had here: serves on loopback the two calls the core-dump logging engine makes.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CoreDumpLoggingCloud.StandIn;

/// <summary>
/// Stand-in for the core-dump logging cloud service on loopback: answers the last stored core
/// dump id and records the core dumps logged to it.
/// </summary>
public sealed class CoreDumpCloud : IDisposable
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
