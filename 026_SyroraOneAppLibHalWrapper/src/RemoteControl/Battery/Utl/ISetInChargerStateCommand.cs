/*
 * Declares the in-charger state command on IStateChangingCommand closed over
 * HiData<BatteryRawData>, the battery getter's result type; this generic base is a different type
 * from the non-generic one.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery.Utl;

public interface ISetInChargerStateCommand : IStateChangingCommand<HiData<BatteryRawData>>
{
}
