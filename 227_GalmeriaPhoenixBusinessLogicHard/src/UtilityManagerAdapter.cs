/*
 * Implements the business-logic utility manager interface by forwarding each call, with the same
 * session id and port, to the hardware layer's utility manager. It is exported for composition as
 * a singleton under the HalManagerAdapter contract name, and the hardware manager comes in through
 * the importing constructor. Calls whose types already match return the hardware task directly.
 * Calls returning battery lifespan, a bonding list or bonding preservation information await the
 * hardware call and convert the result with ToPhoenixType, and a restore converts its argument
 * with ToHalType.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using System.Threading.Tasks;

using global::Galmeria.Phoenix.BusinessLogic.Utility;
using Galmeria.Phoenix.Composition;

using HalUtilityManager = global::Syrora.MpHal.UtilityManager.IUtilityManager;
// using IUtilityManager = global::Galmeria.Phoenix.BusinessLogic.Abstraction.Utility.IUtilityManager;

[Export("HalManagerAdapter", typeof(IUtilityManager), IsSingleton = true)]
internal class UtilityManagerAdapter : IUtilityManager
{
    /// <summary>
    /// The only state the adapter holds; as a singleton, every caller shares this one hardware
    /// manager.
    /// </summary>
    private readonly HalUtilityManager utilityManager;

    [ImportingConstructor]
    public UtilityManagerAdapter(HalUtilityManager utilityManager)
    {
        this.utilityManager = utilityManager;
    }

    public async Task<BondingPreservationInformation> BackupBondingListAsync(string sessionId, string port)
    {
        // ConfigureAwait(false) lets the continuation run without the caller's synchronization
        // context; only a conversion runs after it.
        var backupBondingList = await this.utilityManager.BackupBondingListAsync(sessionId, port).ConfigureAwait(false);

        // A null backup from the hardware layer is returned as null instead of being converted.
        return backupBondingList?.ToPhoenixType();
    }

    /// <summary>
    /// Pass-through methods like this one return the hardware task without awaiting it, so its
    /// result or fault reaches the caller unchanged.
    /// </summary>
    public Task DeleteBondingAsync(string sessionId, string port, int bondingIndex)
    {
        return this.utilityManager.DeleteBondingAsync(sessionId, port, bondingIndex);
    }

    public Task<int> GetBatteryLevelAsync(string sessionId, string port)
    {
        return this.utilityManager.GetBatteryLevelAsync(sessionId, port);
    }

    public async Task<global::Galmeria.Phoenix.BusinessLogic.BatteryLifespan> GetBatteryLifespanAsync(string sessionId, string port)
    {
        var batteryLifespan = await this.utilityManager.GetBatteryLifespanAsync(sessionId, port).ConfigureAwait(false);

        // A null lifespan from the hardware layer stays null.
        return batteryLifespan?.ToPhoenixType();
    }

    public async Task<BondingList> GetBondingListAsync(string sessionId, string port)
    {
        var bondingList = await this.utilityManager.GetBondingListAsync(sessionId, port).ConfigureAwait(false);

        // A null bonding list from the hardware layer stays null.
        return bondingList?.ToPhoenixType();
    }

    public Task<bool> IsTinnitusMutedAsync(string sessionId, string port)
    {
        return this.utilityManager.IsTinnitusMutedAsync(sessionId, port);
    }

    public Task<string> ResetBatteryLifespanAsync(string sessionId, string port)
    {
        // Returns the hardware layer's string result as it is.
        return this.utilityManager.ResetBatteryLifespanAsync(sessionId, port);
    }

    public Task<bool> RestoreBondingListAsync(string sessionId, string port, BondingPreservationInformation preservationInformation)
    {
        // A null preservation argument is forwarded as null; otherwise it is mapped back to the
        // hardware type, so information returned by BackupBondingListAsync can be passed in here.
        return this.utilityManager.RestoreBondingListAsync(sessionId, port, preservationInformation?.ToHalType());
    }

    public Task SetMuteStateAsync(string sessionId, string port, bool mute)
    {
        return this.utilityManager.SetMuteStateAsync(sessionId, port, mute);
    }

    public Task SetTinnitusMuteStateAsync(string sessionId, string port, bool mute)
    {
        return this.utilityManager.SetTinnitusMuteStateAsync(sessionId, port, mute);
    }

    public Task StartBeepsDemonstrationAsync(string sessionId, string port, string indicatorName)
    {
        return this.utilityManager.StartBeepsDemonstrationAsync(sessionId, port, indicatorName);
    }

    /// <summary>
    /// This method and StopVisualIndicatorDemonstration lack the Async suffix but still return the
    /// hardware task.
    /// </summary>
    public Task StartVisualIndicatorDemonstration(string sessionId, string port, string indicatorName)
    {
        return this.utilityManager.StartVisualIndicatorDemonstration(sessionId, port, indicatorName);
    }

    public Task StopBeepsDemonstrationAsync(string sessionId, string port)
    {
        return this.utilityManager.StopBeepsDemonstrationAsync(sessionId, port);
    }

    public Task StopVisualIndicatorDemonstration(string sessionId, string port)
    {
        return this.utilityManager.StopVisualIndicatorDemonstration(sessionId, port);
    }
}
