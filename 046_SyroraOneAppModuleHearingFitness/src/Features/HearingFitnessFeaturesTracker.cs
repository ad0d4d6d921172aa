/*
 * Publishes which hearing fitness features the connected instruments support. It derives them from
 * session state and persists them to a repository. The constructor builds one published pipeline,
 * and observers can attach through Subscribe at any time. Nothing flows until Start connects the
 * pipeline, and Dispose tears that connection down. Non-null session states are evaluated and
 * written to storage, null states are answered from storage, and a missing stored value becomes a
 * default with wear time unsupported.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Core.Features;

internal sealed class HearingFitnessFeaturesTracker : IAppStartService, IHearingFitnessFeaturesTracker
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IRepository<HearingFitnessSupportedFeatures> _repository;
    private readonly IAppLogger<HearingFitnessFeaturesTracker> _logger;
    /// <summary>
    /// Publish shares a single pipeline among all observers. It stays silent until Start connects
    /// it.
    /// </summary>
    private readonly IConnectableObservable<HearingFitnessSupportedFeatures> _connectable;
    /// <summary>
    /// Set by Start and null before that, so Dispose before Start does nothing.
    /// </summary>
    private IDisposable? _connection;

    public HearingFitnessFeaturesTracker(
        ISessionStateTracker sessionStateTracker,
        IRepository<HearingFitnessSupportedFeatures> repository,
        IAppLogger<HearingFitnessFeaturesTracker> logger)
    {
        _sessionStateTracker = sessionStateTracker;
        _repository = repository;
        _logger = logger;
        _connectable = CreateFeaturesObservable();
    }

    public void Start()
    {
        // Publish does not replay, so observers attaching after this call miss values that were
        // already emitted.
        _connection = _connectable.Connect();
    }

    public void Dispose()
    {
        _connection?.Dispose();
    }

    public IDisposable Subscribe(IObserver<HearingFitnessSupportedFeatures> observer)
    {
        return _connectable.Subscribe(observer);
    }

    public void MeasurementDataPresented() => _logger.Information("Hearing Fitness wear time data presented", Array.Empty<object>(), nameof(MeasurementDataPresented));

    public void LearnMorePresented() => _logger.Information("Hearing Fitness learn more presented", Array.Empty<object>(), nameof(LearnMorePresented));

    private IConnectableObservable<HearingFitnessSupportedFeatures> CreateFeaturesObservable()
    {
        // Replay(1) lets the pairwise stream and the main stream share one upstream subscription,
        // and it hands the latest state to both; RefCount connects it with its first subscriber.
        var sharedSessionStateObservable = _sessionStateTracker.AsObservable().Replay(1).RefCount();
        // Pairwise emits (previous, current) pairs. Pairs passing DetectChangeTo<ActivatedStatus>
        // feed their newer state back into the main stream.
        var sateChanges = sharedSessionStateObservable.Pairwise();

        // A non-null state is evaluated and stored, while a null state is read from storage and
        // never written. Either way the result is logged.
        async Task<HearingFitnessSupportedFeatures> FeaturesFactory(ISessionState? state)
        {
            // A storage read can yield null when nothing was stored. That null is replaced by the
            // default after Concat.
            var features = state != null ? EvaluateFeatureSupport(state) : await GetFeaturesFromStorage();
            // What the instruments support is kept for the wear time queries, which read it from storage.
            if (state != null) await _repository.PutAsync(features);
            LogSupportedFeatures(features);
            return features;
        }

        // Serves the branch that watches the tracker for null states through its own subscription;
        // it only reads.
        async Task<HearingFitnessSupportedFeatures> FeaturesFactoryFromStorage()
        {
            var features = await GetFeaturesFromStorage();
            LogSupportedFeatures(features);
            return features;
        }

        // Each Select produces one Task per state, and Concat awaits them one at a time in arrival
        // order. A slow repository read therefore cannot let an older result overtake a newer one.
        var observable = sharedSessionStateObservable
            .Merge(sateChanges
                .Where(s => s.DetectChangeTo<ActivatedStatus>())
                .Select(s => s.Item2))
            .DistinctUntilChanged()
            .Select(FeaturesFactory)
            .Merge(_sessionStateTracker
                .AsObservable()
                .Where(state => state is null)
                .Select(_ => FeaturesFactoryFromStorage()))
            .Concat()
            .Select(value => value ?? new HearingFitnessSupportedFeatures(false, null, null))
            .Publish();
        return observable;
    }

    private static HearingFitnessSupportedFeatures EvaluateFeatureSupport(ISessionState sessionState)
    {
        // The left side's status wins. The right side is used only when the left is not an
        // ActivatedStatus, and with neither, support becomes false.
        var activatedStatus = sessionState.LeftConnectionStatus as ActivatedStatus 
                              ?? sessionState.RightConnectionStatus as ActivatedStatus;
        // Wear time is supported when any compatible service is HiLogsServiceV2V0 or
        // HiLogsServiceV2V1. A null service list yields null, which also ends up as false.
        var isWearingTimeSupported = activatedStatus?.CompatibleServices?
            .Any(x => x is HiLogsServiceV2V0 or HiLogsServiceV2V1);
        // A side with no selected instrument gets a null serial number.
        var leftSerialNumber = sessionState.SelectedHearingInstruments.Left?.IdentificationData.SerialNumber;
        var rightSerialNumber = sessionState.SelectedHearingInstruments.Right?.IdentificationData.SerialNumber;
        return new HearingFitnessSupportedFeatures(isWearingTimeSupported ?? false, leftSerialNumber,
            rightSerialNumber);
    }

    private void LogSupportedFeatures(HearingFitnessSupportedFeatures? f)
    {
        var callSource = nameof(CreateFeaturesObservable);
        // Only the wear-time flag is logged, as false when the features are null.
        _logger.Information("Supported Hearing Fitness features - WearTime: {IsWearingTimeSupported}", new object[] { f?.IsWearingTimeSupported ?? false }, callSource);
    }

    /// <summary>
    /// Always reads the single entry stored under the fixed HearingFitnessSupportedFeatures.Id.
    /// </summary>
    private Task<HearingFitnessSupportedFeatures?> GetFeaturesFromStorage() => _repository.GetAsync(HearingFitnessSupportedFeatures.Id);
}
