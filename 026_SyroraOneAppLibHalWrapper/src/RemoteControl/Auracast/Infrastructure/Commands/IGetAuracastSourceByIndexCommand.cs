/*
 * Declares the Auracast source by-index command with AuracastSourceByIndexCommandParameter and
 * AuracastSource as its type arguments, adding no members. Unlike the active-source getter, its
 * first type argument carries data instead of Unit.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Side = Syrora.OneApp.Lib.InternalFramework.Side;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure.Commands;

/// <summary>
/// The second type argument is a bare AuracastSource, not wrapped in HiData as the active-source
/// getter's result is, so the two Auracast get commands hand back differently shaped results.
/// </summary>
public interface IGetAuracastSourceByIndexCommand : IHiCommand<AuracastSourceByIndexCommandParameter, AuracastSource>
{
}
