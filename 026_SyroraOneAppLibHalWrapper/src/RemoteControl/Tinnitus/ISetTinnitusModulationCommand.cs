/*
 * Declares the tinnitus modulation set command as the one-argument IHiCommand over
 * TinnitusModulationType, with no members of its own.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus;

/// <summary>
/// The argument is a bare TinnitusModulationType, not inside HiData, and differs from the
/// TinnitusModulation the getter returns, so what is set and what is read back are typed
/// differently.
/// </summary>
public interface ISetTinnitusModulationCommand : IHiCommand<TinnitusModulationType>
{
}
