/*
 * Receives HAL detection callbacks for one upgrade session and passes them to the detect callbacks
 * facade. Each callback builds an invariant-culture log message, then goes through the base class
 * validation. The actual facade call is queued on the action queue. Conversion of HAL types to
 * business-logic types happens partly before queuing (detect state) and partly inside the queued
 * action (instruments).
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    internal class QueuedHalDetectionCallbacks : QueuedHalCallbacksBase, IDetectionCallbacks
    {
        private readonly IConverters converters;
        private readonly IDetectCallbacksFacade detectCallbacksFacade;

        public QueuedHalDetectionCallbacks(string hiUpgradeSessionId, string detectId, IHiUpgradeSessionStorage upgradeSessionStorage, IDetectCallbacksFacade detectCallbacksFacade, IActionQueue actionQueue, ILogging logger, IConverters converters) : base(hiUpgradeSessionId, detectId, upgradeSessionStorage, actionQueue, logger)
        {
            this.converters = converters;
            this.detectCallbacksFacade = detectCallbacksFacade;
        }

        public void DetectError(string sessionId, string errorId, string infoMessage)
        {
            // FormattableString.Invariant formats the message with the invariant culture, whatever
            // the current culture is.
            var message = FormattableString.Invariant($"HAL callback: event->{nameof(IDetectionCallbacks)}.{nameof(IDetectionCallbacks.DetectError)}, mediumConnectionId->{sessionId}, errorId->{errorId}, infoMessage->{infoMessage}");
            // Only the error id reaches the facade; the info message ends up only in the logged
            // text.
            EnsureMediumConnectionAndQueueAction(sessionId, message, () => detectCallbacksFacade.DetectError(errorId));
        }

        public void DetectStateChanged(string sessionId, DetectionState detectState)
        {
            DetectState detectStateBL;
            var detectStateString = detectState.ToString();

            // The HAL state is mapped to the business-logic enum by matching its name,
            // case-sensitively. A name with no match is logged and dropped before validation, so
            // nothing is queued and nothing throws.
            if (Enum.TryParse(detectStateString, false, out detectStateBL) == false)
            {
                Logger?.Error("{0} is not a member of the DetectionState enumeration.", detectStateString);
                return;
            }

            var message = FormattableString.Invariant($"HAL callback: event->{nameof(IDetectionCallbacks)}.{nameof(IDetectionCallbacks.DetectStateChanged)}, mediumConnectionId->{sessionId}, detectState->{detectState}");
            // The converted state is captured in the lambda, and the facade call runs when the
            // queue processes the action.
            EnsureMediumConnectionAndQueueAction(sessionId, message, () => detectCallbacksFacade?.DetectStatusChanged(detectStateBL));
        }

        public void InstrumentDetected(string sessionId, DetectedInstrumentBase instrument)
        {
            var message = FormattableString.Invariant($"HAL callback: event->{nameof(IDetectionCallbacks)}.{nameof(IDetectionCallbacks.InstrumentDetected)}, mediumConnectionId->{sessionId}");
            // The instrument is captured as given, so conversion happens only when the queued
            // action runs.
            EnsureMediumConnectionAndQueueAction(sessionId, message, () => InstrumentDetectedAction(instrument));
        }

        private void InstrumentDetectedAction(DetectedInstrumentBase instrument)
        {
            var businessLogicRepresentation = ConvertHalInstrumentToBlInstrument(instrument);
            // A null conversion result, such as for a null instrument, means the facade is not
            // called.
            if (businessLogicRepresentation != null)
            {
                detectCallbacksFacade.InstrumentDetected(businessLogicRepresentation);
            }
        }

        private InstrumentBase ConvertHalInstrumentToBlInstrument(DetectedInstrumentBase halInstrument)
        {
            // Known subtypes are checked in order and converted by the converters. A null
            // instrument is logged and returns null. Any other subtype becomes a bare
            // InstrumentBase carrying only its port.
            switch (halInstrument)
            {
                case DetectedInstrument detectedInstrument: return converters.ConvertToBusinessLogicRepresentationOfPhoenixInstrument(detectedInstrument);
                case DetectedPartialInstrument detectedPartial: return converters.ConvertToBusinessLogicRepresentationOfPartialInstrument(detectedPartial);
                case null: Logger?.Error("HIUpgradeManagerService: detected instrument equals null"); return null;
                default: return new InstrumentBase { Port = halInstrument.Port };
            }
        }
    }
}
