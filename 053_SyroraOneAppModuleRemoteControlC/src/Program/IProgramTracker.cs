using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program;

/// <summary>
/// The programs of the instruments and the active one on each side.
/// </summary>
public interface IProgramTracker
{
    IObservable<IReadOnlyCollection<HearingAidProgram>> ProgramsChangedObservable { get; }

    IObservable<ActivePrograms> ProgramChangedObservable { get; }

    ActivePrograms CurrentProgram { get; }
}
