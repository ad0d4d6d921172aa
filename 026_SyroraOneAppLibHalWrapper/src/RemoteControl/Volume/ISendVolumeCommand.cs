/*
 * Declares a command contract with no members of its own that fixes IHiCommand's type argument to
 * VolumeChangeRequest, so this one command can be named and injected by its own type.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;

public interface ISendVolumeCommand : IHiCommand<VolumeChangeRequest>
{
}
