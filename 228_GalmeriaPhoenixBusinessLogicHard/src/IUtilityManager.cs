using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.Utility;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Per-port instrument utilities. Every demonstration that is started should later be stopped.
    /// A bonding list backup is needed before restoring, because RestoreBondingListAsync requires
    /// the exact value that BackupBondingListAsync returned. GetBatteryLevelAsync returns a
    /// percentage from 0 to 100, or -1 when the level is unknown, so -1 must not be shown as a real
    /// level. Deleting a bonding uses an index into the current list, so indices taken from an
    /// older list can point at the wrong entry after the list changes.
    /// </summary>
    public interface IUtilityManager
    {
        /// <summary>
        /// Play the specified beep
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="indicatorName"></param>
        Task StartBeepsDemonstrationAsync(string sessionId, string port, string indicatorName);

        /// <summary>
        /// Stop the specified beep/visual indicator that was started by DemonstrateIndicator
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task StopBeepsDemonstrationAsync(string sessionId, string port);

        /// <summary>
        /// Demonstate the specified visual indicator (start and stop later by another call)
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="indicatorName"></param>
        Task StartVisualIndicatorDemonstration(string sessionId, string port, string indicatorName);

        /// <summary>
        /// Stop the visual indicator started by StartDemonstrateVisualIndicator
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task StopVisualIndicatorDemonstration(string sessionId, string port);

        /// <summary>
        /// Gets the end's bonding list from the instrument.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        Task<BondingList> GetBondingListAsync(string sessionId, string port);

        /// <summary>
        /// Removes a specific bonding list entry from the instruments 
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="bondingIndex"></param>
        /// <returns></returns>
        Task DeleteBondingAsync(string sessionId, string port, int bondingIndex);

        /// <summary>
        /// Stores a snapshot of the device's bonding list.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        Task<BondingPreservationInformation> BackupBondingListAsync(string sessionId, string port);

        /// <summary>
        /// Restores the bonding list from the snapshot.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="preservationInformation"> The information used for restoration. This value must be the return value from <see cref="BackupBondingListAsync"/></param>
        Task<bool> RestoreBondingListAsync(string sessionId, string port, BondingPreservationInformation preservationInformation);

        /// <summary>
        /// Returns the battery level, as a percentage. If unknown, it returns -1.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        Task<int> GetBatteryLevelAsync(string sessionId, string port);

        /// <summary>
        /// Get the battery lifespan
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        Task<BatteryLifespan> GetBatteryLifespanAsync(string sessionId, string port);

        /// <summary>
        /// Resets the battery lifespan timer
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        Task<string> ResetBatteryLifespanAsync(string sessionId, string port);

        /// <summary>
        /// Sets the mute state of the hearing aid.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="mute"></param>
        /// <returns></returns>
        Task SetMuteStateAsync(string sessionId, string port, bool mute);

        /// <summary>
        /// Sets tinnitus mute, which is a separate setting from the general mute state.
        /// </summary>
        Task SetTinnitusMuteStateAsync(string sessionId, string port, bool mute);

        /// <summary>
        /// FEATURE_MUTE_BUTTON_TINNITUS_MANAGER_STATE
        /// </summary>
        Task<bool> IsTinnitusMutedAsync(string sessionId, string port);
    }
}
