using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.RemoteVisit;

/// <summary>
/// Works out the remote protocol version range this app can negotiate, never going below 7.0.0.0.
/// </summary>
internal sealed class HalRemoteVersionProvider : IHalRemoteVersionProvider
{
    private readonly Version _minimumSupportedVersion = new(7, 0, 0, 0);

    public HalRemoteVersionProvider(IHalVersionsProvider halVersionsProvider)
    {
        var halRemotingVersions = halVersionsProvider.GetVersions(Participant.Remote);
        // Below the minimum, SupportedVersions stays null, which signals that remote assistance is
        // unsupported.
        if (halRemotingVersions.CurrentVersion < _minimumSupportedVersion)
        {
            return;
        }

        var halMinimumNegotiatedVersion = MaxVersion(halRemotingVersions.MinimumSupportedRemoteVersion
                                                   , _minimumSupportedVersion
        );

        SupportedVersions = new Range<Version>(
            CleanupVersion(halMinimumNegotiatedVersion),
            CleanupVersion(halRemotingVersions.CurrentVersion)
        );
    }

    public Range<Version>? SupportedVersions { get; }

    private static Version CleanupVersion(Version version)
    {
        return new Version(
            ReplaceHalVersionNumberIfNeeded(version.Major),
            ReplaceHalVersionNumberIfNeeded(version.Minor),
            ReplaceHalVersionNumberIfNeeded(version.Build),
            ReplaceHalVersionNumberIfNeeded(version.Revision, version.Build)
        );
    }

    private static int ReplaceHalVersionNumberIfNeeded(
        int originalVersionNumber
      , int replacement = -1
    )
    {
        if (originalVersionNumber == -1)
        {
            return 0;
        }

        if (replacement != -1)
        {
            return replacement;
        }

        return originalVersionNumber;
    }

    private static Version MaxVersion(Version version1
                                    , Version version2
    )
    {
        if (version1.CompareTo(version2) > 0)
        {
            return version1;
        }

        return version2;
    }
}
