/*
 * Gives the current and minimum supported remote versions for the given Participant role.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IHalVersionsProvider
    {
        public HalRemotingVersions GetVersions(Participant current);
    }
}
