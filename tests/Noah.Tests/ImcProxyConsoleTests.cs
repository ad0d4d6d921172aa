using System.Net.Sockets;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;
using Microsoft.Extensions.Logging.Abstractions;

namespace Noah.Tests;

public class ImcProxyConsoleTests
{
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
                await tcp.ConnectAsync("127.0.0.1", 11162);
                Assert.True(tcp.Connected);
            }

            Assert.True(await server.Disconnect());
            Assert.True(process.WaitForExit(20000));
        }
        finally
        {
            if (!process.HasExited) process.Kill();
        }
    }
}
