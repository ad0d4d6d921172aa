// Stand-in for the product-information (EVTENO) server, a server that can't be had here: takes the posted data on loopback.
namespace EvtenoServer.StandIn;

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Accepts POST {prefix} with a JSON body (200 OK, the body kept in <see cref="Received"/>); any other method gets
/// 405. Serves on a loopback address only.
/// </summary>
public sealed class EvtenoServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

    /// <param name="prefix">The address, e.g. http://127.0.0.1:5392/evteno/ (loopback only).</param>
    public EvtenoServer(string prefix)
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

    private async Task Serve()
    {
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await this.listener.GetContextAsync();
            }
            catch (HttpListenerException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }

            using (var response = context.Response)
            {
                if (context.Request.HttpMethod != "POST")
                {
                    response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                    continue;
                }

                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    this.Received.Enqueue(await reader.ReadToEndAsync());
                }

                response.StatusCode = (int)HttpStatusCode.OK;
            }
        }
    }

    public void Dispose()
    {
        this.listener.Stop();
        this.listener.Close();
    }
}
