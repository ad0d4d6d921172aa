/*
 * Declares the fitting recovery command as an IHiCommand closed over IHearingInstrument, adding no
 * members, so its whole surface is that base's.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.Recovery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionMode;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.Recovery;

/// <summary>
/// Its one type argument is an interface, so any implementation of IHearingInstrument fits that
/// slot.
/// </summary>
public interface IFittingRecoveryCommand : IHiCommand<IHearingInstrument>
{
}
