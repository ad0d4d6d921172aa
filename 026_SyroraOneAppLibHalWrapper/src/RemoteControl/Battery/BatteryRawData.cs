namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery
{
    /// <summary>
    /// Class containing raw data obtained from the hardware.
    /// </summary>
    public sealed class BatteryRawData
    {
        /// <summary>
        /// The battery level of a battery product.
        /// </summary>
        public int Level { get; }

        /// <summary>
        /// The charge left in the battery.
        /// </summary>
        public int? RemainingCharge { get; }

        /// <summary>
        /// The current being drawn from the battery.
        /// </summary>
        public int? CurrentDraw { get; }

        /// <summary>
        /// Details whether a battery is low.
        /// </summary>
        public bool? BatteryLow { get; }

        /// <summary>
        /// Details whether a battery is charging.
        /// </summary>
        public bool? Charging { get; }

        /// <summary>
        /// Details whether a battery is charging is done.
        /// </summary>
        public bool? ChargingDone { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryRawData"/> class.
        /// </summary>
        /// <param name="level">The battery level</param>
        /// <param name="remainingCharge">The charge left in the battery</param>
        /// <param name="currentDraw">The current being drawn from the battery</param>
        /// <param name="batteryLow">Details whether a battery is low</param>
        /// <param name="discharging">Details whether a battery is discharging</param>
        /// <param name="chargingDone">Details whether a battery has finished charging</param>
        public BatteryRawData(
            int level, 
            int? remainingCharge, 
            int? currentDraw, 
            bool? batteryLow, 
            bool? discharging, 
            bool? chargingDone)
        {
            // Level is always present. The other readings stay null when the hardware did not
            // report them.
            Level = level;
            RemainingCharge = remainingCharge;
            CurrentDraw = currentDraw;
            BatteryLow = batteryLow;
            // The input reports discharging, so Charging is its negation. Null stays null because
            // lifted ! on bool? yields null.
            Charging = !discharging;
            ChargingDone = chargingDone;
        }
    }
}
