/*
 * Receives notifications from the MfD service for the sound-environment feature and passes
 * feedback-path measurement updates to the analyzer callbacks. Activation changes and
 * communication errors are only logged, and the communication-error log goes through a
 * null-conditional logger. For the measurement-changed event, the handler reads the noise level
 * and the time left, maps the noise text to MeasurementNoiseLevel and converts the seconds to
 * milliseconds. It then calls MeasurementReceived with the session and port. Any failure while
 * doing this is logged and not rethrown, so the service side never sees an exception from this
 * handler.
 */
using System;

using Syrora.MpHal.MfDServiceManager;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.SoundEnvironmentUtlService;

/// <summary>
/// Represents an implementation of <see cref="IMfDServiceCallbacks"/> for the sound_environment_UTL service.
/// </summary>
[Export("SoundEnvironmentUtlServiceCallbacks", new[] { typeof(IMfDServiceCallbacks) }, IsSingleton = true)]
public class SoundEnvironmentUtlServiceCallbacks : IMfDServiceCallbacks, ILoggable
{
    // The analyzer callbacks are resolved lazily, when Value is first read inside the try block of
    // EventReceived. An error while resolving them is therefore caught and logged like any other
    // processing error.
    private readonly Lazy<IFeedbackPathAnalyzerMeasurementEngineCallbacks> feedbackPathAnalyzerMeasurementCallbacks;

    public ILogging Logging { get; }

    [ImportingConstructor]
    public SoundEnvironmentUtlServiceCallbacks(Lazy<IFeedbackPathAnalyzerMeasurementEngineCallbacks> feedbackPathAnalyzerMeasurementCallbacks, [Instance(IsOptional = true)] ILogging? logging = null)
    {
        Logging = logging;
        this.feedbackPathAnalyzerMeasurementCallbacks = feedbackPathAnalyzerMeasurementCallbacks;
    }

    /// <inheritdoc />
    public void ActivationStateChanged(string sessionId, string port, ActivationState activationState)
    {
        Logging?.Info($"ActivationStateChanged(sessionId: {sessionId}, port: {port}, activationState: {activationState}");
    }

    /// <inheritdoc />
    public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable)
    {
        Logging?.Error($"Communication error from MfDService: sessionId: {sessionId}, port: {port}, errorId: {errorId}, infoMessage: {infoMessage}, recoverable: {recoverable}");
    }

    /// <inheritdoc />
    public void EventReceived(string sessionId, string port, MfdServiceEvent notification)
    {
        // Only this event name is processed. Any other event name is logged as unhandled and
        // dropped.
        if (notification.Name == "sound_environment.fpa_measurement_changed")
        {
            try
            {
                // A missing key, a failed conversion or an unknown noise text throws here. The
                // catch block then logs it, and no measurement is forwarded.
                var noiseLevelValue = Convert.ToString(notification.Output["noise_level"]);
                var timeLeftInSeconds = Convert.ToUInt32(notification.Output["time_left_in_seconds"]);

                var noiseLevel = ConvertNoiseLevelValue(noiseLevelValue);
                // Seconds become milliseconds, for example time_left_in_seconds 5 gives 5000,
                // which is passed on as Convert.ToInt32(5000).
                var durationInMs = timeLeftInSeconds * 1000;

                feedbackPathAnalyzerMeasurementCallbacks.Value.MeasurementReceived(sessionId, port, noiseLevel, Convert.ToInt32(durationInMs));
            }
            catch (Exception ex)
            {
                this.Log().Error($"SessionId: {sessionId}, Port: {port} - Exception encountered when processing {notification.Name}." +
                                 $"\nException message - {ex.Message}");
            }
        }
        else
        {
            this.Log().Error($"{nameof(EventReceived)}: {notification.Name} not handled. Handling of {notification.Name} is not implemented.");
        }
    }

    // Maps the service's noise text to the enum. Only the two exact, case-sensitive strings are
    // accepted, and anything else, including null, throws ArgumentException into the caller's
    // catch.
    private MeasurementNoiseLevel ConvertNoiseLevelValue(string noiseLevelValue)
    {
        switch (noiseLevelValue)
        {
            case "NOISE_ACCEPTABLE":
                return MeasurementNoiseLevel.Acceptable;
            case "NOISE_TOO_HIGH":
                return MeasurementNoiseLevel.TooHigh;
            default:
                throw new ArgumentException($"{nameof(ConvertNoiseLevelValue)} - Unsupported noise level value - {noiseLevelValue}");
        }
    }
}
