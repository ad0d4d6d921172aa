/*
 * Declares the streaming device list get command as IHiCommand with Unit and
 * HiData<IReadOnlyList<StreamingDevice>>, with no members of its own.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices;

/// <summary>
/// The read-only list type lets callers enumerate and index the devices but offers no add or
/// remove. The select and remove commands take their own parameter types instead of a
/// StreamingDevice.
/// </summary>
public interface IGetStreamingDevicesCommand : IHiCommand<Unit, HiData<IReadOnlyList<StreamingDevice>>>
{
}
