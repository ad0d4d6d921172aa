using System;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Logpoints
{
    internal sealed partial class BatteryAnalyticsLogger
    {
        /// <summary>
        /// Each battery change (level, and the time left where supported) is logged as a battery state event.
        /// </summary>
        private IDisposable SubscribeTelemetry()
        {
            return GetBatteryStateChangedDataSource().Subscribe(_eventLogger.LogBatteryStateChangedEvent);
        }
    }
}
