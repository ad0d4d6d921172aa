/*
 * Starts and stops the feedback-path measurement for one session and side by forwarding named
 * method calls to the MfD service manager. Every call carries the sound-environment feature
 * context and the callbacks instance registered under "SoundEnvironmentUtlServiceCallbacks", and
 * that instance receives the resulting events. Start subscribes to the measurement-changed event
 * before it asks for the measurement to begin. Stop unsubscribes before it asks for the
 * measurement to end. Subscribe and unsubscribe requests are checked against a fixed allow-list of
 * event names.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.SoundEnvironmentUtlService;

[Export(new[] { typeof(ISoundEnvironmentUtlService) }, IsSingleton = true)]
internal sealed class SoundEnvironmentUtlService : ISoundEnvironmentUtlService, ILoggable
{
    // Every manager call below passes this same context, so all requests are scoped to the
    // sound-environment feature.
    private readonly MfDServiceFeatureContext mfDServiceFeatureContext = MfDServiceFeatureContext.SoundEnvironment;

    private readonly IPhoenixMfDServiceManager mfDServiceManager;
    private readonly IMfDServiceCallbacks mfDServiceCallbacks;
    // Allow-list checked by the subscribe and unsubscribe helpers. It holds the single event name
    // that the public methods pass.
    private readonly string[] eventsForSubscription;

    /// <inheritdoc/>
    public ILogging Logging { get; }

    [ImportingConstructor]
    public SoundEnvironmentUtlService(IPhoenixMfDServiceManager mfDServiceManager, [Instance("SoundEnvironmentUtlServiceCallbacks")] IMfDServiceCallbacks mfDServiceCallbacks, ILogging<SoundEnvironmentUtlService> logging)
    {
        this.mfDServiceManager = mfDServiceManager;
        this.mfDServiceCallbacks = mfDServiceCallbacks;
        eventsForSubscription = new string[] { "sound_environment.fpa_measurement_changed" };
        Logging = logging;
    }

    public async Task StartFpaMeasurementAsync(MediumConnectionSession mediumConnectionSession, StrictSide side)
    {
        // The subscription is registered before the start call is issued, so the callbacks are
        // attached when the measurement begins.
        await SubscribeToEventAsync(mediumConnectionSession, side, "sound_environment.fpa_measurement_changed").ConfigureAwait(false);

        await mfDServiceManager.ExecuteMethodAsync(mfDServiceFeatureContext, "sound_environment.start_fpa_measurement", mediumConnectionSession, side, mfDServiceCallbacks).ConfigureAwait(false);
    }

    public async Task StopFpaMeasurementAsync(MediumConnectionSession mediumConnectionSession, StrictSide side)
    {
        // Unsubscribing comes first, so no further change events are routed to the callbacks while
        // the stop request is in flight.
        await UnsubscribeFromEventAsync(mediumConnectionSession, side, "sound_environment.fpa_measurement_changed").ConfigureAwait(false);

        await mfDServiceManager.ExecuteMethodAsync(mfDServiceFeatureContext, "sound_environment.stop_fpa_measurement", mediumConnectionSession, side, mfDServiceCallbacks).ConfigureAwait(false);
    }

    // Drops the event subscription without sending the stop-measurement call, so the measurement
    // itself is not told to stop.
    public async Task UnsubscribeFromFpaEvents(MediumConnectionSession mediumConnectionSession, StrictSide side)
    {
        await UnsubscribeFromEventAsync(mediumConnectionSession, side, "sound_environment.fpa_measurement_changed").ConfigureAwait(false);
    }

    private async Task SubscribeToEventAsync(MediumConnectionSession mediumConnectionSession, StrictSide side, string eventPath)
    {
        // An event name outside the allow-list is logged and the method returns normally. The
        // caller's await completes without an exception, and nothing is subscribed.
        if (!eventsForSubscription.Contains(eventPath))
        {
            this.Log().Error($"{nameof(SubscribeToEventAsync)} unsuccessful - {nameof(SoundEnvironmentUtlService)} does not support subscriptions to \"{eventPath}\" event.");
            return;
        }

        await mfDServiceManager.SubscribeAsync(mfDServiceFeatureContext, eventPath, mediumConnectionSession, side, mfDServiceCallbacks).ConfigureAwait(false);
    }

    private async Task UnsubscribeFromEventAsync(MediumConnectionSession mediumConnectionSession, StrictSide side, string eventPath)
    {
        // This is the same allow-list guard as the subscribe path. An unknown name logs and
        // returns without calling the manager.
        if (!eventsForSubscription.Contains(eventPath))
        {
            this.Log().Error($"{nameof(UnsubscribeFromEventAsync)} unsuccessful - {nameof(SoundEnvironmentUtlService)} does not support subscriptions to \"{eventPath}\" event.");
            return;
        }

        // Unlike SubscribeAsync, this call takes no callbacks argument.
        await mfDServiceManager.UnsubscribeAsync(mfDServiceFeatureContext, eventPath, mediumConnectionSession, side).ConfigureAwait(false);
    }
}
