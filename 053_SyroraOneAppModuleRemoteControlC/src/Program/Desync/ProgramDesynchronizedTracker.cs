using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;

/// <summary>
/// Whether the two instruments run different programs. When they do, the side that did not change last is the
/// one to be put on the program of the side that changed last.
/// </summary>
internal sealed class ProgramDesynchronizedTracker : IProgramDesynchronizedTracker
{
    private readonly IProgramTracker _programTracker;

    public ProgramDesynchronizedTracker(IProgramTracker programTracker)
    {
        _programTracker = programTracker;
    }

    public IObservable<ProgramDesynchronizedState> ProgramStateObservable =>
        _programTracker.ProgramChangedObservable.Where(programs => programs != null).Select(ToState);

    private static ProgramDesynchronizedState ToState(ActivePrograms programs)
    {
        if (!programs.AreDesynchronized())
        {
            return new ProgramDesynchronizedState(SynchronizationState.Unknown, Side.All, null);
        }

        var changedLast = programs.LastUpdatedSide ?? Side.Left;
        var toSynchronize = changedLast == Side.Left ? Side.Right : Side.Left;
        return new ProgramDesynchronizedState(SynchronizationState.Desynchronized, toSynchronize, programs.GetBySide(changedLast).Id);
    }
}
