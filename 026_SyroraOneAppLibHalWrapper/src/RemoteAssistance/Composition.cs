/*
 * Wires the remote-assistance wrapper into a DryIoc container: HAL version and session helpers,
 * the cloud proxy and recovery types, and then the cloud transport with its session key anonymizer
 * and logger adapter. Register is the single entry point and calls RegisterCloudServices itself.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.Recovery;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.RemoteVisit;
using DryIoc;
using Galmeria.RemoteAssistance.CloudTransport;
using GALMERIA.RemoteAssistance.SessionKeyAnonymization;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance;

public static class Composition
{
    public static void Register(IRegistrator registrator)
    {
        registrator.Register<IHalRemoteVersionProvider, HalRemoteVersionProvider>();
        // RegisterMany with a singleton binds one shared instance under every service type the
        // class implements, so the version written through the setter interface is what readers of
        // the getter interface see.
        registrator.RegisterMany<RemoteNegotiatedVersionProvider>(Reuse.Singleton);
        registrator.RegisterMany<RemoteHalSessionConfiguration>(Reuse.Singleton);
        registrator.Register<IRemoteAssistanceCloudProxy, RemoteAssistanceCloudTransportProxy>();
        registrator.Register<IFittingRecoveryManager, FittingRecoveryManager>();
        registrator.Register<IFittingRecoveryCommand, FittingRecoveryCommand>();
        RegisterCloudServices(registrator);
    }

    private static void RegisterCloudServices(IRegistrator registrator)
    {
        registrator.Register<ISessionKeyAnonymizer, SessionKeyAnonymizer>();
        registrator.RegisterMany<RemoteAssistanceCloudTransportImplementation>(Reuse.Singleton);
        registrator.Register<GALMERIA.RemoteAssistance.Common.ILogger, RemoteVisit.Cloud.CloudTransportLogger>(Reuse.Singleton);
    }
}
