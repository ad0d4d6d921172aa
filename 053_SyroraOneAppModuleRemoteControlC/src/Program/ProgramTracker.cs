using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program;

/// <summary>
/// The instruments' programs and active programs as the program manager reports them; the
/// app's program is the one of the side updated last.
/// </summary>
internal sealed class ProgramTracker : IProgramTracker, IAppProgramTracker
{
    private readonly IProgramManager _programManager;

    public ProgramTracker(IProgramManager programManager)
    {
        _programManager = programManager;
    }

    public IObservable<IReadOnlyCollection<HearingAidProgram>> ProgramsChangedObservable => _programManager.ProgramListStream;

    public IObservable<ActivePrograms> ProgramChangedObservable => _programManager.ProgramStream;

    public ActivePrograms CurrentProgram => _programManager.CurrentProgram;

    HearingAidProgram IAppProgramTracker.CurrentProgram => _programManager.CurrentProgram?.LastUpdatedOrAny();
}
