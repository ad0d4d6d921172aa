/*
 * Holds the negotiated remote version in memory: one interface writes it, another reads it, and
 * reads return null until it has been set. Sharing it relies on singleton registration.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.RemoteVisit;

public sealed class RemoteNegotiatedVersionProvider : 
    IRemoteNegotiatedVersionProvider
  , IRemoteNegotiatedVersionProviderSetter
{
    private Version? _remoteNegotiatedVersion;

    public Version NegotiatedVersion
    {
        set => _remoteNegotiatedVersion = value;
    }

    public Version? GetNegotiatedVersion()
    {
        return _remoteNegotiatedVersion;
    }
}
