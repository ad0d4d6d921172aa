/*
 * Drives in-situ audiometry for one session and port. Each public call logs, then forwards to the
 * current State object. When an activate, deactivate or talk-over call succeeds, the controller
 * replaces State with the next state and posts a status change to the callback handler. Each new
 * state is built from the previous one, so the saved original program and mute state carry
 * through. Any OperationCanceledException from a state call moves the machine into the faulted
 * state, where only deactivation is accepted. Other exceptions are logged and rethrown, and State
 * stays as it was.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.InSituAudiometryManager;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;

namespace Syrora.MpHal.InSituAudiometryManager
{
    /// <summary>
    /// The <see cref="InSituController"/> class implements the state machine which is used to expose the behavior of the Measurement class.
    /// </summary>
    internal class InSituController : IInSituController
    {
        private readonly string sessionId;
        private readonly string port;

        private readonly ILogger logger;

        /// <summary>
        /// Required, because every successful transition reports through it; the constructor
        /// rejects null.
        /// </summary>
        private readonly IInSituEventCallbackHandler inSituEventCallbackHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="InSituController"/> class.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="port">The port.</param>
        /// <param name="workflowProcessor">The workflow processor.</param>
        /// <param name="chipService">The chip service.</param>
        /// <param name="inSituEventCallbackHandler">The callback handler to send state events on.</param>
        /// <param name="loggerProvider">The logger provider (optional).</param>
        public InSituController(
            string sessionId, 
            string port,
            IWorkflowProcessor workflowProcessor,
            IChipService chipService, 
            IInSituEventCallbackHandler inSituEventCallbackHandler,
            ILoggerProvider loggerProvider)
        {
            this.sessionId = sessionId;
            this.port = port;

            // The logger is optional: a null provider leaves it null, and every log call is
            // skipped through the null-conditional operator.
            logger = loggerProvider?.GetLogger(this.GetType().ToString());
            this.inSituEventCallbackHandler = inSituEventCallbackHandler ?? throw new ArgumentNullException(nameof(inSituEventCallbackHandler));

            // The machine starts uninitialized; sessionId and port are not checked here, only
            // passed on to the state.
            State = new UnitializedInSituState(sessionId, port, workflowProcessor, chipService);
        }
        
        /// <summary>
        /// Replaced, never mutated, on each transition; only this class sets it.
        /// </summary>
        internal InSituStateBase State { get; private set; }

        public async Task ActivateAsync()
        {
            logger?.Debug("Activate in situ audiometry.");

            try
            {
                // The state does its work first, and only when that completes does State advance
                // and the Idle event go out, so a failed activation raises no status change.
                await State.ActivateAsync().ConfigureAwait(false);
                State = new ActivatedInSituState(State);

                inSituEventCallbackHandler.RaiseStatusChange(
                    MeasurementStatus.MeasurementIdle, 
                    sessionId, 
                    port);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is treated as unrecoverable: the faulted state is built from the
                // current one and is not logged.
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Activate in situ audiometry failed.", ex);
                // Other errors, such as the InvalidOperationException a state throws when it does
                // not allow activation, leave State unchanged.
                throw;
            }
        }

        public async Task DeactivateAsync()
        {
            logger?.Debug("Deactivate in situ audiometry.");

            try
            {
                await State.DeactivateAsync().ConfigureAwait(false);
                // For example, from the faulted state DeactivateAsync completes at once, so State
                // becomes deactivated and MeasurementCompleted is raised without any restore work.
                State = new DeactivatedInSituState(State);

                inSituEventCallbackHandler.RaiseStatusChange(
                    MeasurementStatus.MeasurementCompleted, 
                    sessionId, 
                    port);
            }
            catch (OperationCanceledException)
            {
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Deactivate in situ audiometry failed.", ex);
                throw;
            }
        }

        public Task<double> GetBackgroundNoiseLevelAsync()
        {
            logger?.Debug("Measure background noise level.");

            try
            {
                // Not awaited, so the try only catches exceptions thrown synchronously by the
                // state method, such as those from the faulted state or the base class's refusals.
                // Failures inside the returned task, such as a failing workflow call in the base
                // noise measurement, reach the caller without logging and without a move to the
                // faulted state.
                return State.GetBackgroundNoiseLevelAsync();
            }
            catch (OperationCanceledException)
            {
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Measure background noise level failed.", ex);
                throw;
            }
        }
        public Task StartPulsedTonesAsync(double signalLevel, double frequency)
        {
            logger?.Debug("Start pulsed tones.");

            try
            {
                // Same pass-through pattern as the noise call: State is unchanged on success, and
                // the state class decides what to do with the level and frequency.
                return State.StartPulsedTonesAsync(signalLevel, frequency);
            }
            catch (OperationCanceledException)
            {
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Start pulsed tones failed.", ex);
                throw;
            }
        }

        public Task StartSinglePulsedToneAsync(double signalLevel, double frequency)
        {
            logger?.Debug("Start single pulsed tone.");

            try
            {
                return State.StartSinglePulsedToneAsync(signalLevel, frequency);
            }
            catch (OperationCanceledException)
            {
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Start single pulsed tone failed.", ex);
                throw;
            }
        }

        public Task StartPureToneAsync(double signalLevel, double frequency)
        {
            logger?.Debug("Start pure tone.");

            try
            {
                return State.StartPureToneAsync(signalLevel, frequency);
            }
            catch (OperationCanceledException)
            {
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Start pure tone failed.", ex);
                throw;
            }
        }

        public Task StopTonesAsync()
        {
            logger?.Debug("Stop tones.");

            try
            {
                // Stopping tones only forwards to the state; State does not change.
                return State.StopTonesAsync();
            }
            catch (OperationCanceledException)
            {
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Stop tones failed.", ex);
                throw;
            }
        }

        public async Task StartTalkOverAsync()
        {
            logger?.Debug("Start talk over.");

            try
            {
                await State.StartTalkOverAsync().ConfigureAwait(false);
                // Talk-over is its own state and is reported as MeasurementInProgress.
                State = new TalkOverInSituState(State);

                inSituEventCallbackHandler.RaiseStatusChange(
                    MeasurementStatus.MeasurementInProgress, 
                    sessionId, 
                    port);
            }
            catch (OperationCanceledException)
            {
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Start talk over failed.", ex);
                throw;
            }
        }

        public async Task StopTalkOverAsync()
        {
            logger?.Debug("Stop talk over.");

            try
            {
                await State.StopTalkOverAsync().ConfigureAwait(false);
                // Ending talk-over returns to a fresh activated state and reports MeasurementIdle,
                // the same status as right after activation.
                State = new ActivatedInSituState(State);

                inSituEventCallbackHandler.RaiseStatusChange(
                    MeasurementStatus.MeasurementIdle, 
                    sessionId, 
                    port);
            }
            catch (OperationCanceledException)
            {
                State = new FaultedInSituState(State);
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Stop talk over failed.", ex);
                throw;
            }
        }
    }
}
