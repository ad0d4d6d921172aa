/*
 * Holds the string keys for a battery service: the service name, an operation path and an event
 * path made by appending a dot and a suffix to that name, the keys read from the operation's
 * output, and a tag for dependency-injection registration.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class BatteryUtlServiceConstants
    {
        public const string BatteryServiceName = "battery";

        /// <summary>
        /// Evaluates at compile time to "battery.getInfoFast". Changing BatteryServiceName changes
        /// both paths.
        /// </summary>
        public const string GetInfoFastOperationPath = BatteryServiceName + ".getInfoFast";

        /// <summary>
        /// Key names expected in the output of the getInfoFast operation.
        /// </summary>
        public static class GetInfoFastOperationOutput
        {
            public const string Level = "level";

            public const string RemainingCharge = "remaining_charge";

            public const string FastAvgCurrentDraw = "fast_avg_current_draw";

            public const string IsBatteryLow = "battery_low";

            public const string IsDischarging = "is_discharging";

            public const string IsChargingDone = "charging_done";
        }

        public const string ChangedBatteryStateEventPath = BatteryServiceName + ".changedBatteryState";

        public const string BatteryUtlServiceCallbacksDITag = "BatteryUtlServiceCallbacks";
    }
}
