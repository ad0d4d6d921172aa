/*
 * Reports this HAL's remoting version and the oldest remote version it accepts, which depends on
 * the participant asking.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;

namespace Syrora.MpHal.HardwareAbstractionBridge.Providers;

public class HalVersionsProvider : IHalVersionsProvider
{
    private readonly Type currentVersionRoot;

    public HalVersionsProvider()
        : this(typeof(HalVersionsProvider))
    {
    }

    private readonly Version minimumSupportedRemoteVersionOfHcp = new Version(6, 0);
    private readonly Version minimumSupportedRemoteVersionOfEndUser = new Version(8, 0);

    /// <summary>
    /// Lets another type's assembly supply the current version; the public constructor passes this
    /// class's own type.
    /// </summary>
    internal HalVersionsProvider(Type root)
    {
        currentVersionRoot = root;
    }

    public HalRemotingVersions GetVersions(Participant current)
    {
        Version v = currentVersionRoot.Assembly.GetName().Version;
        return new HalRemotingVersions
        {
            CurrentVersion = new Version(v.Major, v.Minor),
            MinimumSupportedRemoteVersion = (current == Participant.EndUserAssistant) ? minimumSupportedRemoteVersionOfEndUser : minimumSupportedRemoteVersionOfHcp
        };
    }
}
