/*
 * Declares the battery data get command as IHiCommand with Unit and HiData<BatteryRawData>, adding
 * no members.
 */
using DryIoc;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.Nullable;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Battery;

/// <summary>
/// Its second type argument is the same HiData&lt;BatteryRawData&gt; that ISetInChargerStateCommand
/// takes as its generic argument, so a value read here matches that command's type.
/// </summary>
public interface IGetBatteryDataCommand : IHiCommand<Unit, HiData<BatteryRawData>>
{
}
