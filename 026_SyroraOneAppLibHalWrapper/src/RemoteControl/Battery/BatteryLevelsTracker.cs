/*
 * Turns the battery manager's raw data stream into battery levels and keeps the newest value in
 * CurrentLevels. All subscribers share one upstream subscription, and each new subscriber is first
 * given the latest value.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery
{
    internal sealed class BatteryLevelsTracker : IBatteryLevelsTracker
    {
        private readonly IObservable<HiData<BatteryLevel>> _levelsStream;

        public HiData<BatteryLevel> CurrentLevels { get; private set; } = new HiData<BatteryLevel>(null, null);

        public BatteryLevelsTracker(IBatteryManager batteryManager)
        {
            // Replay(1).AutoConnect(1) connects on the first Subscribe and never disconnects.
            // Until then the Do step never runs, so CurrentLevels keeps its empty initial value.
            _levelsStream = batteryManager
                .BatteryDataStream
                .Select(data => data.Select(ConvertToBatteryLevel))
                .Do(d => CurrentLevels = d)
                .Replay(1)
                .AutoConnect(1);
        }

        public IDisposable Subscribe(IObserver<HiData<BatteryLevel>> observer)
        {
            return _levelsStream.Subscribe(observer);
        }

        private static BatteryLevel ConvertToBatteryLevel(BatteryRawData batteryRawData)
        {
            if (batteryRawData == null)
            {
                return null;
            }

            // If Percentage.Create returns null for the raw level, the whole entry maps to null
            // instead of a BatteryLevel.
            var level = Percentage.Create(batteryRawData.Level);

            return level == null ? null : new BatteryLevel(level.Value, batteryRawData.BatteryLow);
        }
    }
}
