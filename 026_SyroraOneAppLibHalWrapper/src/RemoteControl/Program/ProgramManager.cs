/*
 * Tracks which hearing-aid program is active on each side, and the merged list of available
 * programs, and exposes both as replaying observable streams. Program selections come as
 * SelectedProgramEvent from the event notifier or from internal refreshes. They are dropped for
 * sides whose session status is not activated, and Scan folds the rest into per-side state,
 * clearing a side when it leaves the activated status. That state is combined with the latest
 * program list to turn program ids into program objects, so nothing is emitted until a list has
 * been published. Refresh and SetProgramAsync run HAL commands and push their results into the
 * same internal subjects.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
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


namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;

public sealed class ProgramManager : IProgramManager, IRefreshProgramManager
{
    // Program state along with update side
    private sealed record ProgramState(
        HiData<int?> ProgramData,
        Side LastUpdatedSide
    );

    private readonly IHiCommandExecutor _commandExecutor;
    private readonly IHiEventNotifier _eventNotifier;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IAppLogger<ProgramManager> _logger;

    public IObservable<ActivePrograms> ProgramStream { get; }

    /// <summary>
    /// Set by a Do step inside ProgramStream, so it only changes while that stream has been
    /// connected by a subscriber.
    /// </summary>
    public ActivePrograms CurrentProgram { get; private set; } = ActivePrograms.None;

    public IObservable<IReadOnlyList<HearingAidProgram>> ProgramListStream { get; }

    // Changes to the currently active program
    private readonly Subject<SelectedProgramEvent> _programChangeTrigger = new();

    // Changes to the programList
    private readonly Subject<IReadOnlyList<HearingAidProgram>> _programListChangeTrigger = new();

    /// <summary>
    /// Like CurrentProgram, this only changes once ProgramStream or ProgramListStream is connected,
    /// because RefreshProgramList publishes into a plain Subject.
    /// </summary>
    public IReadOnlyList<HearingAidProgram> CurrentProgramList { get; private set; } = new List<HearingAidProgram>();

    public ProgramManager(IHiCommandExecutor commandExecutor, IHiEventNotifier eventNotifier,
        ISessionStateTracker sessionStateTracker, IAppLogger<ProgramManager> logger)
    {
        _commandExecutor = commandExecutor;
        _eventNotifier = eventNotifier;
        _sessionStateTracker = sessionStateTracker;
        _logger = logger;

        // Carries events for both sides. The Where step reads the session state at the moment each
        // event arrives. Each event becomes a reducer function, so Scan can apply selections and
        // disconnects the same way.
        var onUpdateLeft = eventNotifier
            .OfType<SelectedProgramEvent>()
            .Merge(_programChangeTrigger)
            .Where(ev => CanUpdateProgram(_sessionStateTracker.CurrentState, ev.Side))
            .Select(newProgram => (Func<ProgramState, ProgramState>)((ProgramState vmm) => UpdateProgramStateWithEvent(vmm, newProgram)));

        var onDisconnectLeft = GetOnHiNotActiveStream(Side.Left);
        var onDisconnectRight = GetOnHiNotActiveStream(Side.Right);

        // The seed has both sides null and side Unknown. CombineLatest emits only after a program
        // list has been published after subscription, since the list subject keeps no value.
        // Replay(1).AutoConnect connects on the first subscriber and hands late subscribers the
        // last value.
        ProgramStream = Observable.Merge(onUpdateLeft, onDisconnectLeft, onDisconnectRight)
            .Scan(new ProgramState(new HiData<int?>(null, null), Side.Unknown),
                (state, updateFunc) => updateFunc.Invoke(state))
            .CombineLatest(_programListChangeTrigger)
            .Select(RetrieveActivePrograms)
            .DistinctUntilChanged()
            .Do(programState => { CurrentProgram = programState; })
            .Do(programs =>
                logger.Debug("Active programs changed to: {@programs}", programs))
            .Replay(1)
            .AutoConnect();

        // The first subscriber starts listening for AvailableProgramsEvent, which triggers list
        // refreshes.
        ProgramListStream = Observable.Create<IReadOnlyList<HearingAidProgram>>(ListenToProgramListChange)
            .Do(programList => { CurrentProgramList = programList; })
            .Do(programs =>
                logger.Debug("Program list changed to: {@programs}", programs))
            .Replay(1)
            .AutoConnect();
    }

    public async Task<bool> SetProgramAsync(HearingAidProgram program)
    {
        var setProgramResult =
            await _commandExecutor.ExecuteAsync<ISetProgramCommand, HearingAidProgram>(program);

        // Only an explicit Failure returns false; every other result type counts as success.
        if (setProgramResult.ResultType == ResultType.Failure)
        {
            return false;
        }

        // PCO sets both sides to the same program, but program callbacks are only sent for the connected sides
        // so we retrigger the program callback here for the sides that the PCO merges.
        if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() ==
            HearingAidProtocol.PrimaryCommunicationOverlay)
        {
            // The same id is pushed for both sides. Each event still passes the activated-status
            // filter, so a side that is not activated keeps its state.
            TriggerProgramRefresh(program.Id, program.Id);
        }

        return true;
    }

    public async Task Refresh()
    {
        // Under PCO the list is fetched first, then the current program, one after the other.
        // Otherwise both commands run at once. CombineLatest combines the results in either
        // arrival order.
        if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() ==
            HearingAidProtocol.PrimaryCommunicationOverlay)
        {
            await RefreshProgramList();
            await RefreshCurrentProgram();
        }
        else
        {
            await Task.WhenAll(RefreshProgramList(), RefreshCurrentProgram());
        }
    }

    private static ActivePrograms RetrieveActivePrograms((ProgramState, IReadOnlyList<HearingAidProgram>) data)
    {
        // A null id or an id missing from the list gives the default value for that side.
        var leftProgram = data.Item2.FirstOrDefault(p => p.Id == data.Item1.ProgramData.Left);
        var rightProgram = data.Item2.FirstOrDefault(p => p.Id == data.Item1.ProgramData.Right);

        return new(leftProgram, rightProgram, data.Item1.LastUpdatedSide);
    }

    private async Task RefreshCurrentProgram()
    {
        var programNamesResult =
            await _commandExecutor.ExecuteAsync<IGetProgramsStateCommand, Unit, HiData<HalSelectedProgram>>(Unit
                .Default);

        // On failure or a null result nothing is published, and the previous programs stay in
        // place.
        if (programNamesResult is
            {
                ResultType: ResultType.Success,
                Result: { } programData
            })
        {
            TriggerProgramRefresh(programData.Left?.ProgramId, programData.Right?.ProgramId);
        }
    }

    private async Task RefreshProgramList()
    {
        var programsListResult =
            await _commandExecutor.ExecuteAsync<IGetProgramsCommand, Unit, HiData<IReadOnlyList<HearingAidProgram>>>(
                Unit.Default);

        if (programsListResult is
            {
                ResultType: ResultType.Success,
                Result: { } programsList
            })
        {
            // Union drops equal entries, and the first grouping keeps one entry per id and name
            // pair. The second grouping joins different names for one id. For example, left (1,
            // "A") and right (1, "B") become id 1 "A / B" with presence Both. The other attributes
            // come from the first entry in the group, which is the left one when both sides list
            // the id.
            var combined = programsList.Left.Union(programsList.Right)
                .GroupBy(p => new { p.Id, p.Name })
                .Select(v => v.First())
                .GroupBy(p => p.Id)
                .Select(p => new HearingAidProgram(p.Key,
                    string.Join(" / ", p.Select(v => v.Name)),
                    p.First().ProgramCategory,
                    p.First().IsBoostable,
                    p.First().IsTinnitus,
                    p.First().IsMicInput,
                    CalculateProgramPresence(p.Key, programsList.Left, programsList.Right)));

            // The one subject feeds both ProgramStream, through CombineLatest, and
            // ProgramListStream.
            _programListChangeTrigger.OnNext(combined.ToList());
        }
    }

    private void TriggerProgramRefresh(int? leftProgramId, int? rightProgramId)
    {
        // A null id is skipped, so that side keeps its previous program instead of being
        // deselected.
        if (leftProgramId is not null)
        {
            _programChangeTrigger.OnNext(new SelectedProgramEvent(Side.Left, leftProgramId));
        }

        if (rightProgramId is not null)
        {
            _programChangeTrigger.OnNext(new SelectedProgramEvent(Side.Right, rightProgramId));
        }
    }

    private static ProgramPresence CalculateProgramPresence(int programId,
        IReadOnlyList<HearingAidProgram> leftPrograms,
        IReadOnlyList<HearingAidProgram> rightPrograms)
    {
        var isAvailableOnLeft = leftPrograms.Any(z => z.Id == programId);
        var isAvailableOnRight = rightPrograms.Any(z => z.Id == programId);


        // Every id passed in here comes from one of the two lists, so returning Right means the
        // program is only on the right side.
        if (isAvailableOnLeft && isAvailableOnRight)
        {
            return ProgramPresence.Both;
        }

        if (!isAvailableOnLeft)
        {
            return ProgramPresence.Right;
        }

        return ProgramPresence.Left;
    }

    private IDisposable ListenToProgramListChange(IObserver<IReadOnlyList<HearingAidProgram>> observer)
    {
        // Each AvailableProgramsEvent re-runs RefreshProgramList. Disposing the returned object
        // ends both this listener and the forwarding to the observer.
        var refreshSubscription = _eventNotifier
            .OfType<AvailableProgramsEvent>()
            .DoAsync(_ => RefreshProgramList())
            .Subscribe();

        var changeSubscription = _programListChangeTrigger.Subscribe(observer);

        return Disposable.Create(() =>
        {
            refreshSubscription.Dispose();
            changeSubscription.Dispose();
        });
    }

    private IObservable<Func<ProgramState, ProgramState>> GetOnHiNotActiveStream(Side side)
    {
        // DistinctUntilChanged together with Where emits only when the side moves into a
        // non-activated status, or on the first state if it starts that way. It does not emit on
        // every session update.
        return _sessionStateTracker
            .Select(s => !CanUpdateProgram(s, side))
            .DistinctUntilChanged()
            .Where(isDisconnected => isDisconnected)
            .Select(_ => (Func<ProgramState, ProgramState>)((ProgramState vmm) => UpdateProgramStateWithDisconnected(vmm, side)));
    }

    private ProgramState UpdateProgramStateWithEvent(ProgramState state, SelectedProgramEvent newProgram)
    {
        // For example, with the state at Left and the event (Right, null), the side stays Left
        // while the right program is cleared.
        var lastUpdatedSide = newProgram.ProgramId == null ? state.LastUpdatedSide : newProgram.Side; // Keep side on deselect
        // Any side other than Left, including Unknown, writes the right slot.
        return newProgram.Side != Side.Left
            ? new(state.ProgramData with { Right = newProgram.ProgramId }, lastUpdatedSide)
            : new(state.ProgramData with { Left = newProgram.ProgramId }, lastUpdatedSide);
    }

    private ProgramState UpdateProgramStateWithDisconnected(ProgramState state, Side side)
    {
        // LastUpdatedSide is kept. Any non-Left side clears the right slot.
        return side == Side.Left
            ? state with { ProgramData = state.ProgramData with { Left = null } }
            : state with { ProgramData = state.ProgramData with { Right = null } };
    }


    private static bool CanUpdateProgram(ISessionState state, Side side)
    {
        // Only the exact ActivatedStatus allows updates. Every other status both blocks selections
        // and counts as a disconnect in GetOnHiNotActiveStream.
        return state.GetStatusForSide(side).IsStatusExactly<ActivatedStatus>();
    }
}
