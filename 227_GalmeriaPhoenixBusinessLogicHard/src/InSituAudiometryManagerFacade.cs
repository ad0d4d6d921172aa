/*
 * Wraps the "ServiceWrapper" in-situ audiometry manager for the business layer. TryActivateAsync
 * stores the caller's callback facade and hands this object to the manager as its callbacks.
 * StatusChanged calls from the manager are therefore logged and then forwarded to the stored
 * facade. Activation and deactivation report cancellation as false. The tone and talk-over
 * commands start the manager's async calls without awaiting them.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Threading.Tasks;

    using Syrora.MpHal.MfDServiceManager;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.InSituAudiometry;
    using Galmeria.Phoenix.Composition;

    [Export(new[] { typeof(IInSituAudiometryManagerFacade) }, IsSingleton = true)]
    public class InSituAudiometryManagerFacade : IInSituAudiometryManagerFacade, IInSituAudiometryCallbacks, ILoggable
    {
        private readonly IInSituAudiometryManager inSituAudiometryManager;
        // One field on a singleton. Each TryActivateAsync overwrites it, so status changes for
        // every session and port go to the most recently supplied facade. It stays null until the
        // first activation.
        private IInSituAudiometryCallbackFacade BLCallbackFacade;
        // Returned when the noise level request is cancelled.
        private const double GetBackgroundNoiseLevelDefaultResult = -1;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public InSituAudiometryManagerFacade(
            [Instance("ServiceWrapper")] IInSituAudiometryManager inSituAudiometryManager,
            [Instance(IsOptional = true)] ILogging<InSituAudiometryManagerFacade> logging = null)
        {
            this.inSituAudiometryManager = inSituAudiometryManager;
            this.Logging = logging;
        }

        public async Task<bool> TryActivateAsync(string sessionId, string port, IInSituAudiometryCallbackFacade callbacks)
        {
            // Assigned before activation and kept even when activation is cancelled.
            this.BLCallbackFacade = callbacks;
            try
            {
                // Passes this rather than callbacks, so manager callbacks arrive at StatusChanged
                // below and are logged before forwarding.
                await this.inSituAudiometryManager.ActivateAsync(sessionId, port, this);
                return true;
            }
            catch (OperationCanceledException)
            {
                // Only OperationCanceledException, including its subclasses, becomes false. Any
                // other exception propagates to the caller.
                return false;
            }
        }

        public async Task<bool> TryDeactivateAsync(string sessionId, string port)
        {
            try
            {
                await this.inSituAudiometryManager.DeactivateAsync(sessionId, port);
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Legacy method
        /// </summary>
        public double GetBackgroundNoiseLevelLegacy(string sessionId, string port)
        {
            // .Result blocks the calling thread until the manager's task completes.
            try
            {
                // Note: This call DOES need to block... the whole expression actually resides on the synchronous side of the code.
                return this.inSituAudiometryManager
                           .GetBackgroundNoiseLevelAsync(sessionId, port)
                           .Result;
            }
            catch (OperationCanceledException)
            {
                return GetBackgroundNoiseLevelDefaultResult;
            }
        }

        public void StartPureTone(string sessionId, string port, double signalLevel, double frequency)
        {
            // The returned task is not awaited. The method returns once the call has started, and
            // the caller learns nothing of completion or failure. The other start and stop
            // commands below behave the same way.
            this.inSituAudiometryManager.StartPureToneAsync(sessionId, port, signalLevel, frequency);
        }

        public void StartPulsedTones(string sessionId, string port, double signalLevel, double frequency)
        {
            this.inSituAudiometryManager.StartPulsedTonesAsync(sessionId, port, signalLevel, frequency);
        }

        public void StartSinglePulsedTone(string sessionId, string port, double signalLevel, double frequency)
        {
            this.inSituAudiometryManager.StartSinglePulsedToneAsync(sessionId, port, signalLevel, frequency);
        }

        public void StopTones(string sessionId, string port)
        {
            this.inSituAudiometryManager.StopTonesAsync(sessionId, port);
        }

        public void StartTalkOver(string sessionId, string port)
        {
            this.inSituAudiometryManager.StartTalkOverAsync(sessionId, port);
        }

        public void StopTalkOver(string sessionId, string port)
        {
            this.inSituAudiometryManager.StopTalkOverAsync(sessionId, port);
        }

        // ---------------------------------------------
        // Implementation of lower level callbacks
        // Forward communication from HAL to BL layers
        // ---------------------------------------------
        public void StatusChanged(string sessionId, string port, Galmeria.Phoenix.BusinessLogic.InSituAudiometry.MeasurementStatus status)
        {
            // Invariant formatting keeps the logged status and ids independent of the current
            // culture.
            string hiaLayerTrace = FormattableString.Invariant(
                $"HAL callback: event->IInSituAudiometryCallbacks.{nameof(this.StatusChanged)}, mediumConnectionId->{sessionId}, port->{port}, status->{status}");
            this.Log().Info(hiaLayerTrace);

            this.BLCallbackFacade.StatusChanged(sessionId, port, status);
        }
    }
}
