using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Windows.Tests;

/// <summary>
/// The device layer with the Windows media (122) as the Windows program composes it; no NoahLink Wireless is attached
/// (the Nibelung SDK stand-in finds none).
/// </summary>
public class ProgrammerAbsentTests
{
    /// <summary>The device layer with the Windows media; <paramref name="drivers"/> adds the programmers' driver stand-ins.</summary>
    internal static IServiceProvider Compose(Action<IServiceCollection> drivers = null) => new DeviceLayer.Engines.Tests.ModelFixture
    {
        Host = services =>
        {
            // The Windows media, and what the fitting software gives the chip service (227): the negotiated remote
            // protocol version and the cloud proxy over the remote-assistance cloud transport.
            new Syrora.MpHal.Composition.Windows.Core.ContainerConfiguration().Configure(services);
            services.AddSingleton<Syrora.MpHal.HardwareAbstractionInterfaces.IRemoteNegotiatedVersionProvider, Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.HalRemoteNegotiatedVersionProvider>();
            services.AddTransient<Syrora.MpHal.HardwareAbstractionInterfaces.IRemoteAssistanceCloudProxy>(_ => new Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.RemoteAssistanceCloudTransportProxy(
                new Galmeria.RemoteAssistance.CloudTransport.RemoteAssistanceCloudTransportImplementation(new Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.CloudTransportLogger())));
            drivers?.Invoke(services);
        },
    }.Compose();

    [Fact]
    public async Task Detection_on_an_absent_NoahLink_Wireless_reports_its_error()
    {
        var services = Compose();
        var connectionManager = services.GetRequiredService<IHIConnectionManager>();
        var errors = new ConcurrentQueue<InstrumentDetectErrorEventArgs>();
        connectionManager.DetectError += (_, e) => errors.Enqueue(e);
        connectionManager.CreateSession("session", new SessionInfo { ApplicationId = 1 });
        await connectionManager.AssignMediumAsync("session", "Name=NoahLinkWireless;SerialNo=0");

        // Detection opens the medium, which fails; the error reaches the client on the manager's event queue.
        await Record.ExceptionAsync(() => connectionManager.DetectAsync("session"));
        for (var waited = 0; errors.IsEmpty && waited < 20000; waited += 10)
        {
            await Task.Delay(10);
        }

        var error = Assert.Single(errors);
        Assert.Contains("No NoahLink Wireless found.", error.InfoMessage);
    }
}
