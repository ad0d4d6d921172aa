/*
 * Tests the named-pipe IMC proxy. The console process must open its TCP port and exit once the
 * server disconnects. The server must still answer DataReady after the application threw on an
 * earlier call. The pipe server must accept a client that connects only after its first wait ran
 * out. Pipe names end with the process id, so runs in different processes use different pipes.
 */
using System.IO.Pipes;
using System.Net.Sockets;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Himsa.Noah.IMC;
using Microsoft.Extensions.Logging.Abstractions;

namespace Noah.Tests;

public class ImcProxyConsoleTests
{
    /// <summary>The application's IMC client: it rejects the first data the module reports.</summary>
    private sealed class ApplicationImcClient : IIMCClient
    {
        /// <summary>
        /// Every value passed to DataReady is recorded in arrival order under a lock.
        /// </summary>
        public List<object> Data { get; } = new();

        public void ServerReady(ref object imcServer) { }

        public void DataReady(object data)
        {
            lock (Data)
            {
                Data.Add(data);
                // The count is checked after adding, so the first value is recorded and then
                // rejected, while later values are accepted.
                if (Data.Count == 1) throw new InvalidOperationException("Measurement data rejected");
            }
        }
    }

    [Fact]
    public async Task ImcProxyConsoleOpensRemotingChannelAndPipeAndEndsWhenClientDisconnects()
    {
        var pipeName = "Phoenix.ImcProxy.Console.test" + Environment.ProcessId;
        using var process = ProxyProcess.Start("ImcProxy", "Phoenix.ImcProxy.Console.exe", pipeName);
        try
        {
            using var server = new ImcProxyServer(NullLogger.Instance, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(2));
            server.Start(pipeName, true);

            using (var tcp = new TcpClient())
            {
                // The console is expected to listen on this local port once the pipe is up; the
                // connection is closed straight away.
                await tcp.ConnectAsync("127.0.0.1", 11162);
                Assert.True(tcp.Connected);
            }

            // After Disconnect succeeds the process must exit within 20 seconds; the finally block
            // kills it otherwise.
            Assert.True(await server.Disconnect());
            Assert.True(process.WaitForExit(20000));
        }
        finally
        {
            if (!process.HasExited) process.Kill();
        }
    }

    [Fact]
    public async Task ImcProxyServerStillAnswersDataReadyAfterTheApplicationRejectedData()
    {
        var pipeName = "Phoenix.ImcProxy.Console.data" + Environment.ProcessId;
        var application = new ApplicationImcClient();
        using var server = new ImcProxyServer(NullLogger.Instance, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(2));
        server.SetImcClient(application);
        // Start runs on another task because it waits for the client; the proxy connects next, and
        // only then is the start awaited.
        var serverStarted = Task.Run(() => server.Start(pipeName));
        using var proxy = new ImcProxyClient(NullLogger.Instance, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(2));
        proxy.Start(pipeName);
        await serverStarted;

        // The rejected call gets no answer; only the later one is awaited.
        _ = Task.Run(() => proxy.DataReady(1L));
        // Polls up to 100 × 50 ms, about 5 seconds, until the first value is recorded, so the
        // second call is sent only after the rejection.
        for (int i = 0; i < 100 && application.Data.Count == 0; i++) await Task.Delay(50);
        // The second call must return within 10 seconds.
        await Task.Run(() => proxy.DataReady(2L)).WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(new object[] { 1L, 2L }, application.Data);
    }

    [Fact]
    public async Task PipeServerAcceptsAProxyThatConnectsAfterTheFirstWaitTimedOut()
    {
        var pipeName = "Phoenix.ImcProxy.Console.late" + Environment.ProcessId;
        var npc = new NamedPipeCommunication(NullLogger.Instance, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2));
        var serverStarted = Task.Run(() => npc.StartServer(pipeName));
        // The wait of 1.5 seconds outlasts the one-second span given to NamedPipeCommunication, so
        // the client connects only after that span has passed.
        await Task.Delay(1500);
        using var proxy = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        await proxy.ConnectAsync(5000);

        using var server = await serverStarted.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.True(server.IsConnected);
    }
}
