/*
 * Turns session-state changes into one shared stream of hearing-instrument change events: an
 * initial Connection, then NewPairing, NewFitting and Unpaired. Three detectors watch the
 * session-state tracker and are merged behind one published source, so every observer shares the
 * same upstream subscriptions. The pairing and fitting detectors compare the current value with
 * one persisted under a fixed key, and overwrite the stored value when it differs. Unpairing
 * deletes both stored values. Nothing flows until Start connects the published stream, and Dispose
 * ends that connection.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.ChangeDetection;

public sealed class HiChangeDetector : IHiChangeDetector, Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices.IAppReadyService
{
    /// <summary>
    /// Fixed repository keys; the migration workers write under the same values, so migrated data
    /// is what these detectors read first.
    /// </summary>
    private Guid PairingSessionId { get; } = Guid.Parse("2c8a8258-f217-4eda-b378-ec7c66358086");
    private Guid LastFittingDate { get; } = Guid.Parse("b5bd4e18-9c69-42b5-a2ba-fae39a4fd610");
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IAppLogger<HiChangeDetector> _logger;
    private readonly IConnectableObservable<HiChangeType> _hiChangeStream;
    private readonly IRepository<PairingSessionIdStoreable> _pairingSessionRepository;
    private readonly IRepository<LastFittingDateStoreable> _lastFittingDateRepository;
    private IDisposable? _subscription;

    public HiChangeDetector(
        ISessionStateTracker sessionStateTracker,
        IAppLogger<HiChangeDetector> logger,
        IRepository<PairingSessionIdStoreable> pairingSessionRepository,
        IRepository<LastFittingDateStoreable> lastFittingDateRepository)
    {
        _sessionStateTracker = sessionStateTracker;
        _logger = logger;
        _pairingSessionRepository = pairingSessionRepository;
        _lastFittingDateRepository = lastFittingDateRepository;

        // Publish makes the stream hot: Connection is emitted once at Connect, so only observers
        // subscribed before Start receive it.
        _hiChangeStream = Observable.Return(HiChangeType.Connection)
            .Merge(CreateNewPairingDetector())
            .Merge(CreateNewFittingDetector())
            .Merge(CreateUnpairingDetector())
            .Publish();
    }

    public InitializationOrder Order => InitializationOrder.RightAfterActionAppReady;

    public void Start()
    {
        // Observers registered before this call receive nothing until now; Dispose releases this
        // connection and does nothing if Start never ran.
        _subscription = _hiChangeStream.Connect();
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }

    public IDisposable Subscribe(IObserver<HiChangeType> observer)
    {
        return _hiChangeStream.Subscribe(observer);
    }

    private IObservable<HiChangeType> CreateNewPairingDetector()
    {
        // Each transition to ConnectedStatus yields one candidate id; only ids differing from the
        // stored one reach subscribers as NewPairing.
        return _sessionStateTracker.WhenStatusChangesTo<ConnectedStatus>()
              .Select(GetPairingIdentification)
              .SelectAsync(HasPairingSessionIdChanged)
              .Where(detected => detected)
              .Do(_ => _logger.Debug("New pairing has been detected"))
              .Select(_ => HiChangeType.NewPairing);
    }

    private static string GetPairingIdentification(ISessionState sessionState)
    {
        var group = sessionState.SelectedHearingInstruments;

        // A missing side becomes empty: only a left instrument with serial A1 gives "A1_", while
        // A1 and B2 give "A1_B2".
        return $"{group.Left?.GetSerialNumber()}_{group.Right?.GetSerialNumber()}";
    }

    private async Task<bool> HasPairingSessionIdChanged(string newPairingId)
    {
        var pairingSessionIdStoreable = await _pairingSessionRepository.GetAsync(PairingSessionId);
        var storedPairingId = pairingSessionIdStoreable?.PairingSessionId;

        // With nothing stored, or only whitespace, the id counts as changed, so the first
        // connection reports NewPairing and seeds the store.
        var hasPairingIdChanged = string.IsNullOrWhiteSpace(storedPairingId) || !storedPairingId.Equals(newPairingId);

        if (hasPairingIdChanged)
        {
            await _pairingSessionRepository.PutAsync(new PairingSessionIdStoreable(PairingSessionId, newPairingId));
        }

        return hasPairingIdChanged;
    }

    private IObservable<HiChangeType> CreateNewFittingDetector()
    {
        // DistinctUntilChanged drops reconnects reporting the same date, so the repository is only
        // consulted when the instrument's date changes.
        return _sessionStateTracker.WhenStatusChangesTo<ConnectedStatus>()
              .Select(GetFittingDate)
              .DistinctUntilChanged()
              .WithValue()
              .SelectAsync(HasFittingDateChanged)
              .Where(hasFittingDateChanged => hasFittingDateChanged)
              .Do(_ => _logger.Debug("New fitting has been detected"))
              .Select(_ => HiChangeType.NewFitting);
    }

    private static DateTime? GetFittingDate(ISessionState sessionState)
    {
        return sessionState.GetSingleSelectedInstrument()?.IdentificationData.LastFittingDate;
    }

    private async Task<bool> HasFittingDateChanged(DateTime newFittingDate)
    {
        LastFittingDateStoreable storeable = (await _lastFittingDateRepository.GetAsync(LastFittingDate)) ?? new LastFittingDateStoreable(LastFittingDate, null);

        var storedFittingDate = storeable.LastFittingDate;

        // Unlike pairing, a first-ever date is only recorded and reported as unchanged; the next
        // different date raises NewFitting.
        if (!storedFittingDate.HasValue)
        {
            await _lastFittingDateRepository.PutAsync(new LastFittingDateStoreable(LastFittingDate, newFittingDate));
            return false;
        }

        var hasFittingDateChanged = !storedFittingDate.Equals(newFittingDate);

        if (hasFittingDateChanged)
        {
            await _lastFittingDateRepository.PutAsync(new LastFittingDateStoreable(LastFittingDate, newFittingDate));
        }

        return hasFittingDateChanged;
    }

    /// <summary>
    /// Runs on unpairing so the next connection starts from an empty store: pairing then reports
    /// NewPairing, and fitting just seeds its date.
    /// </summary>
    private void DeleteSavedValues()
    {
        _pairingSessionRepository.DeleteAsync(PairingSessionId);
        _lastFittingDateRepository.DeleteAsync(LastFittingDate);
    }

    private IObservable<HiChangeType> CreateUnpairingDetector()
    {
        // Only initialized states count. After DistinctUntilChanged the flag alternates, so
        // consecutive pairs are either (true, false) or (false, true), and only the first clears
        // stored values and emits Unpaired.
        return _sessionStateTracker
              .Where(s => s.IsInitialized())
              .Select(s => s.SelectedHearingInstruments.HasAnyHi)
              .DistinctUntilChanged()
              .PairWithPrevious()
              .Where(state => state is (true, false))
              .Do(_ => DeleteSavedValues())
              .Select(_ => HiChangeType.Unpaired);
    }
}
