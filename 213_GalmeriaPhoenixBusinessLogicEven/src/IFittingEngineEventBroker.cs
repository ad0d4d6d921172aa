// using Galmeria.Phoenix.BusinessLogic.Accessibility;
// using Galmeria.Phoenix.Server.NoahDatabaseTransfer;
using System;
using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue; // not good practice but it's required for attribute [Priority]
using Galmeria.Phoenix.BusinessLogic.AutoFit;
// using Galmeria.Phoenix.BusinessLogic.AutoFit.FittingSessionInterface;
// using Galmeria.Phoenix.BusinessLogic.DeviceOperations;
// using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementInterfaces.AbstractionInterface;
// using Galmeria.Phoenix.BusinessLogic.FitAssist.Connectivity;
// using Galmeria.Phoenix.Events;

namespace Galmeria.Phoenix.BusinessLogic.EventBroker
{
    /// <summary>
    /// ServiceContract turns each OperationContract method below into a WCF operation. No Name or
    /// Namespace is given, so WCF derives the contract name from the interface name and each action
    /// from the method name. Renaming an interface or method therefore changes what travels over
    /// the wire, and both ends must be rebuilt together. Parameter names also become message
    /// element names by default, so a parameter rename has the same effect.
    /// </summary>
    [ServiceContract]
    public interface IFittingEngineEventBroker
    {
        /// <summary>
        /// Every operation here is IsOneWay, which WCF accepts only on void methods with no ref or
        /// out parameters. The sender continues once the message is handed to the channel and never
        /// sees an exception the handler throws. No method here can report back whether the
        /// receiver acted on it. Most operations take the fitting session identifier first, which
        /// lets the receiver tell which session an event belongs to.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SessionDataLoaded(string fittingSessionId, string loadResult, string info);
        /// <summary>
        /// The save outcome travels as a flag plus free text rather than as a fault, because a
        /// one-way operation cannot return a fault to its caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SessionSaved(string fittingSessionId, bool success, string info);
        /// <summary>
        /// requestId defaults to null only for callers compiling against this interface. The C#
        /// compiler inserts the default at the call site, so an omitted argument is sent as null,
        /// and WCF simply sends whatever value was passed. SelectionChangeFailed carries the same
        /// optional identifier, so both outcomes have a shared value to match against.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SelectionChanged(string fittingSessionId, StrictSide[] sides, string requestId = null);
        [OperationContract(IsOneWay = true)]
        void SelectionChangeFailed(string fittingSessionId, string requestId = null);
        [OperationContract(IsOneWay = true)]
        void InstrumentSettingsRequerySuggested(string fittingSessionId);
        /// <summary>
        /// Only this operation carries two session identifiers, source first and destination
        /// second. It is also the only one marked with DefaultContextResolver, whose attribute
        /// takes the number 1. The other resolver-marked operations use
        /// ConstantQueueContextResolver with a fixed string instead.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(DefaultContextResolver), 1)]
        void SessionDataCopied(string sourceSessionId, string destinationSessionId);
        [OperationContract(IsOneWay = true)]
        void SessionClosed(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void DisconnectingStarted(string fittingSessionId, string connectInfo);
        [OperationContract(IsOneWay = true)]
        void EvtenoStatusChanged(string fittingSessionId, string evtenoInfo);
        [OperationContract(IsOneWay = true)]
        void ConnectionStatusChanged(string fittingSessionId, string connectInfo);
        [OperationContract(IsOneWay = true)]
        void ConnectCompleted(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void InstrumentDetected(string fittingSessionId, string detectedInstrument);
        [OperationContract(IsOneWay = true)]
        void DetectionCompleted(string fittingSessionId, bool wasDetectingWithAutoConnect);
        [OperationContract(IsOneWay = true)]
        void DetectionStarted(string fittingSessionId, string detectionInfo);
        [OperationContract(IsOneWay = true)]
        void PlayingSpottingBeepsCompleted(string fittingSessionId, string communicationChannel);
        [OperationContract(IsOneWay = true)]
        void CommunicationError(string fittingSessionId, string communicationErrorInfo);
        /// <summary>
        /// Only the flag saying whether candidates exist is sent; the candidates themselves are not
        /// part of this message.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoConnectFailed(string fittingSessionId, bool anyReplacementCandidates);
        /// <summary>
        /// This variant names a single side, while SmartSpeakerModuleChangedBinaural below carries
        /// an array of sides for the same kind of change.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SmartSpeakerModuleChanged(string fittingSessionId, StrictSide side);
        [OperationContract(IsOneWay = true)]
        void SmartSpeakerModuleChangedBinaural(string fittingSessionId, StrictSide[] sides);
        [OperationContract(IsOneWay = true)]
        void TrimmerChanged(string fittingSessionId, string[] trimmerPath);
        /// <summary>
        /// The changed curves arrive as an array wrapped in Sideable, so the message grows with the
        /// number of curves sent. Nothing in the contract forbids an empty array.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ResponseChanged(string fittingSessionId, Sideable<ChangedResponseCurve[]> changedCurves);
        [OperationContract(IsOneWay = true)]
        void AudiogramChanged(string fittingSessionId, StrictSide[] sides);
        /// <summary>
        /// remDataKind travels alongside the sides array, so a receiver learns both where and which
        /// kind of REM data changed from one call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RemDataChanged(string fittingSessionId, StrictSide[] sides, REMDataKind remDataKind);
        [OperationContract(IsOneWay = true)]
        void ReprescriptionSuggested(string fittingSessionId, string info);
        [OperationContract(IsOneWay = true)]
        void ReprescriptionSkippedDueToInSitu(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void QuestionnaireChanged(string fittingSessionId, string questionnaireElementId);
        /// <summary>
        /// value is a nullable double, so a receiver must handle null as well as a number.
        /// modificationDate is a plain DateTime and is always present.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AudibleContrastThresholdChanged(string fittingSessionId, double? value, DateTime modificationDate);
        [OperationContract(IsOneWay = true)]
        void PersonalizationMethodChanged(string fittingSessionId, PersonalizationMethod personalizationMethod);
        [OperationContract(IsOneWay = true)]
        void ProbeGuideClosed(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void ProbeGuideOpened(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void StopProbeGuideMeasurementStatusChanged(string fittingSessionId, bool waitingForOperationFinish);
        [OperationContract(IsOneWay = true)]
        void ProbeGuideMeasurementStatusChanged(string fittingSessionId, Sideable<bool> isMeasuring);
        /// <summary>
        /// Like several operations below, this one carries its side information as
        /// Sideable&lt;bool&gt; rather than as a StrictSide array.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SSDChanged(string fittingSessionId, Sideable<bool> hasSSD);
        [OperationContract(IsOneWay = true)]
        void ChildSafetyApplicable(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void BasicPersonalProfileUpdated(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void PasswordProtectionActivationChanged(string fittingSessionId);
        /// <summary>
        /// The parameter is named sides but typed Sideable&lt;bool&gt;, unlike the StrictSide[]
        /// sides parameters elsewhere. A receiver must read it as the Sideable value it is.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BatteryReplacementHistoryChanged(string fittingSessionId, Sideable<bool> sides);
        [OperationContract(IsOneWay = true)]
        void SaveBatteryReplacementError(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void QuestionnaireQuestionAnswered(string fittingSessionId);

        /// <summary>
        /// AcousticsChanged and PossibleAcousticOptionsChanged each name exactly one side, while
        /// AcousticsVerified below takes no side at all.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AcousticsChanged(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void PossibleAcousticOptionsChanged(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void AcousticsVerified(string fittingSessionId);

        /// <summary>
        /// The operation is nullable, so a failure can be reported with null when no particular
        /// operation applies, and receivers must allow for that. ProgramManagerStateChanged below
        /// has the same nullable parameter.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ProgramManagerOperationFailed(string fittingSessionId, ProgramManagerOperation? programManagerOperation);
        [OperationContract(IsOneWay = true)]
        void ProgramManagerStateChanged(string fittingSessionId, ProgramManagerOperation? programManagerOperation);
        /// <summary>
        /// The new active program arrives as a ProgramSlot value rather than as a string
        /// identifier.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ActiveProgramChanged(string fittingSessionId, ProgramSlot activeSlotId);
        [OperationContract(IsOneWay = true)]
        void ProgramLabelsUpdated(string fittingSessionId);

        /// <summary>
        /// Both lists of action names are sent in full on every change rather than as differences.
        /// Nothing in the contract forbids an empty or null array for either list.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UndoRedoActionsChanged(string fittingSessionId, string[] undoActionNames, string[] redoActionNames);

        /// <summary>
        /// Medium detection is reported through six separate operations, from
        /// MediumDetectionStarted to MediumDisconnected. Because each is an independent one-way
        /// call, the contract itself enforces no order among them. A receiver should tolerate, for
        /// example, MediumDetected arriving without a preceding start.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MediumDetectionStarted(string fittingSessionId);
        /// <summary>
        /// Each detected programming medium device arrives as its own call with a string
        /// description, so several devices mean several calls.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MediumDetected(string fittingSessionId, string programmingMediumDevice);
        [OperationContract(IsOneWay = true)]
        void MediumDetectionCompleted(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void MediumDetectionAborted(string fittingSessionId);
        [OperationContract(IsOneWay = true)]
        void MediumDetectionError(string fittingSessionId, string mediumDetectionErrorInfo);
        /// <summary>
        /// mediumConnectionExisted tells the receiver whether a connection was actually in place
        /// before the disconnect.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MediumDisconnected(string fittingSessionId, bool mediumConnectionExisted);
        /// <summary>
        /// Unlike its neighbours, the first parameter here is a medium session identifier, not a
        /// fitting session identifier.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void CommunicationMediumSpeedChanged(string mediumSessionId, string communicationMedium, bool isHighSpeed);

        [OperationContract(IsOneWay = true)]
        void UpgradeFirmwareStarted(string fittingSessionId, string programmingMediumDevice);
        /// <summary>
        /// progress is a plain int; the contract sets no range on it, so receivers should not
        /// assume it stays within any bounds.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UpgradeFirmwareProgress(string fittingSessionId, string programmingMediumDevice, int progress);
        /// <summary>
        /// The outcome is a bool, with the device string repeated so the result can be matched to
        /// the UpgradeFirmwareStarted call for the same device.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UpgradeFirmwareCompleted(string fittingSessionId, string programmingMediumDevice, bool result);

        /// <summary>
        /// The start and completion operations share an identical parameter list of side, indicator
        /// id and isVisual flag. Those values let a completion be paired with its start.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void IndicatorDemoStarted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual);
        [OperationContract(IsOneWay = true)]
        void IndicatorDemoCompleted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual);

        /// <summary>
        /// The changed setting is sent as an id and selected value pair of strings, so any setting
        /// can travel through this one operation.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SpokenNotificationSettingsChanged(string fittingSessionId, StrictSide side, string id, string selectedValue);

        [OperationContract(IsOneWay = true)]
        void SpokenNotificationDataUpdated(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void SpokenNotificationOperationFailed(string fittingSessionId, StrictSide side);

        /// <summary>
        /// TechnicalMeasurementWriteCompleted and TechnicalMeasurementInitialized carry a
        /// TechnicalMode value, while the failure operation between them carries error text
        /// instead.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void TechnicalMeasurementWriteCompleted(string fittingSessionId, StrictSide side, TechnicalMode setting);

        [OperationContract(IsOneWay = true)]
        void TechnicalMeasurementWriteFailure(string fittingSessionId, StrictSide side, string errorInfo);

        [OperationContract(IsOneWay = true)]
        void TechnicalMeasurementInitialized(string fittingSessionId, StrictSide side, TechnicalMode setting);

        /// <summary>
        /// Priority takes no arguments here. It marks these four feedback measurement operations
        /// and three device operations further down, and no other operations.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [Priority]
        void FeedbackMeasurementStateChanged(string fittingSessionId, string currentStatus);
        [OperationContract(IsOneWay = true)]
        [Priority]
        void FeedbackMeasurementFinished(string fittingSessionId, string result);
        [OperationContract(IsOneWay = true)]
        [Priority]
        void FeedbackMeasurementAborted(string fittingSessionId);
        /// <summary>
        /// operationFailed defaults to false, so a caller through this interface reports success
        /// unless it passes true explicitly. The method name arrives as a string alongside the
        /// affected sides.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [Priority]
        void FeedbackMeasurementOperationCompleted(string fittingSessionId, string methodName, StrictSide[] sides, bool operationFailed = false);

        /// <summary>
        /// The bonding list arrives as a single string rather than as a structured array.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BondingListChanged(string fittingSessionId, string bondingList);

        /// <summary>
        /// Device names come per side inside Sideable&lt;string&gt;, so one call can update both
        /// sides at once.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BleDeviceNameChanged(string fittingSessionId, Sideable<string> deviceNames);

        [OperationContract(IsOneWay = true)]
        void RemModuleAlreadyRunning(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RemModuleConnected(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RemModuleConnectionLost(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RemModuleDisconnected(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RemModuleActivated(string fittingSessionId);

        /// <summary>
        /// Both the fitting session and the REM session identifier are sent, which ties the two
        /// sessions together for the receiver.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RemLaunchSessionOpened(string fittingSessionId, string remSessionId);

        [OperationContract(IsOneWay = true)]
        void RemLaunchCapabilityStatusChanged(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RemLaunchErrorOccurred(string fittingSessionId);

        /// <summary>
        /// isSuccess is the only outcome the sender can report, since a one-way call returns
        /// nothing.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RemStoreDataCompleted(string fittingSessionId, bool isSuccess);

        /// <summary>
        /// sides defaults to null, so a caller that omits it sends null rather than an empty array,
        /// and receivers need to handle both.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MeasurementStateChanged(string fittingSessionId, string measurementState, StrictSide[] sides = null);

        #region AutoFit events
        [OperationContract(IsOneWay = true)]
        void AutoFitConnected(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void AutoFitDisconnected(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void AutoFitConnectionLost(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void AutoFitModuleAlreadyRunning(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void AutoFitErrorOccurred(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void AutoFitMaxSoundLevelExceeded(string fittingSessionId);

        /// <summary>
        /// The new method arrives as a MeasurementMethod value.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoFitMeasurementMethodChanged(string fittingSessionId, MeasurementMethod measurementMethod);

        /// <summary>
        /// Each call reports one capability together with its new value, so several capability
        /// changes arrive as several calls.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoFitCapabilityStatusChanged(string fittingSessionId, AutoFitCapability capability, AutoFitCapabilityValue newValue);

        [OperationContract(IsOneWay = true)]
        void AutoFitGainAdjustmentWarningOccurred(string fittingSessionId, string gainAdjustmentWarning);

        [OperationContract(IsOneWay = true)]
        void AutoFitResultsRemoved(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void AutoFitAvailableRationalesChanged(string fittingSessionId);

        /// <summary>
        /// ignoresBcExclusion travels with the rationale, so a receiver gets both values in one
        /// call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoFitRationaleChanged(string fittingSessionId, AutoFitRationale autoFitRationale, bool ignoresBcExclusion);

        /// <summary>
        /// As with RemLaunchSessionOpened, the REM session identifier accompanies the fitting
        /// session identifier.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoFitSessionOpened(string fittingSessionId, string remSessionId);

        /// <summary>
        /// The calibration date is a nullable DateTime inside Sideable, so each value may be absent
        /// and receivers must check for null before using it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoFitCalibrationDataAcquired(string fittingSessionId, Sideable<DateTime?> calibrationDate);

        [OperationContract(IsOneWay = true)]
        void AutoFitProbeGuideClosed(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void AutoFitProbeGuideStaleData(string fittingSessionId);

        /// <summary>
        /// The threshold and both distances are plain doubles; the contract itself fixes no units
        /// or ordering between minDistance and maxDistance.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoFitProbeGuideReady(string fittingSessionId, double properPlacementThreshold, double minDistance, double maxDistance);

        /// <summary>
        /// side is a nullable StrictSide, so a status can arrive without any side; isMeasuring and
        /// isFaulted are independent flags.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoFitProbeGuideStatus(string fittingSessionId, StrictSide? side, bool isMeasuring, bool isFaulted);

        /// <summary>
        /// Each reading carries the measured distance and whether placement is correct, so no
        /// earlier state is needed to interpret it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AutoFitProbeGuideValue(string fittingSessionId, double distance, bool isPlacementCorrect);

        #endregion AutoFit events
        #region RemoteFitting/RemoteAssistance events

        /// <summary>
        /// Four remote assistance operations take no session identifier at all. Instead, each
        /// carries a ConstantQueueContextResolver attribute with the same fixed string: this one,
        /// RemoteAssistanceLogOnRequestCompleted, RemoteAssistanceConfigurationUpdated and
        /// RemoteAssistancePasswordResetRequestCompleted.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(ConstantQueueContextResolver), "RemoteFitting_dummy_context")]
        void RemoteAssistanceEndUserRegionCheckCompleted(string regionMatch);

        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(ConstantQueueContextResolver), "RemoteFitting_dummy_context")]
        void RemoteAssistanceLogOnRequestCompleted(string logOnRequestInfo);

        /// <summary>
        /// From here on, the remote assistance operations return to taking the fitting session
        /// identifier first, with their result carried as a string.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RemoteAssistanceConnectCompleted(string fittingSessionId, string firstConnectInfo);

        [OperationContract(IsOneWay = true)]
        void RemoteAssistanceDisconnectCompleted(string fittingSessionId, string disconnectResult);

        [OperationContract(IsOneWay = true)]
        void RemoteAssistanceConnectionStateChanged(string fittingSessionId, string connectionStateChangedInfo);

        [OperationContract(IsOneWay = true)]
        void RemoteAssistancePartnerStatusChanged(string fittingSessionId, string partnerStatusChangedInfo);

        /// <summary>
        /// The received message arrives as one string, and RemoteAssistanceTextMessageDelivered
        /// below carries no message content at all.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RemoteAssistanceTextMessageReceived(string fittingSessionId, string receivedMessageInfo);

        [OperationContract(IsOneWay = true)]
        void RemoteAssistanceTextMessageDelivered(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RemoteAssistanceStartVisitCompleted(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void RemoteAssistanceVideoCallDataAvailable(string fittingSessionId, string videoCallData);

        [OperationContract(IsOneWay = true)]
        void RemoteAssistancePatientSideDetectionResultReceived(string fittingSessionId, string resultInfo);

        [OperationContract(IsOneWay = true)]
        void RemoteAssistanceNegotiatedVersionChanged(string fittingSessionId, string negotiatedVersion);

        /// <summary>
        /// This operation sits among the remote assistance operations but lacks their prefix, and
        /// it reports the error type as a string.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MessageWithWrongVersionReceived(string fittingSessionId, string errorType);

        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(ConstantQueueContextResolver), "RemoteFitting_dummy_context")]
        void RemoteAssistanceConfigurationUpdated(string result);

        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(ConstantQueueContextResolver), "RemoteFitting_dummy_context")]
        void RemoteAssistancePasswordResetRequestCompleted(string result);


        #endregion RemoteFitting/RemoteAssistance events

        /// <summary>
        /// The age group arrives as an int index; the contract itself does not check its range.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PediatricFittingModeEntered(string fittingSessionId, int pediatricClientAgeGroupIndex);

        [OperationContract(IsOneWay = true)]
        void PediatricFittingModeLeft(string fittingSessionId);

        #region Device connection events
        [OperationContract(IsOneWay = true)]
        void DeviceConnected(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void DeviceDisconnected(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void DeviceConnectionLost(string fittingSessionId);

        /// <summary>
        /// DeviceErrorOccurred and DeviceUncalibrated pass their details as strings, while the
        /// other device connection operations carry only the session identifier.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeviceErrorOccurred(string fittingSessionId, string errorData);

        [OperationContract(IsOneWay = true)]
        void DeviceUncalibrated(string fittingSessionId, string eventData);

        [OperationContract(IsOneWay = true)]
        void DeviceConfigurationChanged(string fittingSessionId);

        /// <summary>
        /// DeviceConfigurationRequired and the two binaural sound field operations below carry the
        /// same Priority marker as the feedback measurement group.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [Priority]
        void DeviceConfigurationRequired(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        [Priority]
        void BinauralSoundFieldAssistRequired(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        [Priority]
        void BinauralSoundFieldAssistPerformed(string fittingSessionId);
        #endregion Device connection events

        /// <summary>
        /// inputAddressType is a System.UriHostNameType, the enumeration returned by
        /// Uri.CheckHostName. It classifies inputAddress as Dns, IPv4, IPv6, Basic or Unknown. This
        /// operation, NetworkAddressTestDeviceFound and AvailableInstrumentsChanged share the same
        /// fixed context string.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(ConstantQueueContextResolver), "General_dummy_context")]
        void NetworkAddressTestCompleted(UriHostNameType inputAddressType, string inputAddress);

        /// <summary>
        /// An IPHostEntry holds a host name, aliases and addresses. Because it crosses a WCF
        /// contract, it must be serializable by whatever serializer the endpoint is configured
        /// with.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(ConstantQueueContextResolver), "General_dummy_context")]
        void NetworkAddressTestDeviceFound(UriHostNameType inputAddressType, string inputAddress, System.Net.IPHostEntry resultHostEntry);

        [OperationContract(IsOneWay = true)]
        void CrosReceptionChanged(string fittingSessionId);

        #region General events
        /// <summary>
        /// This operation has no parameters, so the fixed string in its resolver attribute is the
        /// only context it carries.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        [ContextResolver(typeof(ConstantQueueContextResolver), "General_dummy_context")]
        void AvailableInstrumentsChanged();

        [OperationContract(IsOneWay = true)]
        void RequestAvailableMediumsCompleted(string fittingSessionId, string[] availableMediums);

        /// <summary>
        /// MuteStatusChanged names one side, while TinnitusMuteStatusChanged below carries only the
        /// muted flag without any side.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MuteStatusChanged(string fittingSessionId, StrictSide side, bool muted);

        [OperationContract(IsOneWay = true)]
        void TinnitusMuteStatusChanged(string fittingSessionId, bool muted);

        [OperationContract(IsOneWay = true)]
        void InstrumentLoggingDataReady(string fittingSessionId);

        #endregion
        /// <summary>
        /// This operation sits outside the general region but carries the same session identifier
        /// and info string shape as ReprescriptionSuggested.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReprescriptionCompleted(string fittingSessionId, string info);

        #region Bluetooth firmware upgrade events

        /// <summary>
        /// The Bluetooth firmware operations pass their details per side as free-form strings, so
        /// the receiver must parse whatever format the sender uses.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FirmwareUpgradeAvailabilityChanged(string fittingSessionId, StrictSide side, string firmwareUpgradeAvailabilityData);

        [OperationContract(IsOneWay = true)]
        void FirmwareUpgradePackageRemoved(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void PricePointsAvailabilityChanged(string fittingSessionId, StrictSide side, string pricePointsAvailabilityData);

        [OperationContract(IsOneWay = true)]
        void PricePointApplied(string fittingSessionId, StrictSide side, string resultData);

        [OperationContract(IsOneWay = true)]
        void TrialPeriodChanged(string fittingSessionId, StrictSide side, string eventData);

        [OperationContract(IsOneWay = true)]
        void HiStateUtlOperationFailed(string fittingSessionId, StrictSide side, string infoMessage);

        /// <summary>
        /// Unlike its neighbours in this region, this operation carries an array of sides instead
        /// of a single side.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void TinnitusShapingLevelChangedOnValidation(string fittingSessionId, StrictSide[] sides);

        [OperationContract(IsOneWay = true)]
        void TransferSettingsCompleted(string fittingSessionId, string info);

        #endregion

        [OperationContract(IsOneWay = true)]
        void UseInSituAudiogramCleared(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void InSituAudiogramRemoved(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void UseInSituAudiogramSettingChanged(string fittingSessionId);

        /// <summary>
        /// The in situ audiometry state arrives as a status string for one side.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void InSituAudiometryStateChanged(string fittingSessionId, StrictSide side, string status);

        /// <summary>
        /// All current measurement responses come as one string array in each call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MeasurementResponseChanged(string fittingSessionId, string[] measurementResponses);

        [OperationContract(IsOneWay = true)]
        void FeedbackLimitWarning(string fittingSessionId, Sideable<bool> sidesLimited);

        [OperationContract(IsOneWay = true)]
        void MeasuredLimitRemoved(string fittingSessionId, Sideable<bool> removedOnSide);

        /// <summary>
        /// riskKey is a string paired with a single side, so one call reports one indicator on one
        /// side.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FeedbackIndicatorChanged(string fittingSessionId, string riskKey, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void BatteryStatusChanged(string fittingSessionId, string status);

        /// <summary>
        /// BatteryChargingStateChanged and BatteryReplaced name the affected sides, while
        /// BatteryChargingStateRefreshSuggested carries only the session.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BatteryChargingStateChanged(string fittingSessionId, StrictSide[] sides);
        [OperationContract(IsOneWay = true)]
        void BatteryChargingStateRefreshSuggested(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void BatteryReplaced(string fittingSessionId, StrictSide[] sides);

        /// <summary>
        /// The instrument upgrade operations take an upgrade session identifier and a detectId. The
        /// shared detectId lets the receiver tie detection, start, success, error and abort events
        /// to the same detection.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void InstrumentDetectionStatusChanged(string upgradeSessionId, string detectId, string status, string detectedHIs);

        [OperationContract(IsOneWay = true)]
        void InstrumentDetectedOnWrongSide(string upgradeSessionId, string detectId);

        /// <summary>
        /// The success report carries the serial number and new version, plus
        /// bondingListRestoreStatus as a separate string. A receiver therefore gets the bonding
        /// list restore outcome in the same call as the upgrade result.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void InstrumentUpgradeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, string newVersion, string bondingListRestoreStatus);

        /// <summary>
        /// Both the new and the old internal model are sent, so a receiver can tell what changed
        /// without keeping earlier state.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PricePointChangeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string newInternalInstrumentModel, string oldInternalInstrumentModel);

        [OperationContract(IsOneWay = true)]
        void InstrumentUpgradeError(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, string upgradeError);

        [OperationContract(IsOneWay = true)]
        void InstrumentUpgradeCloudCommunicationOccurred(string upgradeSessionId, string detectId, StrictSide side, string serialNumber);

        /// <summary>
        /// rechargeable is sent with the failure, but no error text is included.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void BondingListBackupFailed(string upgradeSessionId, string detectId, bool rechargeable);

        [OperationContract(IsOneWay = true)]
        void InstrumentUpgradeAborted(string upgradeSessionId, string detectId, string upgradeAbortionReason);

        [OperationContract(IsOneWay = true)]
        void InstrumentUpgradeStarted(string upgradeSessionId, string detectId, StrictSide side);

        /// <summary>
        /// Although it sits outside the upgrade region, this operation also takes an upgrade
        /// session identifier.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeviceLatencyStatusChanged(string upgradeSessionId, bool latencyOccurred);

        #region BleDeviceUpgradeNotification

        /// <summary>
        /// In this region the device is identified by an int serial number, whereas the instrument
        /// upgrade operations above pass serial numbers as strings.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeviceDetected(string upgradeSessionId, string device);

        [OperationContract(IsOneWay = true)]
        void DeviceRemoved(string upgradeSessionId, int serialNumber);

        /// <summary>
        /// percentDone is a plain int and timeRemaining a TimeSpan; neither is range-checked by the
        /// contract.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeviceUpgradeProgress(string upgradeSessionId, int serialNumber, int percentDone, TimeSpan timeRemaining);

        [OperationContract(IsOneWay = true)]
        void DeviceUploadFinished(string upgradeSessionId, int serialNumber, string status);

        #endregion 

        [OperationContract(IsOneWay = true)]
        void ProgramLinkingChanged(string fittingSessionId, bool enabled);

        [OperationContract(IsOneWay = true)]
        void RemSettingsRestored(string fittingSessionId);

        /// <summary>
        /// instrumentsUpdated tells whether the instruments were changed as part of the
        /// deactivation.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RemDeactivated(string fittingSessionId, bool instrumentsUpdated);

        [OperationContract(IsOneWay = true)]
        void ClientAgeChanged(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void ClientGenderChanged(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void BcInclusionChanged(string fittingSessionId);

        /// <summary>
        /// lockState is sent as a plain flag with the session identifier.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NoahOfficeLockableState(string fittingSessionId, bool lockState);

        [OperationContract(IsOneWay = true)]
        void FineTuningAssistantDataChanged(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void IncompatibleProgramsResolved(string fittingSessionId);

        [OperationContract(IsOneWay = true)]
        void InstrumentWithCorruptedFirmwareDetected(string fittingSessionId);

        /// <summary>
        /// unitName defaults to an empty string for callers that omit it, unlike the null defaults
        /// on other optional parameters in this interface. The new value travels per side inside
        /// Sideable&lt;string&gt;, alongside the sides array and setting name.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void EndUserSettingsChanged(string fittingSessionId, StrictSide[] sides, string settingName, Sideable<string> newValue, string unitName = "");

        [OperationContract(IsOneWay = true)]
        void DataLoggingRequerySuggested(string fittingSessionId);

        /// <summary>
        /// DataLoggingConsentNotificationCenterMessage, SpokenNotificationWarning and
        /// RemoveNotificationCenterMessage all carry a notificationId string. The same identifier
        /// can therefore be used to match a later removal to an earlier message.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DataLoggingConsentNotificationCenterMessage(string fittingSessionId, string notificationId);

        [OperationContract(IsOneWay = true)]
        void SpokenNotificationWarning(string fittingSessionId, string notificationId);

        /// <summary>
        /// Fire event regarding the spoken notification language update.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session ID.</param>
        /// <param name="status">Update status.</param>
        /// <param name="progressValue">Update progress value.</param>
        [OperationContract(IsOneWay = true)]
        void SpokenNotificationLanguageUpdateEvent(string fittingSessionId, string status, double progressValue);

        /// <summary>
        /// Fire event regarding the spoken notification language package info read event.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session ID.</param>
        [OperationContract(IsOneWay = true)]
        void SpokenNotificationLanguagePackageInfoReadEvent(string fittingSessionId);

        /// <summary>
        /// The notificationId passed here is the value that identifies which previously sent
        /// notification message is meant.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RemoveNotificationCenterMessage(string fittingSessionId, string notificationId);

        /// <summary>
        /// Fire event when the spoken notification update fails to start.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session ID.</param>
        [OperationContract(IsOneWay = true)]
        void SpokenNotificationStartUpdateFailed(string fittingSessionId);
    }
}
