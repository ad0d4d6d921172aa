/*
 * Turns Fitting Engine callbacks into typed events on the injected IEventAggregator, so the rest
 * of the application reacts through events instead of through this callback interface. The
 * handlers follow one pattern. Each logs its own method name through LogEvent and builds one event
 * object from its arguments, then publishes that object. Building the event can mean deserializing
 * XML strings with Serialization.FromXmlString, parsing enum names with Enum.Parse, or copying
 * fields out of a nested data object. Apart from one null check on BleDeviceNameChanged, nothing
 * is validated first. A conversion that throws therefore stops the handler after the log line and
 * before anything is published. The aggregator and the logger are the only shared state. Both are
 * set once in the constructor, so the handlers do not depend on one another or on any call order.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// This class exposes the callback interface for the Fitting Engine.
    /// </summary>
    [Export("FittingEngineEventBrokerCallback", typeof(IFittingEngineEventBroker), IsSingleton = true)]
    public sealed class FittingEngineEventBrokerCallback : IFittingEngineEventBroker, ILoggable
    {
        /// <summary>
        /// Set only in the constructor and read by every handler. Nothing checks it for null, so a
        /// null aggregator would surface as a NullReferenceException at the first Publish, after
        /// that call's log line.
        /// </summary>
        private IEventAggregator aggregator = null;

        /// <summary>
        /// Holds the optional injected logger. The private setter means only the constructor
        /// assigns it, and it stays null when no logger is supplied.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// The logger parameter is optional and defaults to null, so the object can be built with
        /// only an aggregator.
        /// </summary>
        [ImportingConstructor]
        public FittingEngineEventBrokerCallback(IEventAggregator eventAggregator,
            [Instance(IsOptional = true)] ILogging<FittingEngineEventBrokerCallback> logger = null)
        {
            aggregator = eventAggregator;
            // The logger is received as the generic ILogging<FittingEngineEventBrokerCallback> but
            // stored in the non-generic ILogging property, which relies on the generic interface
            // being assignable to the plain one.
            Logging = logger;
        }

        /// <summary>
        /// This function is called whenever the SessionData object is changing (apparently at load).
        /// The application can now check the loadResult and act accordingly.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session ID of the session being loaded.</param>
        /// <param name="loadResult">Validation outcome.</param>
        /// <param name="info">Any extra info.</param>
        public void SessionDataLoaded(string fittingSessionId, string loadResult, string info)
        {
            // Logging runs before the enum parse below, so a bad loadResult still leaves a log
            // entry for this callback even though no event gets published.
            LogEvent();

            // Enum.Parse matches loadResult against the ValidationResult member names
            // case-sensitively. A name that is not a member throws ArgumentException, and null
            // throws ArgumentNullException. A numeric string such as "7" is accepted and cast even
            // when no member has that value. Info is passed through as the raw string.
            SessionDataLoadedEvent @event = new SessionDataLoadedEvent()
            {
                FittingSessionId = fittingSessionId,
                LoadResult = (ValidationResult)Enum.Parse(typeof(ValidationResult), loadResult),
                Info = info
            };

            // Publish is reached only after the whole object initializer has finished, so
            // subscribers never receive a partly filled event.
            aggregator.Publish(@event);
        }

        /// <summary>
        /// The success flag and the info text are forwarded unchanged; no parsing happens, so the
        /// event mirrors the arguments one to one.
        /// </summary>
        public void SessionSaved(string fittingSessionId, bool success, string info)
        {
            LogEvent();

            SessionSavedEvent savedEvent = new SessionSavedEvent()
            {
                FittingSessionId = fittingSessionId,
                Success = success,
                Info = info
            };

            aggregator.Publish(savedEvent);
        }

        /// <summary>
        /// This is the single-side form. The binaural handler below takes an array of sides and
        /// publishes a separate event type, rather than one of these events per side.
        /// </summary>
        public void SmartSpeakerModuleChanged(string fittingSessionId, StrictSide side)
        {
            LogEvent();

            SmartSpeakerModuleChangedEvent smartSpeakerModuleChanged = new SmartSpeakerModuleChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side
            };

            aggregator.Publish(smartSpeakerModuleChanged);
        }

        /// <summary>
        /// The sides array is placed on the event as received; nothing here checks it for null or
        /// for being empty.
        /// </summary>
        public void SmartSpeakerModuleChangedBinaural(string fittingSessionId, StrictSide[] sides)
        {
            LogEvent();

            SmartSpeakerModuleChangedBinauralEvent smartSpeakerModuleChangedBinaural = new SmartSpeakerModuleChangedBinauralEvent()
            {
                FittingSessionId = fittingSessionId,
                Sides = sides
            };

            aggregator.Publish(smartSpeakerModuleChangedBinaural);
        }

        /// <summary>
        /// requestId travels with the event so that a subscriber can pair this result with the
        /// selection request that caused it. SelectionChangeFailed carries the same kind of id for
        /// the failure case.
        /// </summary>
        public void SelectionChanged(string fittingSessionId, StrictSide[] sides, string requestId)
        {
            LogEvent();

            SelectionChangedEvent selectionChanged = new SelectionChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Sides = sides,
                RequestId = requestId
            };

            aggregator.Publish(selectionChanged);
        }

        /// <summary>
        /// This is the failure counterpart of SelectionChanged. No sides are reported, only the
        /// session id and the request id.
        /// </summary>
        public void SelectionChangeFailed(string fittingSessionId, string requestId)
        {
            LogEvent();

            SelectionChangeFailedEvent eventToSend = new SelectionChangeFailedEvent
            {
                FittingSessionId = fittingSessionId,
                RequestId = requestId
            };
            
            aggregator.Publish(eventToSend);
        }

        /// <summary>
        /// detectedInstrument arrives as XML and is deserialized into DetectInformation inside the
        /// initializer. If that throws, the handler has already logged but publishes nothing.
        /// </summary>
        public void InstrumentDetected(string fittingSessionId, string detectedInstrument)
        {
            LogEvent();

            InstrumentDetectedEvent iEvent = new InstrumentDetectedEvent()
            {
                FittingSessionId = fittingSessionId,
                DetectedInstrument = Serialization.FromXmlString<DetectInformation>(detectedInstrument)
            };

            aggregator.Publish(iEvent);
        }
        
        /// <summary>
        /// The auto-connect flag is forwarded as given, so subscribers can tell an auto-connect
        /// detection run from a plain one.
        /// </summary>
        public void DetectionCompleted(string fittingSessionId, bool wasDetectingWithAutoConnect)
        {
            LogEvent();

            DetectionCompletedEvent completedEvent = new DetectionCompletedEvent()
            {
                FittingSessionId = fittingSessionId,
                WasDetectingWithAutoConnect = wasDetectingWithAutoConnect
            };

            aggregator.Publish(completedEvent);
        }
        
        /// <summary>
        /// This follows the same flow as InstrumentDetected. The XML argument becomes a typed
        /// DetectSessionInfo on the event, and a deserialization failure stops the handler before
        /// Publish.
        /// </summary>
        public void DetectionStarted(string fittingSessionId, string detectionSessionInfo)
        {
            LogEvent();

            DetectionStartedEvent e = new DetectionStartedEvent()
            {
                FittingSessionId = fittingSessionId,
                DetectSessionInfo = Serialization.FromXmlString<DetectSessionInfo>(detectionSessionInfo)
            };

            aggregator.Publish(e);
        }

        /// <summary>
        /// The communication channel stays the plain string it arrives as. Unlike many string
        /// arguments in this class, it is not deserialized.
        /// </summary>
        public void PlayingSpottingBeepsCompleted(string fittingSessionId, string communicationChannel)
        {
            LogEvent();

            PlayingSpottingBeepsCompletedEvent playingSpottingBeepsCompleted = new PlayingSpottingBeepsCompletedEvent()
            {
                FittingSessionId = fittingSessionId,
                CommunicationChannel = communicationChannel
            };

            aggregator.Publish(playingSpottingBeepsCompleted);
        }


        /// <summary>
        /// Error details arrive as XML and become a CommunicationErrorInfo, so subscribers read
        /// structured fields instead of parsing the string themselves.
        /// </summary>
        public void CommunicationError(string fittingSessionId, string errorInfo)
        {
            LogEvent();

            CommunicationErrorEvent communicationError = new CommunicationErrorEvent()
            {
                FittingSessionId = fittingSessionId,
                ErrorInfo = Serialization.FromXmlString<CommunicationErrorInfo>(errorInfo)
            };

            aggregator.Publish(communicationError);
        }

        /// <summary>
        /// The trimmerPath array is passed straight through; nothing here inspects it, so null or
        /// empty arrays reach subscribers unchanged.
        /// </summary>
        public void TrimmerChanged(string fittingSessionId, string[] trimmerPath)
        {
            LogEvent();

            TrimmerChangedEvent trimmerChanged = new TrimmerChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                TrimmerPath = trimmerPath
            };

            aggregator.Publish(trimmerChanged);
        }

        /// <summary>
        /// The Sideable wrapper of changed curves is forwarded whole, without being unpacked per
        /// side.
        /// </summary>
        public void ResponseChanged(string fittingSessionId, Sideable<ChangedResponseCurve[]> changedCurves)
        {
            LogEvent();

            ResponseChangedEvent responseChanged = new ResponseChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                ChangedCurves = changedCurves
            };

            aggregator.Publish(responseChanged);
        }

        /// <summary>
        /// sides lists which sides changed. No check is made on it, so null or an empty array is
        /// forwarded as is.
        /// </summary>
        public void AudiogramChanged(string fittingSessionId, StrictSide[] sides)
        {
            LogEvent();

            AudiogramChangedEvent audiogramChanged = new AudiogramChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Sides = sides
            };

            aggregator.Publish(audiogramChanged);
        }

        /// <summary>
        /// remDataKind is forwarded next to the sides, so one event type covers every REM data kind
        /// rather than one event type per kind.
        /// </summary>
        public void RemDataChanged(string fittingSessionId, StrictSide[] sides, REMDataKind remDataKind)
        {
            LogEvent();

            RemDataChangedEvent remDataChanged = new RemDataChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Sides = sides,
                RemDataKind = remDataKind
            };

            aggregator.Publish(remDataChanged);
        }

        /// <summary>
        /// The info string is XML for the suggested cases and is deserialized into
        /// ReprescriptionCases. Only the deserialized object is placed on the event, not the
        /// original string.
        /// </summary>
        public void ReprescriptionSuggested(string fittingSessionId, string info)
        {
            LogEvent();

            ReprescriptionSuggestedEvent represcriptionSuggested = new ReprescriptionSuggestedEvent()
            {
                FittingSessionId = fittingSessionId,
                ReprescriptionCases = Serialization.FromXmlString<ReprescriptionCases>(info)
            };

            aggregator.Publish(represcriptionSuggested);
        }

        /// <summary>
        /// There is no payload beyond the session id; the event type alone identifies what
        /// happened.
        /// </summary>
        public void ReprescriptionSkippedDueToInSitu(string fittingSessionId)
        {
            LogEvent();

            ReprescriptionSkippedDueToInSituEvent represcriptionSkippedDueToInSituEvent = new ReprescriptionSkippedDueToInSituEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(represcriptionSkippedDueToInSituEvent);
        }

        /// <summary>
        /// The completion info is deserialized into a ReprescriptionCompletedResult. A
        /// deserialization failure leaves only the log entry, with no event.
        /// </summary>
        public void ReprescriptionCompleted(string fittingSessionId, string info)
        {
            LogEvent();

            ReprescriptionCompletedEvent represcriptionCompletedEvent = new ReprescriptionCompletedEvent()
            {
                FittingSessionId = fittingSessionId,
                CompletedResult = Serialization.FromXmlString<ReprescriptionCompletedResult>(info)
            };

            aggregator.Publish(represcriptionCompletedEvent);
        }

        /// <summary>
        /// This deserializes into a separate data object first, then copies six of its fields onto
        /// the event. Subscribers therefore get flat properties and never the data object itself.
        /// </summary>
        public void FirmwareUpgradeAvailabilityChanged(string fittingSessionId, StrictSide side, string firmwareUpgradeAvailabilityData)
        {
            LogEvent();

            // The type is spelled out in full, which keeps the reference unambiguous among the
            // several firmware upgrade namespaces imported above.
            Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.FirmwareUpgradeAvailabilityData packageAvailableData =
                Serialization.FromXmlString<Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.FirmwareUpgradeAvailabilityData>(firmwareUpgradeAvailabilityData);

            // If deserialization yielded null, the first property read in this initializer would
            // throw NullReferenceException, so nothing would be published.
            FirmwareUpgradeAvailabilityChangedEvent packageAvailableChanged = new FirmwareUpgradeAvailabilityChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                SerialNumber = packageAvailableData.SerialNumber,
                PackageAvailable = packageAvailableData.PackageAvailable,
                ReleaseNotes = packageAvailableData.ReleaseNotes,
                Version = packageAvailableData.Version,
                IsOfflineUpdate = packageAvailableData.IsOfflineUpdate,
                OneSideUpdatePossible = packageAvailableData.OneSideUpdatePossible
            };

            aggregator.Publish(packageAvailableChanged);
        }

        public void FirmwareUpgradePackageRemoved(string fittingSessionId, StrictSide side)
        {
            LogEvent();

            FirmwareUpgradePackageRemovedEvent firmwareUpgradePackageRemoved = new FirmwareUpgradePackageRemovedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side
            };

            aggregator.Publish(firmwareUpgradePackageRemoved);
        }

        public void PricePointsAvailabilityChanged(string fittingSessionId, StrictSide side, string pricePointsAvailabilityData)
        {
            LogEvent();
            // The availability data is deserialized once here. Result and the detail list are then
            // read from it while the event is built.
            var data = Serialization.FromXmlString<PricePointsAvailabilityData>(pricePointsAvailabilityData);
            // The null-conditional ?. turns a missing PricePointsDetails into a null PricePoints
            // instead of an exception. Each detail is copied field by field into a new
            // PricePointDetails, and ToArray runs the projection at once, so the event holds a
            // finished array rather than a deferred query. For example, two details give a
            // two-element array in the same order, and an empty list gives an empty array.
            var payload = new PricePointsAvailabilityChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                Result = data.Result,
                PricePoints = data.PricePointsDetails?.Select(ppd => new PricePointDetails()
                {
                    InternalInstrumentModel = ppd.InternalInstrumentModel,
                    SerialNumber = ppd.SerialNumber,
                    PackageAvailable = ppd.PackageAvailable,
                    OneSideUpdatePossible = ppd.OneSideUpdatePossible,
                    SoftwareRevisionString = ppd.SoftwareRevisionString
                }).ToArray()
            };

            aggregator.Publish(payload);
        }

        /// <summary>
        /// The result data is deserialized first, and only Success, InternalInstrumentModel and
        /// Result are copied onto the event, next to the session id and side.
        /// </summary>
        public void PricePointApplied(string fittingSessionId, StrictSide side, string resultData)
        {
            LogEvent();

            PricePointAppliedResultData pricePointAppliedResultData = Serialization.FromXmlString<PricePointAppliedResultData>(resultData);

            PricePointAppliedEvent eventData = new PricePointAppliedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                Success = pricePointAppliedResultData.Success,
                InternalInstrumentModel = pricePointAppliedResultData.InternalInstrumentModel,
                Result = pricePointAppliedResultData.Result
            };

            aggregator.Publish(eventData);
        }

        /// <summary>
        /// Only Result and Reason are taken from the deserialized TrialPeriodChangedData; they are
        /// the only values from it that reach the event.
        /// </summary>
        public void TrialPeriodChanged(string fittingSessionId, StrictSide side, string eventData)
        {
            LogEvent();

            TrialPeriodChangedData data = Serialization.FromXmlString<TrialPeriodChangedData>(eventData);

            TrialPeriodChangedEvent trialPeriodChangedEvent = new TrialPeriodChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                Result = data.Result,
                Reason = data.Reason,
            };

            aggregator.Publish(trialPeriodChangedEvent);
        }

        /// <summary>
        /// infoMessage is a plain string, not XML, and is forwarded without any parsing.
        /// </summary>
        public void HiStateUtlOperationFailed(string fittingSessionId, StrictSide side, string infoMessage)
        {
            LogEvent();

            HiStateUtlOperationFailedEvent eventToSend = new HiStateUtlOperationFailedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                InfoMessage = infoMessage
            };

            aggregator.Publish(eventToSend);
        }

        /// <summary>
        /// The event carries only the session id, so any changed fine-tuning values are not part of
        /// it.
        /// </summary>
        public void FineTuningAssistantDataChanged(string fittingSessionId)
        {
            LogEvent();

            FineTuningAssistantDataChangedEvent fineTuningAssistantChanged = new FineTuningAssistantDataChangedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(fineTuningAssistantChanged);
        }

        /// <summary>
        /// The changed questionnaire element is identified by its id only; no answer content is
        /// placed on the event.
        /// </summary>
        public void QuestionnaireChanged(string fittingSessionId, string questionnaireElementId)
        {
            LogEvent();

            QuestionnaireChangedEvent questionnaireChanged = new QuestionnaireChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                QuestionnaireElementId = questionnaireElementId
            };

            aggregator.Publish(questionnaireChanged);
        }

        /// <summary>
        /// The nullable threshold is forwarded as is, so a null value reaches subscribers as null,
        /// together with the modification date.
        /// </summary>
        public void AudibleContrastThresholdChanged(string fittingSessionId, double? value, DateTime modificationDate)
        {
            LogEvent();

            AudibleContrastThresholdChangedEvent audibleContrastThresholdChanged = new AudibleContrastThresholdChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Value = value,
                ModificationDate = modificationDate
            };

            aggregator.Publish(audibleContrastThresholdChanged);
        }

        /// <summary>
        /// The method arrives already typed as PersonalizationMethod, so no parsing step is needed
        /// before the event is built.
        /// </summary>
        public void PersonalizationMethodChanged(string fittingSessionId, PersonalizationMethod personalizationMethod)
        {
            LogEvent();

            PersonalizationMethodChangedEvent personalizationMethodChanged = new PersonalizationMethodChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                SelectedPersonalizationMethod = personalizationMethod
            };

            aggregator.Publish(personalizationMethodChanged);
        }

        /// <summary>
        /// Opening and closing the probe guide are reported as two separate event types, each
        /// carrying only the session id.
        /// </summary>
        public void ProbeGuideClosed(string fittingSessionId)
        {
            LogEvent();

            ProbeGuideClosedEvent probeGuideClosed = new ProbeGuideClosedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(probeGuideClosed);
        }

        public void ProbeGuideOpened(string fittingSessionId)
        {
            LogEvent();

            ProbeGuideOpenedEvent probeGuideOpened = new ProbeGuideOpenedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(probeGuideOpened);
        }

        /// <summary>
        /// The waiting flag is copied onto the event unchanged; this handler does not wait for
        /// anything itself.
        /// </summary>
        public void StopProbeGuideMeasurementStatusChanged(string fittingSessionId, bool waitingForOperationFinish)
        {
            LogEvent();

            StopProbeGuideMeasurementStatusChangedEvent stopProbeMeasurementEvent = new StopProbeGuideMeasurementStatusChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                WaitingForOperationFinish = waitingForOperationFinish
            };

            aggregator.Publish(stopProbeMeasurementEvent);
        }

        /// <summary>
        /// The per-side measuring flags stay wrapped in Sideable&lt;bool&gt; on the event rather
        /// than being split into one event per side.
        /// </summary>
        public void ProbeGuideMeasurementStatusChanged(string fittingSessionId, Sideable<bool> isMeasuring)
        {
            LogEvent();

            ProbeGuideMeasurementStatusChangedEvent probeGuideMeasurementStatusChangedEvent = new ProbeGuideMeasurementStatusChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                IsMeasuring = isMeasuring
            };

            aggregator.Publish(probeGuideMeasurementStatusChangedEvent);
        }
        /// <summary>
        /// The acoustics change is reported for one side at a time; PossibleAcousticOptionsChanged
        /// below uses the same shape with its own event type.
        /// </summary>
        public void AcousticsChanged(string fittingSessionId, StrictSide side)
        {
            LogEvent();

            AcousticsChangedEvent acousticsChangedEvent = new AcousticsChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side
            };

            aggregator.Publish(acousticsChangedEvent);
        }
        public void PossibleAcousticOptionsChanged(string fittingSessionId, StrictSide side)
        {
            LogEvent();

            PossibleAcousticOptionsChangedEvent possibleAcousticOptionsChangedEvent
                = new PossibleAcousticOptionsChangedEvent()
                {
                    FittingSessionId = fittingSessionId,
                    Side = side
                };

            aggregator.Publish(possibleAcousticOptionsChangedEvent);
        }

        /// <summary>
        /// The operation is nullable and forwarded as received, so a failure reported without an
        /// operation reaches subscribers as null.
        /// </summary>
        public void ProgramManagerOperationFailed(string fittingSessionId, ProgramManagerOperation? programManagerOperation)
        {
            LogEvent();

            ProgramManagerOperationFailedEvent programManagerOperationFailedEvent = new ProgramManagerOperationFailedEvent()
            {
                FittingSessionId = fittingSessionId,
                ProgramManagerOperation = programManagerOperation
            };

            aggregator.Publish(programManagerOperationFailedEvent);
        }

        /// <summary>
        /// This shares ProgramManagerStateChangedEvent with ActiveProgramChanged.
        /// IsActiveProgramChanged is set false here so that subscribers can tell a general state
        /// change from an active-program switch.
        /// </summary>
        public void ProgramManagerStateChanged(string fittingSessionId, ProgramManagerOperation? programManagerOperation)
        {
            LogEvent();

            ProgramManagerStateChangedEvent programManagerStateChanged = new ProgramManagerStateChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                IsActiveProgramChanged = false,
                ProgramManagerOperation = programManagerOperation
            };

            aggregator.Publish(programManagerStateChanged);
        }

        /// <summary>
        /// This publishes the same event type as ProgramManagerStateChanged, but with
        /// IsActiveProgramChanged true and no operation set. activeSlotId is received but not
        /// placed on the event.
        /// </summary>
        public void ActiveProgramChanged(string fittingSessionId, ProgramSlot activeSlotId)
        {
            LogEvent();

            ProgramManagerStateChangedEvent programManagerStateChanged = new ProgramManagerStateChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                IsActiveProgramChanged = true,
            };

            aggregator.Publish(programManagerStateChanged);
        }

        /// <summary>
        /// Only the session id is sent; the updated labels themselves are not part of the event.
        /// </summary>
        public void ProgramLabelsUpdated(string fittingSessionId)
        {
            LogEvent();

            ProgramLabelsUpdatedEvent programLabelsUpdated = new ProgramLabelsUpdatedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(programLabelsUpdated);
        }

        /// <summary>
        /// This function is called after a session data is copied - from a another session.
        /// </summary>
        /// <param name="sourceSessionId">The fitting session ID of the session being copied.</param>
        /// <param name="destinationSessionId">The fitting session ID of the new session.</param>
        public void SessionDataCopied(string sourceSessionId, string destinationSessionId)
        {
            LogEvent();

            // Only the destination id goes on the event, as FittingSessionId. sourceSessionId is
            // not forwarded, so subscribers see the copy as a change to the new session.
            SessionDataCopiedEvent savedEvent = new SessionDataCopiedEvent()
            {
                FittingSessionId = destinationSessionId
            };

            aggregator.Publish(savedEvent);
        }

        /// <summary>
        /// The session was closed.
        /// </summary>
        /// <param name="fittingSessionId">Identifier of the session that was closed.</param>
        public void SessionClosed(string fittingSessionId)
        {
            LogEvent();

            // Carries just the id of the closed session, with no further state.
            SessionClosedEvent closedEvent = new SessionClosedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(closedEvent);
        }

        /// <summary>
        /// The Disconnect process is started.
        /// </summary>
        public void DisconnectingStarted(string fittingSessionId, string connectInfo)
        {
            LogEvent();
            
            // connectInfo is XML for per-side connection data and is deserialized into
            // Sideable<ConnectInfo>. ConnectionStatusChanged uses the same shape, so both events
            // expose ConnectionInfo with one type.
            Sideable<ConnectInfo> connectResult = Serialization.FromXmlString<Sideable<ConnectInfo>>(connectInfo);

            DisconnectingStartedEvent disconnectingStartedEvent = new DisconnectingStartedEvent()
            {
                FittingSessionId = fittingSessionId,
                ConnectionInfo = connectResult
            };

            aggregator.Publish(disconnectingStartedEvent);
        }

        /// <summary>
        /// The status arrives as XML and is deserialized into EvtenoInfo inside the initializer, so
        /// a failure there stops the handler before Publish.
        /// </summary>
        public void EvtenoStatusChanged(string fittingSessionId, string evtenoInfo)
        {
            LogEvent();

            EvtenoStatusEvent evtenoStatusChangedEvent = new EvtenoStatusEvent()
            {
                FittingSessionId = fittingSessionId,
                EvtenoInfo = Serialization.FromXmlString<EvtenoInfo>(evtenoInfo)
            };

            aggregator.Publish(evtenoStatusChangedEvent);
        }

        public void ConnectionStatusChanged(string fittingSessionId, string connectionInfo)
        {
            LogEvent();

            // This reuses the Sideable<ConnectInfo> shape from DisconnectingStarted, deserialized
            // before the event is built.
            Sideable<ConnectInfo> connectionState = Serialization.FromXmlString<Sideable<ConnectInfo>>(connectionInfo);

            ConnectionStatusChangedEvent connectionStatusChanged = new ConnectionStatusChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                ConnectionInfo = connectionState
            };

            aggregator.Publish(connectionStatusChanged);
        }

        /// <summary>
        /// Only the session id is sent. Subscribers get no settings values from the event itself.
        /// </summary>
        public void InstrumentSettingsRequerySuggested(string fittingSessionId)
        {
            LogEvent();
            
            InstrumentSettingsRequerySuggestedEvent instrumentSettingsRequerySuggestedEvent = new InstrumentSettingsRequerySuggestedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(instrumentSettingsRequerySuggestedEvent);
        }

        /// <summary>
        /// Both name arrays travel in one event, so a single publish describes the undo and redo
        /// lists together. Neither array is checked for null.
        /// </summary>
        public void UndoRedoActionsChanged(string fittingSessionId, string[] undoActionNames, string[] redoActionNames)
        {
            LogEvent();
            
            UndoRedoActionsChangedEvent instrumentSettingsRequerySuggestedEvent = new UndoRedoActionsChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                UndoActionNames = undoActionNames,
                RedoActionNames = redoActionNames
            };

            aggregator.Publish(instrumentSettingsRequerySuggestedEvent);
        }

        /// <summary>
        /// Medium detection is reported through separate event types for start, for each detected
        /// medium, for completion, for abort and for error. This one carries only the session id.
        /// </summary>
        public void MediumDetectionStarted(string fittingSessionId)
        {
            LogEvent();

            MediumDetectionStartedEvent mediumDetectionStartedEvent = new MediumDetectionStartedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(mediumDetectionStartedEvent);
        }

        public void MediumDetected(string fittingSessionId, string programmingMediumDevice)
        {
            LogEvent();

            // The detected medium arrives as XML for a ProgrammingMediumDevice, the same type the
            // firmware upgrade handlers below deserialize.
            MediumDetectedEvent mediumDetectedEvent = new MediumDetectedEvent()
            {
                FittingSessionId = fittingSessionId,
                ProgrammingMediumDevice = Serialization.FromXmlString<ProgrammingMediumDevice>(programmingMediumDevice)
            };

            aggregator.Publish(mediumDetectedEvent);
        }

        public void MediumDetectionCompleted(string fittingSessionId)
        {
            LogEvent();

            MediumDetectionCompletedEvent mediumDetectionCompletedEvent = new MediumDetectionCompletedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(mediumDetectionCompletedEvent);
        }

        public void MediumDetectionAborted(string fittingSessionId)
        {
            LogEvent();

            MediumDetectionAbortedEvent mediumDetectionAbortedEvent = new MediumDetectionAbortedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(mediumDetectionAbortedEvent);
        }

        /// <summary>
        /// Start, progress and completion of a firmware upgrade all identify the medium by
        /// ProgrammingMediumDevice XML, which is deserialized separately in each call.
        /// </summary>
        public void UpgradeFirmwareStarted(string fittingSessionId, string programmingMediumDevice)
        {
            LogEvent();

            UpgradeFirmwareStartedEvent upgradeFirmwareStartedEvent = new UpgradeFirmwareStartedEvent()
            {
                FittingSessionId = fittingSessionId,
                ProgrammingMediumDevice = Serialization.FromXmlString<ProgrammingMediumDevice>(programmingMediumDevice)
            };

            aggregator.Publish(upgradeFirmwareStartedEvent);
        }

        /// <summary>
        /// progress is forwarded as the raw int; nothing here clamps it to a percentage range.
        /// </summary>
        public void UpgradeFirmwareProgress(string fittingSessionId, string programmingMediumDevice, int progress)
        {
            LogEvent();

            UpgradeFirmwareProgressEvent upgradeFirmwareProgressEvent = new UpgradeFirmwareProgressEvent()
            {
                FittingSessionId = fittingSessionId,
                ProgrammingMediumDevice = Serialization.FromXmlString<ProgrammingMediumDevice>(programmingMediumDevice),
                Progress = progress
            };

            aggregator.Publish(upgradeFirmwareProgressEvent);
        }

        /// <summary>
        /// The bool result is the outcome flag, published together with the deserialized device.
        /// </summary>
        public void UpgradeFirmwareCompleted(string fittingSessionId, string programmingMediumDevice, bool result)
        {
            LogEvent();

            UpgradeFirmwareCompletedEvent upgradeFirmwareCompletedEvent = new UpgradeFirmwareCompletedEvent()
            {
                FittingSessionId = fittingSessionId,
                ProgrammingMediumDevice = Serialization.FromXmlString<ProgrammingMediumDevice>(programmingMediumDevice),
                Result = result
            };

            aggregator.Publish(upgradeFirmwareCompletedEvent);
        }

        public void MediumDetectionError(string fittingSessionId, string mediumDetectionErrorInfo)
        {
            LogEvent();

            // The error details are XML deserialized into MediumDetectionErrorInfo and stored as
            // ErrorInfo.
            MediumDetectionErrorEvent mediumDetectionErrorEvent = new MediumDetectionErrorEvent()
            {
                FittingSessionId = fittingSessionId,
                ErrorInfo = Serialization.FromXmlString<MediumDetectionErrorInfo>(mediumDetectionErrorInfo)
            };

            aggregator.Publish(mediumDetectionErrorEvent);
        }

        /// <summary>
        /// The flag says whether a medium connection existed when the disconnect was reported. It
        /// is forwarded unchanged.
        /// </summary>
        public void MediumDisconnected(string fittingSessionId, bool mediumConnectionExisted)
        {
            LogEvent();

            MediumDisconnectedEvent mediumDisconnected = new MediumDisconnectedEvent()
            {
                FittingSessionId = fittingSessionId,
                MediumConnectionExisted = mediumConnectionExisted
            };

            aggregator.Publish(mediumDisconnected);
        }

        /// <summary>
        /// This is keyed by mediumSessionId rather than a fitting session id. The medium argument
        /// is XML deserialized into CommunicationMedium and stored under MediumName.
        /// </summary>
        public void CommunicationMediumSpeedChanged(string mediumSessionId, string medium, bool isHighSpeed)
        {
            LogEvent();

            CommunicationMediumSpeedChangedEvent communicationMediumSpeedChangedEvent = new CommunicationMediumSpeedChangedEvent()
            {
                MediumSessionId = mediumSessionId,
                MediumName = Serialization.FromXmlString<CommunicationMedium>(medium),
                IsHighSpeed = isHighSpeed
            };

            aggregator.Publish(communicationMediumSpeedChangedEvent);
        }
        /// <summary>
        /// The indicator id and the isVisual flag pass through unchanged; IndicatorDemoCompleted
        /// below mirrors this shape with its own event type.
        /// </summary>
        public void IndicatorDemoStarted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
        {
            LogEvent();
            IndicatorDemoStartedEvent payload = new IndicatorDemoStartedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                IndicatorId = indicatorId,
                IsVisual = isVisual
            };
            aggregator.Publish(payload);
        }
        public void IndicatorDemoCompleted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
        {
            LogEvent();
            IndicatorDemoCompletedEvent payload = new IndicatorDemoCompletedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                IndicatorId = indicatorId,
                IsVisual = isVisual
            };
            aggregator.Publish(payload);
        }

        /// <summary>
        /// The setting id and the selected value stay plain strings; they are not parsed or
        /// deserialized.
        /// </summary>
        public void SpokenNotificationSettingsChanged(string fittingSessionId, StrictSide side, string id, string selectedValue)
        {
            LogEvent();
            SpokenNotificationSettingsChangedEvent payload = new SpokenNotificationSettingsChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Id = id,
                Side = side,
                SelectedValue = selectedValue
            };

            aggregator.Publish(payload);
        }

        /// <summary>
        /// Only the session and side are sent; the updated notification data is not part of the
        /// event.
        /// </summary>
        public void SpokenNotificationDataUpdated(string fittingSessionId, StrictSide side)
        {
            LogEvent();

            SpokenNotificationDataUpdatedEvent payload = new SpokenNotificationDataUpdatedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side
            };

            aggregator.Publish(payload);
        }

        public void SpokenNotificationOperationFailed(string fittingSessionId, StrictSide side)
        {
            LogEvent();

            SpokenNotificationOperationFailedEvent payload = new SpokenNotificationOperationFailedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side
            };

            aggregator.Publish(payload);
        }

        /// <summary>
        /// The technical mode arrives already typed, so it is copied onto the event as Setting
        /// without parsing.
        /// </summary>
        public void TechnicalMeasurementWriteCompleted(string fittingSessionId, StrictSide side, TechnicalMode setting)
        {
            LogEvent();
            TechnicalMeasurementWriteCompletedEvent technicalMeasurementWriteCompletedEvent = new TechnicalMeasurementWriteCompletedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                Setting = setting
            };

            aggregator.Publish(technicalMeasurementWriteCompletedEvent);
        }

        /// <summary>
        /// errorInfo is kept as a plain string here, unlike CommunicationError, which deserializes
        /// its error details from XML.
        /// </summary>
        public void TechnicalMeasurementWriteFailure(string fittingSessionId, StrictSide side, string errorInfo)
        {
            LogEvent();
            TechnicalMeasurementWriteFailureEvent technicalMeasurementWriteFailureEvent = new TechnicalMeasurementWriteFailureEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                ErrorInfo = errorInfo
            };

            aggregator.Publish(technicalMeasurementWriteFailureEvent);
        }

        /// <summary>
        /// Same shape as TechnicalMeasurementWriteCompleted but a different event type, so the two
        /// notices stay separate.
        /// </summary>
        public void TechnicalMeasurementInitialized(string fittingSessionId, StrictSide side, TechnicalMode setting)
        {
            LogEvent();

            var technicalMeasurementInitializedEvent = new TechnicalMeasurementInitializedEvent
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                Setting = setting
            };

            aggregator.Publish(technicalMeasurementInitializedEvent);
        }

        /// <summary>
        /// operationFailed defaults to false, so a call that omits it reports a successful
        /// operation. methodName is published as OperationName.
        /// </summary>
        public void FeedbackMeasurementOperationCompleted(string fittingSessionId, string methodName, StrictSide[] sides, bool operationFailed = false)
        {
            LogEvent();

            FeedbackMeasurementOperationCompletedEvent feedbackMeasurementOperationCompletedEvent
                = new FeedbackMeasurementOperationCompletedEvent()
                {
                    FittingSessionId = fittingSessionId,
                    OperationName = methodName,
                    Sides = sides,
                    OperationFailed = operationFailed
                };

            aggregator.Publish(feedbackMeasurementOperationCompletedEvent);
        }

        public void FeedbackMeasurementFinished(string fittingSessionId, string result)
        {
            LogEvent();

            // result holds a whole MeasurementResult array in one XML string, deserialized in a
            // single call. MeasurementResponseChanged instead receives one XML string per item.
            FeedbackMeasurementFinishedEvent feedbackMeasurementFinishedEvent = new FeedbackMeasurementFinishedEvent()
            {
                FittingSessionId = fittingSessionId,
                Results = Serialization.FromXmlString<MeasurementResult[]>(result)
            };

            aggregator.Publish(feedbackMeasurementFinishedEvent);
        }

        public void FeedbackMeasurementAborted(string fittingSessionId)
        {
            LogEvent();

            // An abort carries only the session id; no partial results are attached.
            FeedbackMeasurementAbortedEvent feedbackMeasurementAbortedEvent = new FeedbackMeasurementAbortedEvent()
            {
                FittingSessionId = fittingSessionId,
            };

            aggregator.Publish(feedbackMeasurementAbortedEvent);
        }

        public void FeedbackMeasurementStateChanged(string fittingSessionId, string currentStatus)
        {
            LogEvent();

            // The current status is XML deserialized into MeasurementState and published under
            // State.
            FeedbackMeasurementStateChangedEvent feedbackMeasurementStateChangedEvent
                = new FeedbackMeasurementStateChangedEvent()
                    {
                        FittingSessionId = fittingSessionId,
                        State = Serialization.FromXmlString<MeasurementState>(currentStatus)
                    };

            aggregator.Publish(feedbackMeasurementStateChangedEvent);
        }

        /// <summary>
        /// No session id is involved. regionMatch is an EndUserRegion member name parsed
        /// case-sensitively, and an unknown name throws ArgumentException before anything is
        /// published.
        /// </summary>
        public void RemoteAssistanceEndUserRegionCheckCompleted(string regionMatch)
        {
            LogEvent();

            RemoteAssistancePartnerRegionCheckedEvent eventToPublish = new RemoteAssistancePartnerRegionCheckedEvent()
                {
                    RegionMatch = (EndUserRegion)Enum.Parse(typeof(EndUserRegion), regionMatch)
                };

            aggregator.Publish(eventToPublish);
        }
        
        public void RemoteAssistanceLogOnRequestCompleted(string result)
        {
            LogEvent();

            // This is not tied to a fitting session. The log-on result is XML deserialized into
            // RemoteAssistanceLogOnRequestResult.
            RemoteAssistanceLogOnRequestCompletedEvent eventToPublish = new RemoteAssistanceLogOnRequestCompletedEvent()
            {
                Result = Serialization.FromXmlString<RemoteAssistanceLogOnRequestResult>(result)
            };

            aggregator.Publish(eventToPublish);
        }

        /// <summary>
        /// Here connectInfo is not XML but the name of a RemoteAssistanceCloudOperationResult
        /// member, parsed with Enum.Parse. A numeric string also parses, while an unknown name
        /// throws.
        /// </summary>
        public void RemoteAssistanceConnectCompleted(string fittingSessionId, string connectInfo)
        {
            LogEvent();

            RemoteAssistanceConnectCompletedEvent eventToPublish = new RemoteAssistanceConnectCompletedEvent()
                {
                    Result = (RemoteAssistanceCloudOperationResult)Enum.Parse(typeof(RemoteAssistanceCloudOperationResult), connectInfo),
                    FittingSessionId = fittingSessionId
                };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistanceDisconnectCompleted(string fittingSessionId, string disconnectResult)
        {
            LogEvent();

            // Only RequestId from the deserialized data reaches the event. The fittingSessionId
            // argument is received but never set on it.
            var disconnectData = Serialization.FromXmlString<RemoteAssistanceDisconnectCompleted>(disconnectResult);

            RemoteAssistanceDisconnectCompletedEvent eventToPublish = new RemoteAssistanceDisconnectCompletedEvent
                {
                    RequestId = disconnectData.RequestId
                };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistanceConnectionStateChanged(string fittingSessionId, string connectionStateChangedInfo)
        {
            LogEvent();

            // The connection state is deserialized from XML straight into Status inside the
            // initializer.
            var eventToPublish = new RemoteAssistanceConnectionChangedEvent
                {
                    Status = Serialization.FromXmlString<RemoteAssistanceConnectionInfo>(connectionStateChangedInfo),
                    FittingSessionId = fittingSessionId
                };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistancePartnerStatusChanged(string fittingSessionId, string partnerStatusChangedInfo)
        {
            LogEvent();

            // The partner status is deserialized into PartnerStatusInfo and published as Info,
            // with the session id.
            var eventToPublish = new RemoteAssistancePartnerConnectionStatusChangedEvent
                {
                    Info = Serialization.FromXmlString<PartnerStatusInfo>(partnerStatusChangedInfo),
                    FittingSessionId = fittingSessionId
                };

            aggregator.Publish(eventToPublish);
        }

        /// <summary>
        /// WebUtility.HtmlDecode returns null for a null input, so a message whose text is null
        /// passes through as null. A null textMessageInfo, however, would throw
        /// NullReferenceException before Publish.
        /// </summary>
        public void RemoteAssistanceTextMessageReceived(string fittingSessionId, string receivedMessageInfo)
        {
            LogEvent();

            var textMessageInfo = Serialization.FromXmlString<TextMessageInfo>(receivedMessageInfo);
            // The engine sends the message text HTML-encoded, so it is decoded here before
            // subscribers see it. For example, "a &lt; b &amp; c" becomes "a < b & c". This
            // changes the deserialized object in place, so the published Info carries the decoded
            // text and never the encoded form.
            textMessageInfo.Message = WebUtility.HtmlDecode(textMessageInfo.Message);
            var eventToPublish = new RemoteAssistanceTextMessageReceivedEvent
                {
                    Info = textMessageInfo,
                    FittingSessionId = fittingSessionId
                };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistanceTextMessageDelivered(string fittingSessionId)
        {
            LogEvent();

            // Delivery confirmation carries only the session id; the message itself is not
            // identified.
            var eventToPublish = new RemoteAssistanceTextMessageDeliveredEvent
                {
                    FittingSessionId = fittingSessionId
                };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistanceStartVisitCompleted(string fittingSessionId)
        {
            LogEvent();

            // Only the session id is published when the visit start completes.
            var eventToPublish = new RemoteAssistanceStartVisitCompletedEvent
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistanceVideoCallDataAvailable(string fittingSessionId, string videoCallData)
        {
            LogEvent();

            // The video call data is deserialized into a credentials object and published as
            // Result. LogEvent records only the method name, so none of this data reaches the log
            // from here.
            var videoCallCredentials = Serialization.FromXmlString<OpenTokVideoCallCredentials>(videoCallData);
            var eventToPublish = new RemoteAssistanceVideoCallDataAvailableEvent
            {
                FittingSessionId = fittingSessionId,
                Result = videoCallCredentials
            };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistancePatientSideDetectionResultReceived(string fittingSessionId, string resultInfo)
        {
            LogEvent();

            // DetectionResultInfo is named with its full namespace to select the
            // RemoteAssistanceManager type among the imported namespaces.
            var info = Serialization.FromXmlString<Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.DetectionResultInfo>(resultInfo);
            var eventToPublish = new RemoteAssistancePatientSideDetectionResultReceivedEvent 
            { 
                Info = info,
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistanceNegotiatedVersionChanged(string fittingSessionId, string negotiatedVersion)
        {
            LogEvent();

            // The negotiated version is XML deserialized into RemoteAssistanceNegotiatedVersion
            // before the event is built.
            var negotiatedVersionParameter = Serialization.FromXmlString<RemoteAssistanceNegotiatedVersion>(negotiatedVersion);

            var eventToPublish = new RemoteAssistanceNegotiatedVersionChangedEvent()
            {
                NegotiatedVersion = negotiatedVersionParameter,
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(eventToPublish);
        }

        public void RemoteAssistanceConfigurationUpdated(string result)
        {
            LogEvent();

            // This has no session id. The configuration result is deserialized first, and the
            // event is created inline in the Publish call.
            var configurationResult = Serialization.FromXmlString<RemoteAssistanceUpdateConfigurationCompleted>(result);

            aggregator.Publish(new RemoteAssistanceUpdateConfigurationCompletedEvent
                                   {
                                       Result = configurationResult
                                   });
        }

        public void RemoteAssistancePasswordResetRequestCompleted(string result)
        {
            LogEvent();

            // Like the configuration update, this is sessionless. The reset result is
            // deserialized, then wrapped in an inline event.
            RemoteAssistancePasswordResetRequestCompleted resetResult
                = Serialization.FromXmlString<RemoteAssistancePasswordResetRequestCompleted>(result);

            aggregator.Publish(new RemoteAssistancePasswordResetRequestCompletedEvent
                {
                    Result = resetResult
                });
        }

        /// <summary>
        /// The age group index is forwarded as a raw int, with no range check here.
        /// </summary>
        public void PediatricFittingModeEntered(string fittingSessionId, int pediatricClientAgeGroupIndex)
        {
            LogEvent();

            PediatricFittingModeEnterEvent pediatricFittingModeEntered = new PediatricFittingModeEnterEvent()
                {
                    FittingSessionId = fittingSessionId,
                    PediatricAgeGroupIndex = pediatricClientAgeGroupIndex
                };

            aggregator.Publish(pediatricFittingModeEntered);
        }

        public void UseInSituAudiogramCleared(string fittingSessionId)
        {
            LogEvent();

            // The clearing is reported with only the session id.
            UseInSituAudiogramClearedEvent inSituAudiogramClearedEvent = new UseInSituAudiogramClearedEvent()
            {
                FittingSessionId = fittingSessionId,
            };

            aggregator.Publish(inSituAudiogramClearedEvent);
        }

        /// <summary>
        /// Removal is reported per side, unlike UseInSituAudiogramCleared, which carries no side.
        /// </summary>
        public void InSituAudiogramRemoved(string fittingSessionId, StrictSide side)
        {
            LogEvent();

            InSituAudiogramRemovedEvent inSituAudiogramRemovedEvent = new InSituAudiogramRemovedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
            };

            aggregator.Publish(inSituAudiogramRemovedEvent);
        }

        public void UseInSituAudiogramSettingChanged(string fittingSessionId)
        {
            LogEvent();

            UseInSituAudiogramSettingChangedEvent useInSituAudiogramSettingChanged = new UseInSituAudiogramSettingChangedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(useInSituAudiogramSettingChanged);
        }

        /// <summary>
        /// status must name an InSituModeStatus member. Enum.Parse is case-sensitive, so a
        /// misspelled or differently cased name throws before Publish.
        /// </summary>
        public void InSituAudiometryStateChanged(string fittingSessionId, StrictSide side, string status)
        {
            LogEvent();

            InSituAudiometryStateChangedEvent inSituAudiometryStateChanged = new InSituAudiometryStateChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                Status = (InSituModeStatus)Enum.Parse(typeof(InSituModeStatus), status)
            };

            aggregator.Publish(inSituAudiometryStateChanged);
        }

        public void PediatricFittingModeLeft(string fittingSessionId)
        {
            LogEvent();

            // Leaving pediatric mode carries no age group, unlike PediatricFittingModeEntered.
            PediatricFittingModeLeftEvent pediatricFittingModeLeft = new PediatricFittingModeLeftEvent() { FittingSessionId = fittingSessionId };

            aggregator.Publish(pediatricFittingModeLeft);
        }

        /// <summary>
        /// Connected, disconnected and connection-lost are three distinct event types, each with
        /// only the session id.
        /// </summary>
        public void DeviceConnected(string fittingSessionId)
        {
            LogEvent();

            DeviceConnectedEvent deviceConnected = new DeviceConnectedEvent() { FittingSessionId = fittingSessionId };

            aggregator.Publish(deviceConnected);
        }

        public void DeviceDisconnected(string fittingSessionId)
        {
            LogEvent();

            DeviceDisconnectedEvent deviceDisconnected = new DeviceDisconnectedEvent() { FittingSessionId = fittingSessionId };

            aggregator.Publish(deviceDisconnected);
        }

        public void DeviceConnectionLost(string fittingSessionId)
        {
            LogEvent();

            DeviceConnectionLostEvent deviceConnectionLostEvent = new DeviceConnectionLostEvent() { FittingSessionId = fittingSessionId };

            aggregator.Publish(deviceConnectionLostEvent);
        }

        public void DeviceErrorOccurred(string fittingSessionId, string errorData)
        {
            LogEvent();

            // The error data is deserialized first and then placed on the event as ErrorData.
            DeviceErrorInfo deviceErrorInfo = Serialization.FromXmlString<DeviceErrorInfo>(errorData);

            DeviceErrorOccurredEvent deviceErrorOccurredEvent = new DeviceErrorOccurredEvent()
            {
                FittingSessionId = fittingSessionId,
                ErrorData = deviceErrorInfo
            };

            aggregator.Publish(deviceErrorOccurredEvent);
        }

        public void DeviceUncalibrated(string fittingSessionId, string eventData)
        {
            LogEvent();
            // The uncalibrated data is deserialized into DeviceUncalibratedInfo and published as
            // is.
            var data = Serialization.FromXmlString<DeviceUncalibratedInfo>(eventData);
            var evt = new DeviceUncalibratedEvent()
            {
                FittingSessionId = fittingSessionId,
                DeviceUncalibratedInfo = data
            };
            aggregator.Publish(evt);
        }

        public void DeviceConfigurationChanged(string fittingSessionId)
        {
            LogEvent();

            // Only the session id is sent; the new configuration is not part of the event.
            DeviceConfigurationChangedEvent deviceConfigurationChanged = new DeviceConfigurationChangedEvent() { FittingSessionId = fittingSessionId };

            aggregator.Publish(deviceConfigurationChanged);
        }

        public void CrosReceptionChanged(string fittingSessionId)
        {
            LogEvent();

            // The reception change carries no detail beyond the session id.
            CrosReceptionChangedEvent crossReceptionChanged = new CrosReceptionChangedEvent() { FittingSessionId = fittingSessionId };

            aggregator.Publish(crossReceptionChanged);
        }    

        /// <summary>
        /// The per-side flags in Sideable&lt;bool&gt; are forwarded unchanged. MeasuredLimitRemoved
        /// below uses the same shape with its own event type.
        /// </summary>
        public void FeedbackLimitWarning(string fittingSessionId, Sideable<bool> sides)
        {
            LogEvent();
 
            FeedbackLimitWarningEvent feedbackLimitWarningEvent = new FeedbackLimitWarningEvent() { FittingSessionId = fittingSessionId, Sides = sides };
            aggregator.Publish(feedbackLimitWarningEvent);
        }

        public void MeasuredLimitRemoved(string fittingSessionId, Sideable<bool> sides)
        {
            LogEvent();

            MeasuredFeedbackLimitRemovedEvent measuredFeedbackLimitRemovedEvent = new MeasuredFeedbackLimitRemovedEvent() { FittingSessionId = fittingSessionId, Sides = sides };
            aggregator.Publish(measuredFeedbackLimitRemovedEvent);
        }

        /// <summary>
        /// This takes no arguments and publishes an event without a session id, so the event is not
        /// tied to any one fitting session.
        /// </summary>
        public void AvailableInstrumentsChanged()
        {
            LogEvent();

            AvailableInstrumentsChangedEvent availableInstrumentsChanged = new AvailableInstrumentsChangedEvent();

            aggregator.Publish(availableInstrumentsChanged);
        }

        public void RequestAvailableMediumsCompleted(string fittingSessionId, string[] availableMediums)
        {
            LogEvent();

            // The output array is sized from the input, so a null availableMediums throws
            // NullReferenceException here, and an empty one publishes an empty array.
            var mediumList = new ProgrammingMediumDevice[availableMediums.Length];
            // i advances in step with the foreach and keeps input order. For example, three XML
            // strings fill mediumList[0], [1] and [2] in the order received.
            int i = 0;
            foreach (var s in availableMediums)
            {
                // Each string is deserialized on its own, so a single bad entry throws and stops
                // the whole handler with nothing published.
                mediumList[i++] = Serialization.FromXmlString<ProgrammingMediumDevice>(s);
            }

            RequestAvailableMediumsCompletedEvent availableMediumsChanged = new RequestAvailableMediumsCompletedEvent()
                                                   {
                                                       FittingSessionId = fittingSessionId,
                                                       AvailableMediums = mediumList
                                                   };

            aggregator.Publish(availableMediumsChanged);
        }

        public void MeasurementResponseChanged(string fittingSessionId, string[] measurementResponses)
        {
            LogEvent();

            // This uses the same per-item pattern as RequestAvailableMediumsCompleted. The result
            // array matches the input length and order, and a null input throws at Length.
            var measurements = new MeasurementResponse[measurementResponses.Length];
            int i = 0;
            foreach (var s in measurementResponses)
            {
                // One failing item aborts the handler; no partial array is ever published.
                measurements[i++] = Serialization.FromXmlString<MeasurementResponse>(s);
            }

            MeasurementResponseChangedEvent measurementResponseChanged = new MeasurementResponseChangedEvent()
                                                   {
                                                       FittingSessionId = fittingSessionId,
                                                       MeasurementResponse = measurements
                                                   };

            aggregator.Publish(measurementResponseChanged);
        }
        
        /// <summary>
        /// The mute state is reported per side, while TinnitusMuteStatusChanged below carries a
        /// single flag with no side.
        /// </summary>
        public void MuteStatusChanged(string fittingSessionId, StrictSide side, bool muted)
        {
            LogEvent();
            MuteStatusChangedEvent muteStatusChanged = new MuteStatusChangedEvent()
                                                           {
                                                               FittingSessionId = fittingSessionId,
                                                               Side = side,
                                                               Muted = muted
                                                           };
            aggregator.Publish(muteStatusChanged);
        }

        public void TinnitusMuteStatusChanged(string fittingSessionId, bool muted)
        {
            LogEvent();
            TinnitusMuteStatusChangedEvent tinnitusMuteStatusChanged = new TinnitusMuteStatusChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Muted = muted
            };
            aggregator.Publish(tinnitusMuteStatusChanged);
        }

        public void InstrumentLoggingDataReady(string fittingSessionId)
        {
            LogEvent();

            // Only the session id signals that logging data is ready; the data itself is not on
            // the event.
            InstrumentLoggingDataReadyEvent instrumentLoggingDataReady = new InstrumentLoggingDataReadyEvent()
            {
                FittingSessionId = fittingSessionId
            };
            aggregator.Publish(instrumentLoggingDataReady);
        }

        public void BondingListChanged(string fittingSessionId, string bondingList)
        {
            LogEvent();

            // The bonding list is one XML string holding a whole BleConnectivityDevice array,
            // deserialized and published inline.
            aggregator.Publish(new BondingListChangedEvent{ FittingSessionId = fittingSessionId, BondingList = Serialization.FromXmlString<BleConnectivityDevice[]>(bondingList) });
        }

        public void BleDeviceNameChanged(string fittingSessionId, Sideable<string> deviceNames)
        {
            // This check runs before LogEvent, so a null argument throws ArgumentNullException
            // without the usual 'Raising Event' log line. It is the only argument check in this
            // class.
            if (deviceNames == null)
            {
                throw new ArgumentNullException(nameof(deviceNames), "Device names cannot be null");
            }
            LogEvent();

            // A new Sideable is built from Left and Right, so the published event does not hold
            // the caller's wrapper instance, and only these two values are carried over.
            var devices = new Sideable<string>()
            {
                Left = deviceNames.Left,
                Right = deviceNames.Right
            };
            // The names are published as DeviceLabelChangedEvent under DeviceLabels.
            aggregator.Publish(new DeviceLabelChangedEvent() { FittingSessionId = fittingSessionId, DeviceLabels = devices });
        }

        public void AutoFitGainAdjustmentWarningOccurred(string fittingSessionId, string gainAdjustmentWarning)
        {
            LogEvent();

            // The gain warning is XML deserialized into GainAdjustmentWarning inside the
            // initializer.
            AutoFitGainAdjustmentWarningOccurredEvent autoFitGainAdjustmentWarningOccurred = new AutoFitGainAdjustmentWarningOccurredEvent()
            {
                FittingSessionId = fittingSessionId,
                GainAdjustmentWarning = Serialization.FromXmlString<GainAdjustmentWarning>(gainAdjustmentWarning)
            };

            aggregator.Publish(autoFitGainAdjustmentWarningOccurred);
        }

        /// <summary>
        /// sides defaults to null, so a caller that omits it publishes Sides as null rather than as
        /// an empty array. The state argument itself is XML deserialized into RemMeasurementState.
        /// </summary>
        public void MeasurementStateChanged(string fittingSessionId, string measurementState, StrictSide[] sides = null)
        {
            LogEvent();

            MeasurementStateChangedEvent measurementStateChanged = new MeasurementStateChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                MeasurementState = Serialization.FromXmlString<RemMeasurementState>(measurementState),
                Sides = sides
            };

            aggregator.Publish(measurementStateChanged);
        }

        /// <summary>
        /// The REM module lifecycle (already running, connected, connection lost, disconnected,
        /// activated) is reported as separate event types, each with only the session id.
        /// </summary>
        public void RemModuleAlreadyRunning(string fittingSessionId)
        {
            LogEvent();

            RemModuleAlreadyRunningEvent remModuleAlreadyRunning = new RemModuleAlreadyRunningEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(remModuleAlreadyRunning);
        }

        public void RemModuleConnected(string fittingSessionId)
        {
            LogEvent();

            RemModuleConnectedEvent remModuleConnected = new RemModuleConnectedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(remModuleConnected);
        }

        public void RemModuleConnectionLost(string fittingSessionId)
        {
            LogEvent();

            RemModuleConnectionLostEvent remModuleConnectionLost = new RemModuleConnectionLostEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(remModuleConnectionLost);
        }

        public void RemModuleDisconnected(string fittingSessionId)
        {
            LogEvent();

            RemModuleDisconnectedEvent remModuleDisconnected = new RemModuleDisconnectedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(remModuleDisconnected);
        }

        public void RemModuleActivated(string fittingSessionId)
        {
            LogEvent();

            RemModuleActivatedEvent remModuleActivated = new RemModuleActivatedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(remModuleActivated);
        }

        public void RemLaunchSessionOpened(string fittingSessionId, string remSessionId)
        {
            LogEvent();

            // The REM session id is forwarded next to the fitting session id, linking the two
            // sessions for subscribers.
            RemLaunchSessionOpenedEvent eventToSend = new RemLaunchSessionOpenedEvent()
            {
                FittingSessionId = fittingSessionId,
                RemSessionId = remSessionId
            };

            aggregator.Publish(eventToSend); 
        }

        public void RemLaunchCapabilityStatusChanged(string fittingSessionId)
        {
            LogEvent();

            // This publishes RemLaunchNotSupportedEvent for any capability status change; no
            // status value is received, so none is forwarded.
            RemLaunchNotSupportedEvent remLaunchNotSupportedEvent = new RemLaunchNotSupportedEvent()
            {
                FittingSessionId = fittingSessionId,
            };

            aggregator.Publish(remLaunchNotSupportedEvent);
        }

        public void RemLaunchErrorOccurred(string fittingSessionId)
        {
            LogEvent();

            // The error carries only the session id; no error details are passed in.
            RemLaunchErrorOccuredEvent remLaunchErrorOccuredEvent = new RemLaunchErrorOccuredEvent()
            {
                FittingSessionId = fittingSessionId,
            };

            aggregator.Publish(remLaunchErrorOccuredEvent);
        }

        public void RemStoreDataCompleted(string fittingSessionId, bool isSuccess)
        {
            LogEvent();

            // isSuccess is published as IsOperationSuccessful.
            RemStoreDataCompletedEvent remStoreDataCompleted = new RemStoreDataCompletedEvent()
            {
                FittingSessionId = fittingSessionId,
                IsOperationSuccessful = isSuccess
            };

            aggregator.Publish(remStoreDataCompleted);
        }

        /// <summary>
        /// The AutoFit connection and module notices each build their event inline in the Publish
        /// call, with only the session id.
        /// </summary>
        public void AutoFitConnected(string fittingSessionId)
        {
            LogEvent();

            aggregator.Publish(new AutoFitConnectedEvent() {FittingSessionId = fittingSessionId});
        }

        public void AutoFitDisconnected(string fittingSessionId)
        {
            LogEvent();

            aggregator.Publish(new AutoFitDisconnectedEvent() {FittingSessionId = fittingSessionId});
        }

        public void AutoFitConnectionLost(string fittingSessionId)
        {
            LogEvent();

            aggregator.Publish(new AutoFitConnectionLostEvent() {FittingSessionId = fittingSessionId});
        }

        public void AutoFitModuleAlreadyRunning(string fittingSessionId)
        {
            LogEvent();

            aggregator.Publish(new AutoFitModuleAlreadyRunningEvent() {FittingSessionId = fittingSessionId});
        }

        public void AutoFitErrorOccurred(string fittingSessionId)
        {
            LogEvent();

            aggregator.Publish(new AutoFitErrorOccurredEvent() {FittingSessionId = fittingSessionId});
        }

        public void AutoFitMaxSoundLevelExceeded(string fittingSessionId)
        {
            LogEvent();

            aggregator.Publish(new AutoFitMaxSoundLevelExceededEvent() {FittingSessionId = fittingSessionId});
        }

        public void AutoFitMeasurementMethodChanged(string fittingSessionId, MeasurementMethod measurementMethod)
        {
            LogEvent();

            // The measurement method arrives typed and is forwarded without parsing.
            AutoFitMeasurementMethodChangedEvent autoFitMeasurementMethodChanged = new AutoFitMeasurementMethodChangedEvent
            {
                FittingSessionId = fittingSessionId,
                MeasurementMethod = measurementMethod
            };

            aggregator.Publish(autoFitMeasurementMethodChanged);
        }

        public void AutoFitCapabilityStatusChanged(string fittingSessionId, AutoFitCapability capability, AutoFitCapabilityValue newValue)
        {
            LogEvent();

            // The capability and its new value are forwarded as a pair, so one event type covers
            // every capability.
            AutoFitCapabilityChangedEvent autoFitCapabilityChanged = new AutoFitCapabilityChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                Capability = capability,
                NewValue = newValue
            };

            aggregator.Publish(autoFitCapabilityChanged);
        }

        public void AutoFitResultsRemoved(string fittingSessionId)
        {
            LogEvent();

            // Only the session id is sent when results are removed.
            AutoFitResultsRemovedEvent autoFitResultsRemovedEvent = new AutoFitResultsRemovedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(autoFitResultsRemovedEvent);
        }

        public void AutoFitAvailableRationalesChanged(string fittingSessionId)
        {
            LogEvent();

            // Only the session id is sent; the new list of rationales is not part of the event.
            AutoFitAvailableRationalesChangedEvent autoFitResultsRemovedEvent = new AutoFitAvailableRationalesChangedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(autoFitResultsRemovedEvent);
        }

        public void AutoFitRationaleChanged(string fittingSessionId, AutoFitRationale autoFitRationale, bool ignoresBcExclusion)
        {
            LogEvent();

            // The rationale and the bone-conduction exclusion flag are published together.
            AutoFitRationaleChangedEvent autoFitRationaleChangedEvent = new AutoFitRationaleChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                AutoFitRationale = autoFitRationale,
                IgnoresBcExclusion = ignoresBcExclusion
            };

            aggregator.Publish(autoFitRationaleChangedEvent);
        }

        public void AutoFitSessionOpened(string fittingSessionId, string remSessionId)
        {
            LogEvent();

            // This mirrors RemLaunchSessionOpened, forwarding a REM session id next to the fitting
            // session id.
            var evt = new AutoFitSessionOpenedEvent
            {
                FittingSessionId = fittingSessionId,
                RemSessionId = remSessionId
            };

            aggregator.Publish(evt);
        }

        public void AutoFitCalibrationDataAcquired(string fittingSessionId, Sideable<DateTime?> calibrationDate)
        {
            LogEvent();

            // Each side's calibration date is nullable, so a side without a date reaches
            // subscribers as null inside the Sideable.
            var evt = new AutoFitCalibrationDataAcquiredEvent
            {
                FittingSessionId = fittingSessionId,
                CalibrationDate = calibrationDate
            };

            aggregator.Publish(evt);
        }

        public void AutoFitProbeGuideClosed(string fittingSessionId)
        {
            LogEvent();

            // The probe guide close is reported with only the session id.
            var evt = new AutoFitProbeGuideClosedEvent
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(evt);
        }

        public void AutoFitProbeGuideStaleData(string fittingSessionId)
        {
            LogEvent();

            // The stale-data notice carries only the session id.
            var evt = new AutoFitProbeGuideStaleDataEvent
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(evt);
        }

        public void AutoFitProbeGuideReady(string fittingSessionId, double properPlacementThreshold, double minDistance, double maxDistance)
        {
            LogEvent();

            // The three distances are forwarded as received. Nothing here checks that minDistance
            // does not exceed maxDistance.
            var evt = new AutoFitProbeGuideReadyEvent
            {
                FittingSessionId = fittingSessionId,
                ProperPlacementThreshold = properPlacementThreshold,
                MinDistance = minDistance,
                MaxDistance = maxDistance
            };

            aggregator.Publish(evt);
        }

        public void AutoFitProbeGuideStatus(string fittingSessionId, StrictSide? side, bool isMeasuring, bool isFaulted)
        {
            LogEvent();

            // side is nullable, so a status report without a side publishes Side as null alongside
            // the two flags.
            var evt = new AutoFitProbeGuideStatusEvent
            {
                FittingSessionId = fittingSessionId,
                Side = side,
                IsMeasuring = isMeasuring,
                IsFaulted = isFaulted
            };

            aggregator.Publish(evt);
        }

        public void AutoFitProbeGuideValue(string fittingSessionId, double distance, bool isPlacementCorrect)
        {
            LogEvent();

            // Each reading is published as its own event, with the distance and the placement
            // flag.
            var evt = new AutoFitProbeGuideValueEvent
            {
                FittingSessionId = fittingSessionId,
                Distance = distance,
                IsPlacementCorrect = isPlacementCorrect
            };

            aggregator.Publish(evt);
        }

        public void TinnitusShapingLevelChangedOnValidation(string fittingSessionId, StrictSide[] sides)
        {
            LogEvent();
            // The sides array is forwarded as received, with no check.
            TinnitusShapingLevelChangedOnValidationEvent tinnitusShapingLevelChanged = new TinnitusShapingLevelChangedOnValidationEvent()
            {
                FittingSessionId = fittingSessionId,
                Sides = sides
            };

            aggregator.Publish(tinnitusShapingLevelChanged);
        }

        public void SSDChanged(string fittingSessionId, Sideable<bool> hasSSD)
        {
            LogEvent();
            // The per-side SSD flags stay wrapped in Sideable<bool>.
            SSDChangedEvent ssdChanged = new SSDChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                HasSSD = hasSSD
            };

            aggregator.Publish(ssdChanged);
        }

        public void ChildSafetyApplicable(string fittingSessionId)
        {
            LogEvent();
            // Only the session id is sent.
            ChildSafetyApplicableEvent childSafetyApplicableEvent = new ChildSafetyApplicableEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(childSafetyApplicableEvent);
        }

        public void BatteryReplacementHistoryChanged(string fittingSessionId, Sideable<bool> sides)
        {
            LogEvent();
           
            // The event is built inline in the Publish call, with the per-side flags.
            aggregator.Publish(new BatteryReplacementHistoryChangedEvent
            {
                FittingSessionId = fittingSessionId,
                Sides = sides
            });
        }

        public void SaveBatteryReplacementError(string fittingSessionId)
        {
            LogEvent();
            
            // The save error carries only the session id; no error details are passed in.
            SaveBatteryReplacementErrorEvent saveBatteryReplacementErrorEvent = new SaveBatteryReplacementErrorEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(saveBatteryReplacementErrorEvent);
        }

        public void TransferSettingsCompleted(string fittingSessionId, string info)
        {
            LogEvent();
            // The completion info is XML deserialized into TransferSettingsCompletedResult inside
            // the initializer.
            TransferSettingsCompletedEvent transferSettingsCompletedEvent = new TransferSettingsCompletedEvent()
            {
                FittingSessionId = fittingSessionId,
                CompletedResult = Serialization.FromXmlString<TransferSettingsCompletedResult>(info)
            };

            aggregator.Publish(transferSettingsCompletedEvent);
        }
        public void ConnectCompleted(string fittingSessionId)
        {
            LogEvent();
            
            // Only the session id is sent when connecting completes.
            ConnectCompletedEvent connectCompletedEvent = new ConnectCompletedEvent()
            {
                FittingSessionId = fittingSessionId
            };
            aggregator.Publish(connectCompletedEvent);
        }

        public void FeedbackIndicatorChanged(string fittingSessionId, string riskKey, StrictSide side)
        {
            LogEvent();

            // The risk key stays a plain string and is published with the side.
            FeedbackIndicatorChangedEvent feedbackIndicatorChangedEvent = new FeedbackIndicatorChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                RiskKey = riskKey,
                Side = side
            };

            aggregator.Publish(feedbackIndicatorChangedEvent);
        }

        public void AcousticsVerified(string fittingSessionId)
        {
            LogEvent();

            // The verification is reported with only the session id.
            AcousticsVerifiedEvent eventToSend = new AcousticsVerifiedEvent
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(eventToSend);
        }

        public void InstrumentDetectionStatusChanged(string upgradeSessionId, string detectId, string status, string detectedHIs)
        {
            LogEvent();

            // detectedHIs is deserialized before the initializer runs, and status is then parsed
            // as a DetectionStatus name inside it. A bad status therefore throws only after the
            // XML step has already succeeded.
            var detectionData = Serialization.FromXmlString<Sideable<HiDetectionData>>(detectedHIs);
            // Firmware upgrade events are keyed by UpgradeSessionId and DetectId rather than by a
            // fitting session id.
            var evt = new InstrumentDetectionStatusChangedEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId,
                DetectedHIs = detectionData,
                Status = (DetectionStatus)Enum.Parse(typeof(DetectionStatus), status)
            };

            aggregator.Publish(evt);
        }

        public void InstrumentDetectedOnWrongSide(string upgradeSessionId, string detectId)
        {
            LogEvent();

            // Only the two ids are sent; the side involved is not part of the event.
            var evt = new InstrumentToUpdateDetectedOnWrongSideEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId
            };
            aggregator.Publish(evt);
        }

        public void InstrumentUpgradeSucceeded(string upgradeSessionId,
                                               string detectId, 
                                               StrictSide side,
                                               string serialNumber, 
                                               string newVersion,
                                               string bondingListRestoreStatus
                                               )
        {
            LogEvent();

            // bondingListRestoreStatus is parsed as a BondingListRestoreStatus member name. An
            // unknown name throws, so no success event is published for it.
            var evt = new InstrumentUpgradeSucceededEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId,
                Side = side,
                BondingListRestoreStatus = (BondingListRestoreStatus)Enum.Parse(typeof(BondingListRestoreStatus), bondingListRestoreStatus),
                NewVersion = newVersion,
                SerialNumber = serialNumber
            };

            aggregator.Publish(evt);
        }

        public void PricePointChangeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string newInternalInstrumentModel, string oldInternalInstrumentModel)
        {
            LogEvent();
            // oldInternalInstrumentModel is published as PreviousInternalInstrumentModel, next to
            // the new model.
            var evt = new PricePointChangeSucceededEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId,
                Side = side,
                NewInternalInstrumentModel = newInternalInstrumentModel,
                PreviousInternalInstrumentModel = oldInternalInstrumentModel
            };

            aggregator.Publish(evt);
        }

        public void InstrumentUpgradeError(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, string upgradeError)
        {
            LogEvent();

            // upgradeError must name an UpgradeError member; Enum.Parse throws on anything else,
            // before Publish.
            var evt = new InstrumentUpgradeErrorEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId,
                Side = side,
                SerialNumber = serialNumber,
                Error = (UpgradeError)Enum.Parse(typeof(UpgradeError), upgradeError),
            };


            aggregator.Publish(evt);
        }

        public void InstrumentUpgradeCloudCommunicationOccurred(string upgradeSessionId, string detectId, StrictSide side, string serialNumber)
        {
            LogEvent();

            // The serial number stays a string here, unlike the device upgrade handlers below,
            // which take it as an int.
            var evt = new InstrumentUpgradeCloudCommunicationOccurredEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId,
                Side = side,
                SerialNumber = serialNumber
            };

            aggregator.Publish(evt);
        }

        public void BondingListBackupFailed(string upgradeSessionId, string detectId, bool rechargeable)
        {
            LogEvent();

            // The rechargeable flag is forwarded together with the two upgrade ids.
            var evt = new BondingListBackupFailedEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId,
                Rechargeable = rechargeable
            };

            aggregator.Publish(evt);
        }

        public void InstrumentUpgradeAborted(string upgradeSessionId, string detectId, string upgradeAbortionReason)
        {
            LogEvent();

            // The abortion reason is parsed from its enum name; a numeric string is also accepted
            // by Enum.Parse.
            var evt = new InstrumentUpgradeAbortedEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId,
                UpgradeAbortionReason = (UpgradeAbortionReason)Enum.Parse(typeof(UpgradeAbortionReason), upgradeAbortionReason)
            };
            aggregator.Publish(evt);
        }

        public void InstrumentUpgradeStarted(string upgradeSessionId, string detectId, StrictSide side)
        {
            LogEvent();

            // Only the ids and the side are sent when an instrument upgrade starts.
            var evt = new InstrumentUpgradeStartEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                DetectId = detectId,
                Side = side
            };

            aggregator.Publish(evt);
        }

        public void DeviceLatencyStatusChanged(string upgradeSessionId, bool latencyOccurred)
        {
            LogEvent();

            // The latency flag is published as DeviceUpgradeLatencyEvent under the upgrade session
            // id.
            var evt = new DeviceUpgradeLatencyEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                LatencyOccurred = latencyOccurred
            };

            aggregator.Publish(evt);
        }

        public void DeviceDetected(string upgradeSessionId, string device)
        {
            LogEvent();

            // The device XML is deserialized into StreamingDevice before the event is built.
            var streamingDevice = Serialization.FromXmlString<StreamingDevice>(device);
            var evt = new DeviceDetectedEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                Device = streamingDevice
            };

            aggregator.Publish(evt);
        }

        public void DeviceRemoved(string upgradeSessionId, int serialNumber)
        {
            LogEvent();
            // Devices here are identified by an int serial number, matching the progress and
            // finished handlers below.
            var evt = new DeviceRemovedEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                SerialNumber = serialNumber
            };
            aggregator.Publish(evt);
        }

        public void DeviceUpgradeProgress(string upgradeSessionId, int serialNumber, int percentDone, TimeSpan timeRemaining)
        {
            LogEvent();
            // percentDone and timeRemaining are forwarded unchanged, with no range check.
            var evt = new DeviceUpgradeProgressEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                SerialNumber = serialNumber,
                PercentDone = percentDone,
                TimeRemaining = timeRemaining
            };
            aggregator.Publish(evt);
        }

        public void DeviceUploadFinished(string upgradeSessionId, int serialNumber, string status)
        {
            LogEvent();
            // status is parsed as a DeviceUpgradeStatus name and published as
            // DeviceUpgradeFinishedEvent.
            var evt = new DeviceUpgradeFinishedEvent()
            {
                UpgradeSessionId = upgradeSessionId,
                SerialNumber = serialNumber,
                Status = (DeviceUpgradeStatus)Enum.Parse(typeof(DeviceUpgradeStatus), status)
            };
            aggregator.Publish(evt);
        }

        public void ProgramLinkingChanged(string fittingSessionId, bool enabled)
        {
            LogEvent();

            // enabled is published as NewState.
            var evt = new ProgramLinkingChangedEvent()
            {
                FittingSessionId = fittingSessionId,
                NewState = enabled
            };
            aggregator.Publish(evt);
        }

        public void MessageWithWrongVersionReceived(string fittingSessionId, string errorType)
        {
            LogEvent();

            // The error type is XML deserialized into SendMessageResponseErrorResult rather than
            // parsed as an enum name.
            RemoteAssistanceMessageWithWrongVersionReceivedEvent eventToSend
                = new RemoteAssistanceMessageWithWrongVersionReceivedEvent()
                    {
                        FittingSessionId = fittingSessionId,
                        ErrorResult = Serialization.FromXmlString<SendMessageResponseErrorResult>(errorType)
                    };
            aggregator.Publish(eventToSend);
        }

        public void AutoConnectFailed(string fittingSessionId, bool anyReplacementCandidates)
        {
            LogEvent();

            // The flag for replacement candidates is forwarded with the failure.
            var evt = new AutoConnectFailedEvent()
            {
                FittingSessionId = fittingSessionId,
                AnyReplacementCandidates = anyReplacementCandidates
            };
            aggregator.Publish(evt);
        }

        public void DeviceConfigurationRequired(string fittingSessionId)
        {
            LogEvent();

            // The requirement is reported with only the session id.
            var evt = new DeviceConfigurationRequiredEvent()
            {
                FittingSessionId = fittingSessionId
            };
            aggregator.Publish(evt);
        }

        public void BinauralSoundFieldAssistRequired(string fittingSessionId)
        {
            LogEvent();

            // Required and performed are reported as separate event types, each with only the
            // session id.
            var evt = new BinauralSoundFieldAssistRequiredEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(evt);
        }

        public void BinauralSoundFieldAssistPerformed(string fittingSessionId)
        {
            LogEvent();

            var evt = new BinauralSoundFieldAssistPerformedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(evt);
        }

        public void NetworkAddressTestCompleted(UriHostNameType inputAddrType, string inputAddr)
        {
            LogEvent();

            // inputAddrType is received but not placed on the event; only the address text is
            // published. The device-found handler below also forwards the type and the host entry.
            var evt = new NetworkAddressTestCompletedEvent()
            {
                AddressOrHostname = inputAddr
            };

            aggregator.Publish(evt);
        }

        public void NetworkAddressTestDeviceFound(UriHostNameType inputAddrType, string inputAddr, IPHostEntry resultHostEntry)
        {
            LogEvent();

            // The resolved IPHostEntry is published as is, together with the address and its host
            // name type.
            var evt = new NetworkAddressTestDeviceFoundEvent()
            {
                AddressOrHostname = inputAddr,
                HostNameType = inputAddrType,
                HostEntry = resultHostEntry
            };

            aggregator.Publish(evt);
        }

        public void PasswordProtectionActivationChanged(string fittingSessionId)
        {
            LogEvent();
            // The event is built inline, with only the session id.
            aggregator.Publish(new PasswordProtectionActivationChangedEvent(){ FittingSessionId = fittingSessionId });
        }

        public void BatteryStatusChanged(string fittingSessionId, string status)
        {
            LogEvent();
            // The battery status is XML for per-side data, deserialized into
            // Sideable<BatteryStatus>.
            var eventToSend = new BatteryStatusChangedEvent
            {
                FittingSessionId = fittingSessionId,
                Status = Serialization.FromXmlString<Sideable<BatteryStatus>>(status)
            };

            aggregator.Publish(eventToSend);
        }

        public void BatteryChargingStateChanged(string fittingSessionId, StrictSide[] sides)
        {
            LogEvent();
            // Charging state changes are reported by side array, built inline in the Publish call.
            aggregator.Publish(new BatteryChargingStateChangedEvent
            {
                FittingSessionId = fittingSessionId,
                Sides = sides
            });
        }

        public void BatteryChargingStateRefreshSuggested(string fittingSessionId)
        {
            LogEvent();
            // The refresh suggestion carries only the session id.
            aggregator.Publish(new BatteryChargingStateRefreshSuggestedEvent
            {
                FittingSessionId = fittingSessionId
            });
        }

        public void BatteryReplaced(string fittingSessionId, StrictSide[] sides)
        {
            LogEvent();

            // The replaced sides are forwarded as an array, with no check.
            var evt = new BatteryReplacedEvent
                          {
                              FittingSessionId = fittingSessionId,
                              Sides = sides
                          };

            aggregator.Publish(evt);
        }

        public void BasicPersonalProfileUpdated(string fittingSessionId)
        {
            LogEvent();

            // Only the session id is sent when the profile is updated.
            aggregator.Publish(new BasicPersonalProfileUpdatedEvent
            {
                FittingSessionId = fittingSessionId
            });
        }
        public void RemSettingsRestored(string fittingSessionId)
        {
            LogEvent();

            // The restore is reported with only the session id.
            var @event = new RemSettingsRestoredEvent
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(@event);
        }

        public void RemDeactivated(string fittingSessionId, bool instrumentsUpdated)
        {
            LogEvent();

            // The instrumentsUpdated flag is forwarded with the deactivation.
            var @event = new RemDeactivatedEvent
            {
                FittingSessionId = fittingSessionId,
                InstrumentsUpdated = instrumentsUpdated
            };

            aggregator.Publish(@event);
        }
        public void QuestionnaireQuestionAnswered(string fittingSessionId)
        {
            LogEvent();
            // Only the session id is sent; the answer is not part of the event.
            aggregator.Publish(new QuestionnaireQuestionAnsweredEvent
            {
                FittingSessionId = fittingSessionId
            });
        }

        public void ClientAgeChanged(string fittingSessionId)
        {
            LogEvent();

            // The age change carries no age value, only the session id.
            var evt = new ClientAgeChangedEvent
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(evt);
        }

        public void ClientGenderChanged(string fittingSessionId)
        {
            LogEvent();

            // The gender change carries no value, only the session id.
            var evt = new ClientGenderChangedEvent
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(evt);
        }

        public void BcInclusionChanged(string fittingSessionId)
        {
            LogEvent();

            // Only the session id is sent.
            var evt = new BcInclusionChangedEvent
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(evt);
        }

        public void NoahOfficeLockableState(string fittingSessionId, bool lockState)
        {
            LogEvent();

            // The bool is mapped to an action: true publishes NoahEventAction.Lock, and false
            // publishes NoahEventAction.Unlock.
            aggregator.Publish(new NoahOfficeLockableEvent
                               {
                                   FittingSessionId = fittingSessionId,
                                   NoahEventAction = lockState ? NoahEventAction.Lock : NoahEventAction.Unlock
                               });
        }

        public void IncompatibleProgramsResolved(string fittingSessionId)
        {
            LogEvent();
            // Only the session id is sent once the programs are resolved.
            aggregator.Publish(new IncompatibleProgramsResolvedEvent
                               {
                                  FittingSessionId = fittingSessionId
                               });
        }

        public void InstrumentWithCorruptedFirmwareDetected(string fittingSessionId)
        {
            LogEvent();
            // The detection is reported with only the session id; the instrument itself is not
            // identified.
            aggregator.Publish(new InstrumentWithCorruptedFirmwareDetectedEvent
            {
                FittingSessionId = fittingSessionId
            });
        }

        public void EndUserSettingsChanged(string fittingSessionId, StrictSide[] sides, string settingName, Sideable<string> newValue, string unitName = "")
        {
            LogEvent();

            // The per-side new value and the list of changed sides travel together. unitName
            // defaults to an empty string when the caller omits it.
            var eventToSend = new EndUserSettingsChangedEvent
            {
                FittingSessionId = fittingSessionId,
                SettingName = settingName,
                NewValue = newValue,
                Sides = sides,
                UnitName = unitName
            };

            aggregator.Publish(eventToSend);
        }

        public void DataLoggingRequerySuggested(string fittingSessionId)
        {
            LogEvent();

            // fittingSessionId is received but not set on the event, so the published event
            // carries no session id.
            DataLoggingRequerySuggestedEvent dataLoggingRequerySuggestedEvent = new DataLoggingRequerySuggestedEvent();
            aggregator.Publish(dataLoggingRequerySuggestedEvent);
        }

        public void DataLoggingConsentNotificationCenterMessage(string fittingSessionId, string notificationId)
        {
            LogEvent();

            // The notification id identifies the notification-center message for the subscribers.
            DataLoggingConsentEvent dataLoggingConsentEvent = new DataLoggingConsentEvent()
            {
                FittingSessionId = fittingSessionId,
                NotificationId = notificationId
            };

            aggregator.Publish(dataLoggingConsentEvent);
        }

        public void SpokenNotificationWarning(string fittingSessionId, string notificationId)
        {
            LogEvent();

            // Publishes SpokenNotificationCenterEvent, carrying the notification id.
            var spokenNotificationCenterEvent = new SpokenNotificationCenterEvent()
            {
                FittingSessionId = fittingSessionId,
                NotificationId = notificationId
            };

            aggregator.Publish(spokenNotificationCenterEvent);
        }


        public void SpokenNotificationLanguageUpdateEvent(string fittingSessionId,
                                                          string status,
                                                          double progressValue)
        {
            LogEvent();

            // The status stays a plain string, and the progress value is forwarded as a double
            // with no range check.
            var eventToSend = new SpokenNotificationUpdateEvent()
            {
                FittingSessionId = fittingSessionId,
                Status = status,
                CurrentProgress = progressValue,
            };

            aggregator.Publish(eventToSend);
        }

        public void SpokenNotificationLanguagePackageInfoReadEvent(string fittingSessionId)
        {
            LogEvent();

            // Only the session id is sent once the language package info has been read.
            var eventToSend = new SpokenNotificationLanguageReadEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(eventToSend);
        }
    
        public void RemoveNotificationCenterMessage(string fittingSessionId, string notificationId)
        {
            LogEvent();

            // The message to remove is identified only by its notification id.
            var dataLoggingConsentEvent = new RemoveNotificationCenterMessageEvent()
            {
                FittingSessionId = fittingSessionId,
                NotificationId = notificationId
            };

            aggregator.Publish(dataLoggingConsentEvent);
        }

        public void SpokenNotificationStartUpdateFailed(string fittingSessionId)
        {
            LogEvent();

            // The failure carries only the session id.
            var evt = new SpokenNotificationStartUpdateFailedEvent()
            {
                FittingSessionId = fittingSessionId
            };

            aggregator.Publish(evt);
        }
        #region Private methods

        /// <summary>
        /// The CallerMemberName attribute makes C# fill callerMemberName with the calling member's
        /// name when the argument is omitted. For example, LogEvent() inside SessionSaved logs "
        /// Raising Event 'SessionSaved'". Passing an explicit string would override this, but no
        /// call in this class does.
        /// </summary>
        private void LogEvent([CallerMemberName] string callerMemberName = null)
        {
            // The message begins with a space and quotes the member name, and it is logged at Info
            // level through this.Log().
            this.Log().Info(" Raising Event '" + callerMemberName + "'");
        }

        #endregion
    }
}
