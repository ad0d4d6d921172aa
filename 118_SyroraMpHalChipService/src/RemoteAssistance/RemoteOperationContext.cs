using System;
using Syrora.MpHal.HardwareAbstractionInterfaces;

namespace Syrora.MpHal.ChipService.RemoteAssistance;

public class RemoteOperationContext : IRemoteOperationContext
{
    private readonly IRemoteNegotiatedVersionProvider? negotiatedVersionProvider;

    public RemoteOperationContext(IRemoteNegotiatedVersionProvider? negotiatedVersionProvider = null)
    {
        this.negotiatedVersionProvider = negotiatedVersionProvider;
    }

    public bool IsSupportedByRemote(Version version)
    {
        if (version == null)
        {
            throw new ArgumentNullException(nameof(version), $"{nameof(version)} is null.");
        }

        // Returns false when no provider is given. Otherwise it returns true only if the version
        // asked for is at or below the negotiated one.
        return this.negotiatedVersionProvider != null && version <= this.negotiatedVersionProvider.GetNegotiatedVersion();
    }
}
