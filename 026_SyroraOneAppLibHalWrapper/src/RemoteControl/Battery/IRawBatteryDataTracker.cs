/*
 * Publishes paired left and right battery readings and lets callers request a fresh read.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;

internal interface IRawBatteryDataTracker : IObservable<HiData<BatteryRawData>>
{
    void Refresh();
}
