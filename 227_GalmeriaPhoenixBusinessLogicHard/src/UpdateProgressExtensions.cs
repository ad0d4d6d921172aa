/*
 * Converts update progress in both directions through each type's constructor, passing total steps
 * before current step; step 3 of 10 goes in as (10, 3).
 */
using Syrora.MpHal.DeviceUpdateManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class UpdateProgressExtensions
    {
        internal static UpdateProgress ToHalType(
            this DeviceUpdate.UpdateProgress updateProgress)
        {
            return new UpdateProgress(updateProgress.TotalSteps, updateProgress.CurrentStep);
        }

        internal static DeviceUpdate.UpdateProgress ToPhoenixType(
            this UpdateProgress updateProgress)
        {
            return new DeviceUpdate.UpdateProgress(updateProgress.TotalSteps, updateProgress.CurrentStep);
        }
    }
}
