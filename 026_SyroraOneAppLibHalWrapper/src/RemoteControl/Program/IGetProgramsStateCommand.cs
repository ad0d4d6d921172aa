/*
 * Declares the program state get command as IHiCommand with Unit and HiData<HalSelectedProgram>,
 * with no members of its own.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.InternalFramework;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;

/// <summary>
/// Its result type is HalSelectedProgram rather than HearingAidProgram, so a value read here is not
/// of the type ISetProgramCommand takes; the list command returns that type.
/// </summary>
public interface IGetProgramsStateCommand : IHiCommand<Unit, HiData<HalSelectedProgram>>
{
}
