/*
 * Resets the update session, taking an UpdateResults value as input.
 */
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateStates;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
namespace Syrora.OneApp.Module.WFU.Core.UpdateDataCache;

public interface IUpdateSessionCleaner
{
    void ResetUpdateSession(UpdateResults updateResults);
}
