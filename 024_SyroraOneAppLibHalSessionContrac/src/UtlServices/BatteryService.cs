using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices
{
    /// <summary>
    /// Defines the battery service.
    /// </summary>
    public abstract class BatteryService : UtlService
    {
        /// <summary>
        /// The name of the battery service.
        /// </summary>
        public override string Name => "battery";
        
        /// <value>
        /// Key to find battery element with, containing the charge percent in an
        /// integer value ranging from 0-100. 100 means fully charged and 0 means exhausted.
        /// </value>
        public virtual string LevelKey => "level";

        /// <value>
        /// Key to find battery element with, containing the remaining charge in the battery
        /// specified in mAh.
        /// </value>
        public virtual string RemainingCharge => "remaining_charge";

        /// <value>
        /// Key to find battery element with, containing a fast smoothed value of the average current
        /// drawn from the battery. Unit of value is mA. A positive value signals charging, while a
        /// negative value signals discharging.
        /// </value>
        public virtual string FastAvgCurrentDraw => "fast_avg_current_draw";

        /// <value>
        /// Key to find battery element with, indicating whether the battery is low.
        /// </value>
        public virtual string BatteryLow => "battery_low";

        /// <value>
        /// Key of true if the battery is currently being discharging
        /// </value>
        public virtual string IsDischarging => "is_discharging";
        
        /// <summary>
        /// A prefixed path for getting battery information.
        /// </summary>
        public virtual string GetInfoFast => GetContractPath(".getInfoFast");

        /// <value>
        /// Report every time a new battery state is propagated, regardless of filtering.
        /// </value>
        public virtual string BatteryStateChanged => GetContractPath(".changedBatteryState");

        /// <value>
        /// Report every time that the charging current drawn from the battery changes.
        /// </value>
        public virtual string BatteryChangedCurrentDraw => GetContractPath(".changedCurrentDraw");


    }


    /// <summary>
    /// Contract (version 1.0) defining the battery service.
    /// </summary>
    public sealed class BatteryServiceV1V0 : BatteryService
    {
        /// <summary>
        /// A new Version instance is built on every access, so compare versions by value, not by
        /// reference.
        /// </summary>
        public override Version Version => new Version(1, 0);

        /// <value>
        /// A value indicating whether the service is required.
        /// </value>
        public override bool Required => true;

        /// <summary>
        /// Version 1.0 exposes two events: the state-changed event, raised every time a state is
        /// propagated, and the current-draw event.
        /// </summary>
        public override IReadOnlyList<string> Events => [BatteryStateChanged, BatteryChangedCurrentDraw];
    }

    /// <summary>
    /// Contract V2.0 defining the battery service.
    /// </summary>
    public sealed class BatteryServiceV2V0 : BatteryService
    {
        /// <summary>
        /// Differs from 1.0 only by the added ChargingDone key. Paths, events and Required are
        /// unchanged.
        /// </summary>
        public override Version Version => new Version(2, 0);

        /// <value>
        /// A value indicating whether the service is required.
        /// </value>
        public override bool Required => true;

        /// <value>
        /// Key of true if the charging is completed, false if the charger has been disconnected.
        /// <c>null</c> if in all other cases.
        /// </value>
        public string ChargingDone => "charging_done";
        
        /// <summary>
        /// Same event list as version 1.0. Charging completion is read through the ChargingDone
        /// key, not a separate event.
        /// </summary>
        public override IReadOnlyList<string> Events => [BatteryStateChanged, BatteryChangedCurrentDraw];
    }
}
