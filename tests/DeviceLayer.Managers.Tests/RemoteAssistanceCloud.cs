using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.RemoteAssistance.CloudTransport;
using Galmeria.RemoteAssistance.CloudTransportInterface;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpHal.HardwareAbstractionInterfaces;

namespace DeviceLayer.Managers.Tests;

internal sealed partial class Host
{
    /// <summary>
    /// The remote-session services as the fitting software's composition gives them to the device layer: the negotiated
    /// remote protocol version (227, one provider for both interfaces), the cloud proxy (227) over the remote-assistance
    /// cloud transport (565: one transport, logging through the business logic's transport logger, 255). The cloud relay
    /// is not to be had: the transport is the stand-in in stubs/RemoteAssistanceCloudTransport, which carries the
    /// messages between the hosts of this process.
    /// </summary>
    static partial void AddRemoteSession(IServiceCollection services)
    {
        services.AddSingleton<HalRemoteNegotiatedVersionProvider>();
        services.AddSingleton<Syrora.MpHal.HardwareAbstractionInterfaces.IRemoteNegotiatedVersionProvider>(provider => provider.GetRequiredService<HalRemoteNegotiatedVersionProvider>());
        services.AddSingleton<IHalRemoteNegotiatedVersionProvider>(provider => provider.GetRequiredService<HalRemoteNegotiatedVersionProvider>());
        services.AddSingleton<IRemoteAssistanceCloudTransport>(_ => new RemoteAssistanceCloudTransportImplementation(new CloudTransportLogger()));
        services.AddTransient<IRemoteAssistanceCloudProxy>(provider => new RemoteAssistanceCloudTransportProxy(provider.GetRequiredService<IRemoteAssistanceCloudTransport>()));
    }
}
