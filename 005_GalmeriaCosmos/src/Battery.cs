using System;

namespace Galmeria.Cosmos
{
    public delegate void BatteryChanged(BatteryStatus status);

    /// <summary>
    /// Older firmware reports only the state; read batteryLevel only when batteryLevelAvailable is
    /// true.
    /// </summary>
    public class BatteryStatus : EventArgs
    {
        public enum EBatteryState : byte { OK, LOW, VERYLOW, SHUTDOWN, CHARGING, FULLYCHARGED, /* names the callers use */ Unknown = 0xFF, Critical = 200, Depleted = 201 };
        public EBatteryState    batteryState;       //  Discrete battery state in which the device can end up.
        public int              batteryLevel;       //  Battery level in % (0..100) - indicates the number of percent the battery is charged, if charging.
        public bool             batteryLevelAvailable; // Is the battery level available (older firmware versions will not report battery level, only battery state)
    }
}
