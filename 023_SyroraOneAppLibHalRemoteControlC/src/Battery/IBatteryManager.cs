/*
 * Exposes raw battery data as a stream and as the latest snapshot, both wrapped in HiData.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

public interface IBatteryManager
{
    IObservable<HiData<BatteryRawData>> BatteryDataStream { get; }

    HiData<BatteryRawData> CurrentState { get; }
}
