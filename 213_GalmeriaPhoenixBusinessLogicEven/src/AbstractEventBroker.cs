/*
 * Supplies a do-nothing implementation of the fitting-engine event broker interface, so a listener
 * can derive from it and override only the notifications it handles. The class holds no fields and
 * shares no state, and each method body is empty. The base versions therefore return at once with
 * no effect, in any order, any number of times, and with null or empty arguments. Most
 * notifications carry a fitting session id and the upgrade ones an upgrade session id. A few take
 * source and destination session ids, a medium session id, or no id at all.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
// using Galmeria.Phoenix.BusinessLogic.UpgradeLogic;

namespace Galmeria.Phoenix.BusinessLogic.EventBroker
{
    /// <summary>
    /// Being abstract, the class cannot be created on its own; a derived broker inherits a complete
    /// interface implementation, and an override need not call the base method because the base
    /// does nothing. RemoteAssistanceEndUserRegionCheckCompleted is the one member not marked
    /// virtual, so a derived class cannot override it and must re-implement the interface to react
    /// to it. C# takes optional-argument defaults from the type a call is compiled against. The
    /// defaults here (sides = null on MeasurementStateChanged, unitName = "" on
    /// EndUserSettingsChanged) therefore apply to calls made through this class.
    /// </summary>
    public abstract class AbstractEventBroker : IFittingEngineEventBroker
    {
        #region IFittingEngineEventBroker Implementation

        /// <inheritdoc />
        public virtual void AcousticsChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void AcousticsVerified(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void ActiveProgramChanged(string fittingSessionId, ProgramSlot activeSlotId)
        {
        }

        /// <inheritdoc />
        public virtual void EvtenoStatusChanged(string fittingSessionId, string evtenoInfo)
        {
        }

        /// <inheritdoc />
        public virtual void AudiogramChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide[] sides)
        {
        }

        /// <inheritdoc />
        public virtual void AutoConnectFailed(string fittingSessionId, bool anyReplacementCandidates)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitCapabilityStatusChanged(string fittingSessionId, AutoFitCapability capability, AutoFitCapabilityValue newValue)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitConnected(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitConnectionLost(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitDisconnected(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitErrorOccurred(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitMaxSoundLevelExceeded(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitMeasurementMethodChanged(string fittingSessionId, MeasurementMethod measurementMethod)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitMeasurementProgress(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitModuleAlreadyRunning(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitGainAdjustmentWarningOccurred(string fittingSessionId, string gainAdjustmentWarnings)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitProbeGuideClosed(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitProbeGuideStaleData(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitProbeGuideReady(string fittingSessionId, double properPlacementThreshold, double minDistance,
            double maxDistance)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitProbeGuideStatus(string fittingSessionId, Galmeria.Phoenix.StrictSide? side, bool isMeasuring, bool isFaulted)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitProbeGuideValue(string fittingSessionId, double distance, bool isPlacementCorrect)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitRationaleChanged(string fittingSessionId, AutoFitRationale autoFitRationale, bool ignoresBcExclusion)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitResultsRemoved(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitSessionOpened(string fittingSessionId, string remSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitAvailableRationalesChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void AutoFitCalibrationDataAcquired(string fittingSessionId, Galmeria.Phoenix.Sideable<DateTime?> calibrationDate)
        {
        }

        /// <inheritdoc />
        public void RemoteAssistanceEndUserRegionCheckCompleted(string regionMatch)
        {
            // default empty implementation
        }

        /// <inheritdoc />
        public virtual void AvailableInstrumentsChanged()
        {
        }

        /// <inheritdoc />
        public virtual void BasicPersonalProfileUpdated(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void BatteryStatusChanged(string fittingSessionId, string status)
        {
        }

        /// <inheritdoc />
        public virtual void BatteryChargingStateChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide[] sides)
        {
        }

        /// <inheritdoc />
        public virtual void BatteryChargingStateRefreshSuggested(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void BatteryReplaced(string fittingSessionId, Galmeria.Phoenix.StrictSide[] sides)
        {
        }

        /// <inheritdoc />
        public virtual void BatteryReplacementHistoryChanged(string fittingSessionId, Galmeria.Phoenix.Sideable<bool> sides)
        {
        }

        /// <inheritdoc />
        public virtual void BinauralSoundFieldAssistPerformed(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void NetworkAddressTestDeviceFound(
            UriHostNameType inputAddrType,
            string inputAddr,
            System.Net.IPHostEntry resultHostEntry)
        {
        }

        /// <inheritdoc />
        public virtual void NetworkAddressTestCompleted(
            UriHostNameType inputAddrType,
            string inputAddr)
        {
        }

        /// <inheritdoc />
        public virtual void BinauralSoundFieldAssistRequired(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void BleDeviceNameChanged(string fittingSessionId, Galmeria.Phoenix.Sideable<string> deviceNames)
        {
        }

        /// <inheritdoc />
        public virtual void BondingListBackupFailed(string upgradeSessionId, string detectId, bool rechargeable)
        {
        }

        /// <inheritdoc />
        public virtual void BondingListChanged(string fittingSessionId, string bondingList)
        {
        }

        /// <inheritdoc />
        public virtual void ChildSafetyApplicable(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void ConnectCompleted(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void ConnectionStatusChanged(string fittingSessionId, string connectInfo)
        {
        }

        /// <inheritdoc />
        public virtual void CrosReceptionChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void DetectionCompleted(string fittingSessionId, bool wasDetectingWithAutoConnect)
        {
        }

        /// <inheritdoc />
        public virtual void DetectionStarted(string fittingSessionId, string detectionSessionInfo)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceConfigurationChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceConfigurationRequired(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceConnected(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceConnectionLost(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceDetected(string upgradeSessionId, string device)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceDisconnected(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceErrorOccurred(string fittingSessionId, string errorData)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceLatencyStatusChanged(string upgradeSessionId, bool latencyOccurred)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceRemoved(string upgradeSessionId, int serialNumber)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceUncalibrated(string fittingSessionId, string eventData)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceUpgradeProgress(string upgradeSessionId, int serialNumber, int percentDone, TimeSpan timeRemaining)
        {
        }

        /// <inheritdoc />
        public virtual void DeviceUploadFinished(string upgradeSessionId, int serialNumber, string status)
        {
        }

        /// <inheritdoc />
        public virtual void ProgramLinkingChanged(string fittingSessionId, bool enabled)
        {
        }

        /// <inheritdoc />
        public virtual void DisconnectingStarted(string fittingSessionId, string connectInfo)
        {
        }

        /// <inheritdoc />
        public virtual void FeedbackIndicatorChanged(string fittingSessionId, string riskKey, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void FeedbackLimitWarning(string fittingSessionId, Galmeria.Phoenix.Sideable<bool> sidesLimited)
        {
        }

        /// <inheritdoc />
        public virtual void MeasuredLimitRemoved(string fittingSessionId, Galmeria.Phoenix.Sideable<bool> sidesLimited)
        {
        }

        /// <inheritdoc />
        public virtual void FeedbackMeasurementOperationCompleted(string fittingSessionId, string methodName, Galmeria.Phoenix.StrictSide[] sides,
            bool operationFailed)
        {
        }

        /// <inheritdoc />
        public virtual void FeedbackMeasurementAborted(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void FeedbackMeasurementFinished(string fittingSessionId, string result)
        {
        }

        /// <inheritdoc />
        public virtual void FeedbackMeasurementStateChanged(string fittingSessionId, string currentStatus)
        {
        }

        /// <inheritdoc />
        public virtual void FirmwareUpgradeAvailabilityChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side,
            string firmwareUpgradeAvailabilityData)
        {
        }

        /// <inheritdoc />
        public virtual void FirmwareUpgradePackageRemoved(string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void PricePointsAvailabilityChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string pricePointsAvailabilityData)
        {
        }

        /// <inheritdoc />
        public virtual void PricePointApplied(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string resultData)
        {
        }

        /// <inheritdoc />
        public virtual void TrialPeriodChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string eventData)
        {
        }

        /// <inheritdoc />
        public virtual void HiStateUtlOperationFailed(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string infoMessage)
        {
        }

        /// <inheritdoc />
        public virtual void IndicatorDemoCompleted(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string indicatorId,
            bool isVisual)
        {
        }

        /// <inheritdoc />
        public virtual void IndicatorDemoStarted(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string indicatorId,
            bool isVisual)
        {
        }

        /// <inheritdoc />
        public virtual void InSituAudiogramRemoved(string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void UseInSituAudiogramSettingChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void InSituAudiometryStateChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string status)
        {
        }

        /// <inheritdoc />
        public virtual void CommunicationError(string fittingSessionId, string communicationErrorInfo)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentDetected(string fittingSessionId, string detectedInstrument)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentDetectionStatusChanged(string upgradeSessionId, string detectId, string status, string detectedHIs)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentLoggingDataReady(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentSettingsRequerySuggested(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentUpgradeAborted(string upgradeSessionId, string detectId, string upgradeAbortionReason)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentUpgradeCloudCommunicationOccurred(string upgradeSessionId, string detectId,
            Galmeria.Phoenix.StrictSide side, string serialNumber)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentUpgradeError(string upgradeSessionId, string detectId, Galmeria.Phoenix.StrictSide side, string serialNumber,
            string upgradeError)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentUpgradeStarted(string upgradeSessionId, string detectId, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentUpgradeSucceeded(string upgradeSessionId, string detectId, Galmeria.Phoenix.StrictSide side, string serialNumber,
            string newVersion, string bondingListRestoreStatus)
        {
        }

        /// <inheritdoc />
        public virtual void PricePointChangeSucceeded(string upgradeSessionId, string detectId, Galmeria.Phoenix.StrictSide side,
            string newInternalInstrumentModel, string oldInternalInstrumentModel)
        {
        }

        /// <inheritdoc />
        public virtual void MeasurementProgress(string fittingSessionId, int percent)
        {
        }

        /// <inheritdoc />
        public virtual void MeasurementResponseChanged(string fittingSessionId, string[] measurementResponses)
        {
        }

        /// <inheritdoc />
        public virtual void MeasurementStateChanged(string fittingSessionId, string measurementState, Galmeria.Phoenix.StrictSide[] sides = null)
        {
        }

        /// <inheritdoc />
        public virtual void MediumDetected(string fittingSessionId, string programmingMediumDevice)
        {
        }

        /// <inheritdoc />
        public virtual void MediumDetectionAborted(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void MediumDetectionCompleted(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void MediumDetectionError(string fittingSessionId, string mediumDetectionErrorInfo)
        {
        }

        /// <inheritdoc />
        public virtual void MediumDetectionStarted(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void MediumDisconnected(string fittingSessionId, bool mediumConnectionExisted)
        {
        }

        /// <inheritdoc />
        public virtual void CommunicationMediumSpeedChanged(string mediumSessionId, string communicationMedium, bool isHighSpeed)
        {
        }

        /// <inheritdoc />
        public virtual void MessageWithWrongVersionReceived(string fittingSessionId, string errorType)
        {
        }

        /// <inheritdoc />
        public virtual void MuteStatusChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side, bool muted)
        {
        }

        /// <inheritdoc />
        public virtual void PasswordProtectionActivationChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void PediatricFittingModeEntered(string fittingSessionId, int pediatricClientAgeGroupIndex)
        {
        }

        /// <inheritdoc />
        public virtual void PediatricFittingModeLeft(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void PlayingSpottingBeepsCompleted(string fittingSessionId, string communicationChannel)
        {
        }

        /// <inheritdoc />
        public virtual void PossibleAcousticOptionsChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void ProbeGuideClosed(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void StopProbeGuideMeasurementStatusChanged(string fittingSessionId, bool waitingForOperationFinish)
        {
        }

        /// <inheritdoc />
        public virtual void ProbeGuideMeasurementStatusChanged(string fittingSessionId,
            Galmeria.Phoenix.Sideable<bool> isMeasuring)
        {
        }

        /// <inheritdoc />
        public virtual void ProbeGuideOpened(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void ProgramManagerStateChanged(string fittingSessionId, ProgramManagerOperation? programManagerOperation)
        {
        }

        /// <inheritdoc />
        public virtual void ProgramManagerOperationFailed(string fittingSessionId, ProgramManagerOperation? programManagerOperation)
        {
        }

        /// <inheritdoc />
        public virtual void QuestionnaireChanged(string fittingSessionId, string questionnaireElementId)
        {
        }

        /// <inheritdoc />
        public virtual void AudibleContrastThresholdChanged(string fittingSessionId, double? value, DateTime modificationDate)
        {
        }

        /// <inheritdoc />
        public virtual void PersonalizationMethodChanged(string fittingSessionId, PersonalizationMethod personalizationMethod)
        {
        }

        /// <inheritdoc />
        public virtual void QuestionnaireQuestionAnswered(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemModuleAlreadyRunning(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemModuleConnected(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemModuleConnectionLost(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemModuleDisconnected(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemModuleActivated(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemLaunchSessionOpened(string fittingSessionId, string remSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemLaunchCapabilityStatusChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemLaunchErrorOccurred(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemStoreDataCompleted(string fittingSessionId, bool isSuccess)
        {
        }

        /// <inheritdoc />
        public virtual void RemDataChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide[] sides, REMDataKind remDataKind)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceConfigurationUpdated(string result)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistancePasswordResetRequestCompleted(string result)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceConnectCompleted(string fittingSessionId, string firstConnectInfo)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceDisconnectCompleted(string fittingSessionId, string disconnectResult)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceConnectionStateChanged(string fittingSessionId, string connectionStateChangedInfo)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceLogOnRequestCompleted(string logOnRequestInfo)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceNegotiatedVersionChanged(string fittingSessionId, string negotiatedVersion)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistancePartnerStatusChanged(string fittingSessionId, string partnerStatusChangedInfo)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistancePatientSideDetectionResultReceived(string fittingSessionId, string resultInfo)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceStartVisitCompleted(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceTextMessageDelivered(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceTextMessageReceived(string fittingSessionId, string receivedMessageInfo)
        {
        }

        /// <inheritdoc />
        public virtual void RemoteAssistanceVideoCallDataAvailable(string fittingSessionId, string videoCallData)
        {
        }

        /// <inheritdoc />
        public virtual void RemSessionRestored(string sourceSessionId, string destinationSessionId, bool instrumentsUpdated)
        {
        }

        /// <inheritdoc />
        public virtual void ReprescriptionCompleted(string fittingSessionId, string info)
        {
        }

        /// <inheritdoc />
        public virtual void ReprescriptionSkippedDueToInSitu(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void ReprescriptionSuggested(string fittingSessionId, string info)
        {
        }

        /// <inheritdoc />
        public virtual void RequestAvailableMediumsCompleted(string fittingSessionId, string[] availableMediums)
        {
        }

        /// <inheritdoc />
        public virtual void ResponseChanged(string fittingSessionId, Galmeria.Phoenix.Sideable<ChangedResponseCurve[]> changedCurves)
        {
        }

        /// <inheritdoc />
        public virtual void SaveBatteryReplacementError(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void SelectionChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide[] sides, string requestId)
        {
        }

        /// <inheritdoc />
        public virtual void SelectionChangeFailed(string fittingSessionId, string requestId)
        {
        }

        /// <inheritdoc />
        public virtual void SessionClosed(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void SessionDataCopied(string sourceSessionId, string destinationSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void SessionDataLoaded(string fittingSessionId, string loadResult, string info)
        {
        }

        /// <inheritdoc />
        public virtual void SessionSaved(string fittingSessionId, bool success, string info)
        {
        }

        /// <inheritdoc />
        public virtual void SmartSpeakerModuleChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void SmartSpeakerModuleChangedBinaural(string fittingSessionId, Galmeria.Phoenix.StrictSide[] sides)
        {
        }

        /// <inheritdoc />
        public virtual void SpokenNotificationSettingsChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string id,
            string selectedValue)
        {
        }

        /// <inheritdoc />
        public virtual void SpokenNotificationDataUpdated(string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void SpokenNotificationOperationFailed(string fittingSessionId, Galmeria.Phoenix.StrictSide side)
        {
        }

        /// <inheritdoc />
        public virtual void SSDChanged(string fittingSessionId, Galmeria.Phoenix.Sideable<bool> hasSSD)
        {
        }

        /// <inheritdoc />
        public virtual void TechnicalMeasurementInitialized(string fittingSessionId, Galmeria.Phoenix.StrictSide side, TechnicalMode setting)
        {
        }

        /// <inheritdoc />
        public virtual void TechnicalMeasurementWriteCompleted(string fittingSessionId, Galmeria.Phoenix.StrictSide side, TechnicalMode setting)
        {
        }

        /// <inheritdoc />
        public virtual void TechnicalMeasurementWriteFailure(string fittingSessionId, Galmeria.Phoenix.StrictSide side, string errorInfo)
        {
        }

        /// <inheritdoc />
        public virtual void TinnitusMuteStatusChanged(string fittingSessionId, bool muted)
        {
        }

        /// <inheritdoc />
        public virtual void TinnitusShapingLevelChangedOnValidation(string fittingSessionId, Galmeria.Phoenix.StrictSide[] sides)
        {
        }

        /// <inheritdoc />
        public virtual void TransferSettingsCompleted(string fittingSessionId, string info)
        {
        }

        /// <inheritdoc />
        public virtual void TrimmerChanged(string fittingSessionId, string[] trimmerPath)
        {
        }

        /// <inheritdoc />
        public virtual void UndoRedoActionsChanged(string fittingSessionId, string[] undoActionNames, string[] redoActionNames)
        {
        }

        /// <inheritdoc />
        public virtual void UpgradeFirmwareCompleted(string fittingSessionId, string programmingMediumDevice, bool result)
        {
        }

        /// <inheritdoc />
        public virtual void UpgradeFirmwareProgress(string fittingSessionId, string programmingMediumDevice, int progress)
        {
        }

        /// <inheritdoc />
        public virtual void UpgradeFirmwareStarted(string fittingSessionId, string programmingMediumDevice)
        {
        }

        /// <inheritdoc />
        public virtual void UseInSituAudiogramCleared(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void ProgramLabelsUpdated(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemSettingsRestored(string fittingSessionId)

        {
        }

        /// <inheritdoc />
        public virtual void RemDeactivated(string fittingSessionId, bool instrumentsUpdated)
        {
        }

        /// <inheritdoc />
        public virtual void ClientAgeChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void ClientGenderChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void NoahOfficeLockableState(string fittingSessionId, bool lockState)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentDetectedOnWrongSide(string upgradeSessionId, string detectId)
        {
        }

        /// <inheritdoc />
        public virtual void BcInclusionChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void FineTuningAssistantDataChanged(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void IncompatibleProgramsResolved(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void InstrumentWithCorruptedFirmwareDetected(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void EndUserSettingsChanged(string fittingSessionId, Galmeria.Phoenix.StrictSide[] sides, string settingName, Galmeria.Phoenix.Sideable<string> newValue, string unitName = "")
        {
        }

        /// <inheritdoc />
        public virtual void DataLoggingRequerySuggested(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void DataLoggingConsentNotificationCenterMessage(string fittingSessionId, string notificationId)
        {
        }

        /// <inheritdoc />
        public virtual void SpokenNotificationWarning(string fittingSessionId, string notificationId)
        {
        }

        /// <inheritdoc />
        public virtual void SpokenNotificationLanguageUpdateEvent(string fittingSessionId, string status, double progressValue)
        {
        }

        /// <inheritdoc />
        public virtual void SpokenNotificationLanguagePackageInfoReadEvent(string fittingSessionId)
        {
        }

        /// <inheritdoc />
        public virtual void RemoveNotificationCenterMessage(string fittingSessionId, string notificationId)
        {
        }

        /// <inheritdoc />
        public virtual void SpokenNotificationStartUpdateFailed(string fittingSessionId)
        {
        }

        #endregion IFittingEngineEventBroker Implementation
    }
}
