/*
 * Declares an observable of raw counters dumps with no members of its own, so an implementation
 * needs only Subscribe.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters;

/// <summary>
/// A distinct interface type lets a dependency name this particular stream, which a plain
/// IObservable of RawCountersDump would not.
/// </summary>
public interface IHearingAidCountersTracker : IObservable<RawCountersDump>
{
}
