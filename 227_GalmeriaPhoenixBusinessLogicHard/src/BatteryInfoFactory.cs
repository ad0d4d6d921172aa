/*
 * Turns the output dictionary of a finished MfD service operation into a FastChangingBatteryInfo
 * by reading six named entries. Validation runs in two stages: first every key must be present,
 * then every value must already hold the exact boxed type. Each stage throws its own exception
 * type, so a caller can tell a missing entry from a mistyped one.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    ///     Thread safe factory that converts a dynamic MfD operation to typed result
    /// </summary>
    [Export(typeof(IBatteryInfoFactory), IsSingleton = true)]
    public class BatteryInfoFactory : IBatteryInfoFactory 
    {
        /// <summary>
        /// Implements <see cref="IBatteryInfoFactory.CreateFastChangingBatteryInfo"/>
        /// </summary>
        public Utility.FastChangingBatteryInfo CreateFastChangingBatteryInfo(Syrora.MpHal.MfDServiceManager.IMfDServiceOperation operation)
        {
            // Short-circuits on the first missing key, so all six must exist; none of the values
            // is type-checked yet.
            if (!operation.Output.TryGetValue("level", out var level) ||
                !operation.Output.TryGetValue("remaining_charge", out var remainingCharge) ||
                !operation.Output.TryGetValue("fast_avg_current_draw", out var fastAvgCurrentDraw) ||
                !operation.Output.TryGetValue("battery_low", out var batteryLow) ||
                !operation.Output.TryGetValue("is_discharging", out var isDischarging) ||
                !operation.Output.TryGetValue("charging_done", out var chargingDone))
            {
                // The message names only the operation, not which key was missing.
                throw new System.ArgumentException($"Error creating {nameof(Utility.FastChangingBatteryInfo)} from operation: {operation.Name}. " +
                    "Operation output does not contain entries with expected keys.");
            }

            // Pattern matching on a boxed value needs the exact type, so a level entry holding a
            // long 80 or the string "80" fails the int test and ends in the throw.
            if (!(level is int levelValue &&
                  remainingCharge is int remainingChargeValue &&
                  fastAvgCurrentDraw is int fastAvgCurrentDrawValue &&
                  batteryLow is bool batteryLowValue &&
                  isDischarging is bool isDischargingValue &&
                  chargingDone is bool chargingDoneValue))
            {
                throw new System.InvalidCastException($"Error creating {nameof(Utility.FastChangingBatteryInfo)} from operation: {operation.Name}. " +
                                                      "Operation output values do not match expected type/s");
            }

            return new Utility.FastChangingBatteryInfo(
                levelValue,
                remainingChargeValue,
                fastAvgCurrentDrawValue,
                batteryLowValue,
                isDischargingValue,
                chargingDoneValue);
        }
    }
}
