/*
 * Copies a library HalRemotingVersions into the Phoenix HalRemotingVersions. CurrentVersion and
 * MinimumSupportedRemoteVersion are carried over field by field, and no other value is set.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class HalRemotingVersionsExtensions
    {
        internal static HalRemotingVersions ToPhoenixType(this Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.HalRemotingVersions halRemotingVersions)
        {
            return new HalRemotingVersions
            {
                CurrentVersion = halRemotingVersions.CurrentVersion,
                MinimumSupportedRemoteVersion = halRemotingVersions.MinimumSupportedRemoteVersion
            };
        }
    }
}
