/*
 * Combines the active programs with the available program list into WatchProgram values and drops
 * consecutive equal results. Each program is converted to WatchHearingAidProgram, and remote mic
 * support is decided per program by asking both the microphone manager and the program itself.
 * Subscribe only attaches observers to the pipeline built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public sealed class ProgramWatchTracker : IWatchTracker<WatchProgram>
{
    private readonly IRemoteMicrophoneManager _remoteMicrophoneManager;
    private readonly IObservable<WatchProgram> _tracker;

    public ProgramWatchTracker(
        IRemoteMicrophoneManager remoteMicrophoneManager,
        IProgramManager programManager)
    {
        _remoteMicrophoneManager = remoteMicrophoneManager;

        // CombineLatest emits nothing until both streams have produced a value. After that, it
        // emits on every update of either stream, pairing it with the other's latest value.
        _tracker = programManager.ProgramStream
            .CombineLatest(programManager.ProgramListStream)
            .Select(tuple => this.WatchProgramFromProgramMergedModelAndAvailablePrograms(tuple.Item1, tuple.Item2))
            .DistinctUntilChanged();
    }

    public IDisposable Subscribe(IObserver<WatchProgram> observer)
    {
        return _tracker.Subscribe(observer);
    }

    private WatchProgram WatchProgramFromProgramMergedModelAndAvailablePrograms(ActivePrograms activePrograms, IEnumerable<HearingAidProgram> availablePrograms)
    {
        WatchHearingAidProgram? leftProgram = WatchHearingAidProgramFromHearingAidProgram(activePrograms.Left);
        WatchHearingAidProgram? rightProgram = WatchHearingAidProgramFromHearingAidProgram(activePrograms.Right);

        // Null entries in the list map to null and are kept. The converter filters them out later.
        IEnumerable<WatchHearingAidProgram?> mappedAvailablePrograms = availablePrograms
                .Select(WatchHearingAidProgramFromHearingAidProgram);

        var watchProgram = new WatchProgram(
                leftProgram: leftProgram,
                rightProgram: rightProgram,
                availablePrograms: mappedAvailablePrograms
                );

        return watchProgram;
    }

    /// <summary>
    /// Null in gives null out. This happens for a side with no active program.
    /// </summary>
    private WatchHearingAidProgram? WatchHearingAidProgramFromHearingAidProgram(HearingAidProgram? model) =>
        model is null ? null : new WatchHearingAidProgram(
                id: model.Id,
                name: model.Name,
                programCategory: model.ProgramCategory,
                isBoostable: model.IsBoostable,
                isTinnitus: model.IsTinnitus,
                presence: model.ProgramPresence,
                supportsRemoteMic: IsRemoteMicSupported(model));

    /// <summary>
    /// Both conditions must hold. Because the manager is asked on each mapping, its answer at that
    /// moment is what gets recorded.
    /// </summary>
    private bool IsRemoteMicSupported(HearingAidProgram program)
    {
        return _remoteMicrophoneManager.IsSupported() && program.SupportsRemoteMic();
    }
}
