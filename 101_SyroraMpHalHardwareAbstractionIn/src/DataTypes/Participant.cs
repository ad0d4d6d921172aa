/*
 * Roles passed to IHalVersionsProvider.GetVersions.
 */
namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    public enum Participant
    {
        Hcp,
        EndUser,
        /// <summary>
        /// EndUserAssistant is an alias of EndUser (both are 1), so a switch cannot list both; Hcp
        /// is 0 and Remote is 2.
        /// </summary>
        EndUserAssistant = EndUser,
        Remote = 2
    }
}
