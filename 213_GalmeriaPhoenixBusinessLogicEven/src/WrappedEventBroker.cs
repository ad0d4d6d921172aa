/*
 * Forwards each fitting-engine event notification to another IFittingEngineEventBroker given at
 * construction, so that subclasses can intercept chosen notifications and let the rest pass
 * straight through. The only state is the inner broker. It is set once in the constructor and read
 * by each forwarding member. Each member shown hands its arguments to the same-named member of the
 * inner broker, unchanged and in the same order. It returns nothing and catches nothing, so an
 * exception thrown by the inner broker reaches the original caller. The class itself implements
 * the interface, so the inner broker can be another subclass, and several layers can be stacked
 * into a chain that ends at a broker doing the real work.
 */
#nullable enable

using System;
using System.Net;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;

namespace Galmeria.Phoenix.BusinessLogic.EventBroker;

/// <summary>
/// A subclass overrides only the notifications it cares about, does its own work, and then calls
/// the base member to keep the event moving downstream. An override that never calls the base
/// member stops that notification at its level, so the inner broker and any brokers it wraps never
/// see it. Calling the base member first or last decides whether the subclass reacts before or
/// after everything downstream.
/// </summary>
public abstract class WrappedEventBroker : IFittingEngineEventBroker {
    /// <summary>
    /// The field is private, so subclasses cannot reach the inner broker directly and must go
    /// through the base members. It is readonly, so the forwarding target is fixed for the object's
    /// lifetime and cannot change partway through a session.
    /// </summary>
    private readonly IFittingEngineEventBroker wrapped;

    /// <summary>
    /// There is no runtime null check here. With nullable annotations enabled, the compiler warns
    /// about a null argument. If one gets through anyway, it does not fail here; it fails later as
    /// a NullReferenceException on the first forwarded notification.
    /// </summary>
    protected WrappedEventBroker(IFittingEngineEventBroker wrapped) {
        this.wrapped = wrapped;
    }

    /// <summary>
    /// The session id is forwarded untouched. This layer neither validates it nor looks it up, so
    /// an unknown id reaches the inner broker as is, and any rejection happens there.
    /// </summary>
    public virtual void AcousticsChanged(string fittingSessionId, StrictSide side) {
        wrapped.AcousticsChanged(fittingSessionId, side);
    }

    public virtual void AcousticsVerified(string fittingSessionId) {
        wrapped.AcousticsVerified(fittingSessionId);
    }

    /// <summary>
    /// The base member forwards whatever it receives. An override that wants downstream to see a
    /// different slot can call the base member with its own value instead of the incoming one.
    /// </summary>
    public virtual void ActiveProgramChanged(string fittingSessionId, ProgramSlot activeSlotId) {
        wrapped.ActiveProgramChanged(fittingSessionId, activeSlotId);
    }

    public virtual void ProgramLabelsUpdated(string fittingSessionId) {
        wrapped.ProgramLabelsUpdated(fittingSessionId);
    }

    /// <summary>
    /// Strings cannot be changed in place. To alter what downstream receives for a payload such as
    /// evtenoInfo, an override must pass a different string to the base member.
    /// </summary>
    public virtual void EvtenoStatusChanged(string fittingSessionId, string evtenoInfo) {
        wrapped.EvtenoStatusChanged(fittingSessionId, evtenoInfo);
    }

    /// <summary>
    /// The sides array is not copied. The same instance reaches the inner broker, so an override
    /// that edits its elements before calling the base member changes what downstream sees. An edit
    /// made afterwards affects anyone downstream that kept the reference. A null array passes
    /// through as null.
    /// </summary>
    public virtual void AudiogramChanged(string fittingSessionId, StrictSide[] sides) {
        wrapped.AudiogramChanged(fittingSessionId, sides);
    }

    /// <summary>
    /// The default of false applies only when a caller holding this class or a subclass type omits
    /// the argument; the compiler fills it in at the call site. For example, AutoConnectFailed(id)
    /// on such a reference forwards false explicitly, so whatever default the interface itself
    /// declares plays no part in that call.
    /// </summary>
    public virtual void AutoConnectFailed(string fittingSessionId, bool anyReplacementCandidates = false) {
        wrapped.AutoConnectFailed(fittingSessionId, anyReplacementCandidates);
    }

    public virtual void AutoFitCapabilityStatusChanged(string fittingSessionId, AutoFitCapability capability, AutoFitCapabilityValue newValue) {
        wrapped.AutoFitCapabilityStatusChanged(fittingSessionId, capability, newValue);
    }

    public virtual void AutoFitConnected(string fittingSessionId) {
        wrapped.AutoFitConnected(fittingSessionId);
    }

    /// <summary>
    /// Connected, lost and disconnected are separate notifications, and this layer keeps no
    /// per-session state. A disconnect with no preceding connect is forwarded just the same, so any
    /// ordering check belongs in a subclass or downstream.
    /// </summary>
    public virtual void AutoFitConnectionLost(string fittingSessionId) {
        wrapped.AutoFitConnectionLost(fittingSessionId);
    }

    public virtual void AutoFitDisconnected(string fittingSessionId) {
        wrapped.AutoFitDisconnected(fittingSessionId);
    }

    /// <summary>
    /// There is no error payload here, only the session id. An override that needs details of the
    /// failure cannot get them from this call.
    /// </summary>
    public virtual void AutoFitErrorOccurred(string fittingSessionId) {
        wrapped.AutoFitErrorOccurred(fittingSessionId);
    }

    public virtual void AutoFitMaxSoundLevelExceeded(string fittingSessionId) {
        wrapped.AutoFitMaxSoundLevelExceeded(fittingSessionId);
    }

    public virtual void AutoFitMeasurementMethodChanged(string fittingSessionId, MeasurementMethod measurementMethod) {
        wrapped.AutoFitMeasurementMethodChanged(fittingSessionId, measurementMethod);
    }

    public virtual void AutoFitModuleAlreadyRunning(string fittingSessionId) {
        wrapped.AutoFitModuleAlreadyRunning(fittingSessionId);
    }

    public virtual void AutoFitGainAdjustmentWarningOccurred(string fittingSessionId, string gainAdjustmentWarning) {
        wrapped.AutoFitGainAdjustmentWarningOccurred(fittingSessionId, gainAdjustmentWarning);
    }

    public virtual void AutoFitProbeGuideClosed(string fittingSessionId) {
        wrapped.AutoFitProbeGuideClosed(fittingSessionId);
    }

    public virtual void AutoFitProbeGuideStaleData(string fittingSessionId) {
        wrapped.AutoFitProbeGuideStaleData(fittingSessionId);
    }

    /// <summary>
    /// The side parameter is nullable and is forwarded as is. An override that reads it must handle
    /// null before using it as a StrictSide.
    /// </summary>
    public virtual void AutoFitProbeGuideStatus(string fittingSessionId, StrictSide? side, bool isMeasuring, bool isFaulted) {
        wrapped.AutoFitProbeGuideStatus(fittingSessionId, side, isMeasuring, isFaulted);
    }

    /// <summary>
    /// The distance is not range-checked. A negative value or NaN reaches the inner broker exactly
    /// as given.
    /// </summary>
    public virtual void AutoFitProbeGuideValue(string fittingSessionId, double distance, bool isPlacementCorrect) {
        wrapped.AutoFitProbeGuideValue(fittingSessionId, distance, isPlacementCorrect);
    }

    /// <summary>
    /// The three thresholds are forwarded without any consistency check. For example, minDistance
    /// 5.0 with maxDistance 2.0 passes through unchanged, so any check that the range is ordered
    /// must happen in an override or downstream.
    /// </summary>
    public virtual void AutoFitProbeGuideReady(string fittingSessionId, double properPlacementThreshold, double minDistance, double maxDistance) {
        wrapped.AutoFitProbeGuideReady(fittingSessionId, properPlacementThreshold, minDistance, maxDistance);
    }

    public virtual void AutoFitRationaleChanged(string fittingSessionId, AutoFitRationale autoFitRationale, bool ignoresBcExclusion) {
        wrapped.AutoFitRationaleChanged(fittingSessionId, autoFitRationale, ignoresBcExclusion);
    }

    public virtual void AutoFitResultsRemoved(string fittingSessionId) {
        wrapped.AutoFitResultsRemoved(fittingSessionId);
    }

    public virtual void AutoFitSessionOpened(string fittingSessionId, string remSessionId) {
        wrapped.AutoFitSessionOpened(fittingSessionId, remSessionId);
    }

    public virtual void AutoFitAvailableRationalesChanged(string fittingSessionId) {
        wrapped.AutoFitAvailableRationalesChanged(fittingSessionId);
    }

    /// <summary>
    /// The Sideable&lt;DateTime?&gt; argument is forwarded without inspection. Absent dates allowed
    /// by its nullable type argument reach the inner broker unchanged.
    /// </summary>
    public virtual void AutoFitCalibrationDataAcquired(string fittingSessionId, Sideable<DateTime?> calibrationDate) {
        wrapped.AutoFitCalibrationDataAcquired(fittingSessionId, calibrationDate);
    }

    /// <summary>
    /// This notification carries no session id. An override that keys its work on the session has
    /// nothing to key on here and must treat it as applying regardless of session.
    /// </summary>
    public virtual void AvailableInstrumentsChanged() {
        wrapped.AvailableInstrumentsChanged();
    }

    public virtual void BatteryStatusChanged(string fittingSessionId, string status) {
        wrapped.BatteryStatusChanged(fittingSessionId, status);
    }

    /// <summary>
    /// The single-side and array forms of battery notifications are separate members. An override
    /// that wants every battery change must intercept each relevant member.
    /// </summary>
    public virtual void BatteryChargingStateChanged(string fittingSessionId, StrictSide[] sides) {
        wrapped.BatteryChargingStateChanged(fittingSessionId, sides);
    }

    public virtual void BatteryChargingStateRefreshSuggested(string fittingSessionId) {
        wrapped.BatteryChargingStateRefreshSuggested(fittingSessionId);
    }

    public virtual void BatteryReplaced(string fittingSessionId, StrictSide[] sides) {
        wrapped.BatteryReplaced(fittingSessionId, sides);
    }

    /// <summary>
    /// The parameter is named sides but its type is Sideable&lt;bool&gt;, not StrictSide[]. An
    /// override written for the array-based members cannot be copied here unchanged.
    /// </summary>
    public virtual void BatteryReplacementHistoryChanged(string fittingSessionId, Sideable<bool> sides) {
        wrapped.BatteryReplacementHistoryChanged(fittingSessionId, sides);
    }

    public virtual void BinauralSoundFieldAssistPerformed(string fittingSessionId) {
        wrapped.BinauralSoundFieldAssistPerformed(fittingSessionId);
    }

    /// <summary>
    /// IPHostEntry is a reference type, and the same object reaches the inner broker. Changes an
    /// override makes to it, such as to its AddressList array, are visible downstream. Neither
    /// network-test member carries a session id.
    /// </summary>
    public virtual void NetworkAddressTestDeviceFound(UriHostNameType inputAddrType, string inputAddr, IPHostEntry resultHostEntry) {
        wrapped.NetworkAddressTestDeviceFound(inputAddrType, inputAddr, resultHostEntry);
    }

    public virtual void NetworkAddressTestCompleted(UriHostNameType inputAddrType, string inputAddr) {
        wrapped.NetworkAddressTestCompleted(inputAddrType, inputAddr);
    }

    public virtual void BinauralSoundFieldAssistRequired(string fittingSessionId) {
        wrapped.BinauralSoundFieldAssistRequired(fittingSessionId);
    }

    public virtual void BleDeviceNameChanged(string fittingSessionId, Sideable<string> deviceNames) {
        wrapped.BleDeviceNameChanged(fittingSessionId, deviceNames);
    }

    /// <summary>
    /// The first argument is an upgrade-session id, not a fitting-session id. An override that
    /// keeps per-session state must not assume that all ids passed through this class come from one
    /// kind of session.
    /// </summary>
    public virtual void BondingListBackupFailed(string upgradeSessionId, string detectId, bool rechargeable) {
        wrapped.BondingListBackupFailed(upgradeSessionId, detectId, rechargeable);
    }

    public virtual void BondingListChanged(string fittingSessionId, string bondingList) {
        wrapped.BondingListChanged(fittingSessionId, bondingList);
    }

    public virtual void ChildSafetyApplicable(string fittingSessionId) {
        wrapped.ChildSafetyApplicable(fittingSessionId);
    }

    public virtual void ConnectCompleted(string fittingSessionId) {
        wrapped.ConnectCompleted(fittingSessionId);
    }

    public virtual void ConnectionStatusChanged(string fittingSessionId, string connectInfo) {
        wrapped.ConnectionStatusChanged(fittingSessionId, connectInfo);
    }

    public virtual void CrosReceptionChanged(string fittingSessionId) {
        wrapped.CrosReceptionChanged(fittingSessionId);
    }

    /// <summary>
    /// The wasDetectingWithAutoConnect flag is forwarded as given. An override that reacts only to
    /// auto-connect detections can test it and still call the base member for both cases.
    /// </summary>
    public virtual void DetectionCompleted(string fittingSessionId, bool wasDetectingWithAutoConnect) {
        wrapped.DetectionCompleted(fittingSessionId, wasDetectingWithAutoConnect);
    }

    public virtual void DetectionStarted(string fittingSessionId, string detectionSessionInfo) {
        wrapped.DetectionStarted(fittingSessionId, detectionSessionInfo);
    }

    public virtual void DeviceConfigurationChanged(string fittingSessionId) {
        wrapped.DeviceConfigurationChanged(fittingSessionId);
    }

    public virtual void DeviceConfigurationRequired(string fittingSessionId) {
        wrapped.DeviceConfigurationRequired(fittingSessionId);
    }

    public virtual void DeviceConnected(string fittingSessionId) {
        wrapped.DeviceConnected(fittingSessionId);
    }

    public virtual void DeviceConnectionLost(string fittingSessionId) {
        wrapped.DeviceConnectionLost(fittingSessionId);
    }

    /// <summary>
    /// This is another upgrade-session notification. The device payload is a plain string that is
    /// forwarded unparsed.
    /// </summary>
    public virtual void DeviceDetected(string upgradeSessionId, string device) {
        wrapped.DeviceDetected(upgradeSessionId, device);
    }

    public virtual void DeviceDisconnected(string fittingSessionId) {
        wrapped.DeviceDisconnected(fittingSessionId);
    }

    public virtual void DeviceErrorOccurred(string fittingSessionId, string errorData) {
        wrapped.DeviceErrorOccurred(fittingSessionId, errorData);
    }

    public virtual void DeviceLatencyStatusChanged(string upgradeSessionId, bool latencyOccurred) {
        wrapped.DeviceLatencyStatusChanged(upgradeSessionId, latencyOccurred);
    }

    /// <summary>
    /// Here the serial number is an int, while the InstrumentUpgrade* members take it as a string.
    /// An override correlating the two must convert between them, for example 12345 and "12345".
    /// </summary>
    public virtual void DeviceRemoved(string upgradeSessionId, int serialNumber) {
        wrapped.DeviceRemoved(upgradeSessionId, serialNumber);
    }

    public virtual void DeviceUncalibrated(string fittingSessionId, string eventData) {
        wrapped.DeviceUncalibrated(fittingSessionId, eventData);
    }

    /// <summary>
    /// Neither the percentage nor the time span is range-checked. A percentDone of 150 or a
    /// negative timeRemaining reaches the inner broker as given.
    /// </summary>
    public virtual void DeviceUpgradeProgress(string upgradeSessionId, int serialNumber, int percentDone, TimeSpan timeRemaining) {
        wrapped.DeviceUpgradeProgress(upgradeSessionId, serialNumber, percentDone, timeRemaining);
    }

    public virtual void DeviceUploadFinished(string upgradeSessionId, int serialNumber, string status) {
        wrapped.DeviceUploadFinished(upgradeSessionId, serialNumber, status);
    }

    /// <summary>
    /// The enabled flag carries both directions of the change in one member, so an override that
    /// handles only one direction tests the flag.
    /// </summary>
    public virtual void ProgramLinkingChanged(string fittingSessionId, bool enabled) {
        wrapped.ProgramLinkingChanged(fittingSessionId, enabled);
    }

    public virtual void DisconnectingStarted(string fittingSessionId, string connectInfo) {
        wrapped.DisconnectingStarted(fittingSessionId, connectInfo);
    }

    /// <summary>
    /// The riskKey and side arrive together and are forwarded together. An override filtering by
    /// side must still call the base member for sides it ignores, or those indicator changes are
    /// lost downstream.
    /// </summary>
    public virtual void FeedbackIndicatorChanged(string fittingSessionId, string riskKey, StrictSide side) {
        wrapped.FeedbackIndicatorChanged(fittingSessionId, riskKey, side);
    }

    /// <summary>
    /// Feedback limits being set and measured limits being removed are separate members with the
    /// same argument shape. Intercepting one does not intercept the other.
    /// </summary>
    public virtual void FeedbackLimitWarning(string fittingSessionId, Sideable<bool> sidesLimited) {
        wrapped.FeedbackLimitWarning(fittingSessionId, sidesLimited);
    }

    public virtual void MeasuredLimitRemoved(string fittingSessionId, Sideable<bool> sidesLimited) {
        wrapped.MeasuredLimitRemoved(fittingSessionId, sidesLimited);
    }

    /// <summary>
    /// Success and failure arrive on this same member. An override that cares only about failures
    /// checks operationFailed and still forwards the successes by calling the base member.
    /// </summary>
    public virtual void FeedbackMeasurementOperationCompleted(string fittingSessionId, string methodName, StrictSide[] sides, bool operationFailed) {
        wrapped.FeedbackMeasurementOperationCompleted(fittingSessionId, methodName, sides, operationFailed);
    }

    public virtual void FeedbackMeasurementAborted(string fittingSessionId) {
        wrapped.FeedbackMeasurementAborted(fittingSessionId);
    }

    public virtual void FeedbackMeasurementFinished(string fittingSessionId, string result) {
        wrapped.FeedbackMeasurementFinished(fittingSessionId, result);
    }

    public virtual void FeedbackMeasurementStateChanged(string fittingSessionId, string currentStatus) {
        wrapped.FeedbackMeasurementStateChanged(fittingSessionId, currentStatus);
    }

    /// <summary>
    /// The signature wraps across lines, but the forwarding is the same. The arguments go in
    /// declaration order: session id, side, then the availability data string.
    /// </summary>
    public virtual void FirmwareUpgradeAvailabilityChanged(string fittingSessionId, StrictSide side,
        string firmwareUpgradeAvailabilityData) {
        wrapped.FirmwareUpgradeAvailabilityChanged(fittingSessionId, side, firmwareUpgradeAvailabilityData);
    }

    public virtual void FirmwareUpgradePackageRemoved(string fittingSessionId, StrictSide side) {
        wrapped.FirmwareUpgradePackageRemoved(fittingSessionId, side);
    }
    
    /// <summary>
    /// The availability change and the applied result are separate members. An override tracking
    /// price points per side needs both.
    /// </summary>
    public virtual void PricePointsAvailabilityChanged(string fittingSessionId, StrictSide side, string resultData) {
        wrapped.PricePointsAvailabilityChanged(fittingSessionId, side, resultData);   
    }

    public virtual void PricePointApplied(string fittingSessionId, StrictSide side, string result) {
        wrapped.PricePointApplied(fittingSessionId, side, result);
    }

    public virtual void TrialPeriodChanged(string fittingSessionId, StrictSide side, string eventData) {
        wrapped.TrialPeriodChanged(fittingSessionId, side, eventData);
    }

    public virtual void HiStateUtlOperationFailed(string fittingSessionId, StrictSide side, string infoMessage) {
        wrapped.HiStateUtlOperationFailed(fittingSessionId, side, infoMessage);
    }

    /// <summary>
    /// Expression-bodied members like this behave exactly like the block-bodied forwards.
    /// Converting between the two forms changes nothing at run time.
    /// </summary>
    public virtual void IndicatorDemoCompleted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
        => wrapped.IndicatorDemoCompleted(fittingSessionId, side, indicatorId, isVisual);

    public virtual void IndicatorDemoStarted(string fittingSessionId, StrictSide side, string indicatorId, bool isVisual)
        => wrapped.IndicatorDemoStarted(fittingSessionId, side, indicatorId, isVisual);

    public virtual void InSituAudiogramRemoved(string fittingSessionId, StrictSide side) {
        wrapped.InSituAudiogramRemoved(fittingSessionId, side);
    }

    public virtual void UseInSituAudiogramSettingChanged(string fittingSessionId) {
        wrapped.UseInSituAudiogramSettingChanged(fittingSessionId);
    }

    public virtual void InSituAudiometryStateChanged(string fittingSessionId, StrictSide side, string status) {
        wrapped.InSituAudiometryStateChanged(fittingSessionId, side, status);
    }

    public virtual void CommunicationError(string fittingSessionId, string communicationErrorInfo) {
        wrapped.CommunicationError(fittingSessionId, communicationErrorInfo);
    }

    public virtual void InstrumentDetected(string fittingSessionId, string detectedInstrument) {
        wrapped.InstrumentDetected(fittingSessionId, detectedInstrument);
    }

    /// <summary>
    /// There are three adjacent string parameters after the session id. Swapping any two of them in
    /// an override's base call would still compile, so their order must be kept by hand.
    /// </summary>
    public virtual void InstrumentDetectionStatusChanged(string upgradeSessionId, string detectId, string status, string detectedHIs) {
        wrapped.InstrumentDetectionStatusChanged(upgradeSessionId, detectId, status, detectedHIs);
    }

    public virtual void InstrumentLoggingDataReady(string fittingSessionId) {
        wrapped.InstrumentLoggingDataReady(fittingSessionId);
    }

    public virtual void InstrumentSettingsRequerySuggested(string fittingSessionId) {
        wrapped.InstrumentSettingsRequerySuggested(fittingSessionId);
    }

    public virtual void InstrumentUpgradeAborted(string upgradeSessionId, string detectId, string upgradeAbortionReason) {
        wrapped.InstrumentUpgradeAborted(upgradeSessionId, detectId, upgradeAbortionReason);
    }

    /// <summary>
    /// Here the serial number is a string. A null or unparsable value is forwarded without
    /// complaint.
    /// </summary>
    public virtual void InstrumentUpgradeCloudCommunicationOccurred(string upgradeSessionId, string detectId, StrictSide side, string serialNumber)
        => wrapped.InstrumentUpgradeCloudCommunicationOccurred(upgradeSessionId, detectId, side, serialNumber);

    /// <summary>
    /// The signature spans two lines. The serial number and the upgrade error are both strings, so
    /// the compiler would not catch them being passed to the base member in swapped order.
    /// </summary>
    public virtual void InstrumentUpgradeError(string upgradeSessionId, string detectId, StrictSide side, string serialNumber,
        string upgradeError) {
        wrapped.InstrumentUpgradeError(upgradeSessionId, detectId, side, serialNumber, upgradeError);
    }

    public virtual void InstrumentUpgradeStarted(string upgradeSessionId, string detectId, StrictSide side) {
        wrapped.InstrumentUpgradeStarted(upgradeSessionId, detectId, side);
    }

    /// <summary>
    /// Four of the six arguments are strings in a row, from serialNumber through
    /// bondingListRestoreStatus. They are forwarded strictly in declaration order, and an override
    /// must keep that order because a swap compiles silently.
    /// </summary>
    public virtual void InstrumentUpgradeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, string newVersion,
        string bondingListRestoreStatus) {
        wrapped.InstrumentUpgradeSucceeded(upgradeSessionId, detectId, side, serialNumber, newVersion, bondingListRestoreStatus);
    }

    /// <summary>
    /// The new model comes before the old one, and the forward keeps that order. Passing them to
    /// the base member the other way round would compile and reverse the reported change.
    /// </summary>
    public virtual void PricePointChangeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string newInternalInstrumentModel,
        string oldInternalInstrumentModel) {
        wrapped.PricePointChangeSucceeded(upgradeSessionId, detectId, side, newInternalInstrumentModel, oldInternalInstrumentModel);
    }

    public virtual void MeasurementResponseChanged(string fittingSessionId, string[] measurementResponses) {
        wrapped.MeasurementResponseChanged(fittingSessionId, measurementResponses);
    }

    /// <summary>
    /// When sides is omitted on a class-typed reference, null is forwarded explicitly. Downstream
    /// code and overrides must therefore treat null as a normal value, not as an error.
    /// </summary>
    public virtual void MeasurementStateChanged(string fittingSessionId, string measurementState, StrictSide[]? sides = null) {
        wrapped.MeasurementStateChanged(fittingSessionId, measurementState, sides);
    }

    public virtual void MediumDetected(string fittingSessionId, string programmingMediumDevice) {
        wrapped.MediumDetected(fittingSessionId, programmingMediumDevice);
    }

    public virtual void MediumDetectionAborted(string fittingSessionId) {
        wrapped.MediumDetectionAborted(fittingSessionId);
    }

    public virtual void MediumDetectionCompleted(string fittingSessionId) {
        wrapped.MediumDetectionCompleted(fittingSessionId);
    }

    public virtual void MediumDetectionError(string fittingSessionId, string mediumDetectionErrorInfo) {
        wrapped.MediumDetectionError(fittingSessionId, mediumDetectionErrorInfo);
    }

    public virtual void MediumDetectionStarted(string fittingSessionId) {
        wrapped.MediumDetectionStarted(fittingSessionId);
    }

    /// <summary>
    /// The mediumConnectionExisted flag lets an override tell a disconnect of a live medium apart
    /// from one that had no connection. Both cases are forwarded.
    /// </summary>
    public virtual void MediumDisconnected(string fittingSessionId, bool mediumConnectionExisted) {
        wrapped.MediumDisconnected(fittingSessionId, mediumConnectionExisted);
    }

    /// <summary>
    /// Unlike its neighbours, this member carries a medium-session id, which is a third kind of id
    /// besides fitting and upgrade sessions.
    /// </summary>
    public virtual void CommunicationMediumSpeedChanged(string mediumSessionId, string communicationMedium, bool isHighSpeed) {
        wrapped.CommunicationMediumSpeedChanged(mediumSessionId, communicationMedium, isHighSpeed);
    }

    public virtual void MessageWithWrongVersionReceived(string fittingSessionId, string errorType) {
        wrapped.MessageWithWrongVersionReceived(fittingSessionId, errorType);
    }

    public virtual void MuteStatusChanged(string fittingSessionId, StrictSide side, bool muted) {
        wrapped.MuteStatusChanged(fittingSessionId, side, muted);
    }

    /// <summary>
    /// The age-group index is not range-checked. A value such as -1 is forwarded exactly as
    /// received.
    /// </summary>
    public virtual void PediatricFittingModeEntered(string fittingSessionId, int pediatricClientAgeGroupIndex) {
        wrapped.PediatricFittingModeEntered(fittingSessionId, pediatricClientAgeGroupIndex);
    }

    public virtual void PediatricFittingModeLeft(string fittingSessionId) {
        wrapped.PediatricFittingModeLeft(fittingSessionId);
    }

    public virtual void PlayingSpottingBeepsCompleted(string fittingSessionId, string communicationChannel) {
        wrapped.PlayingSpottingBeepsCompleted(fittingSessionId, communicationChannel);
    }

    public virtual void PossibleAcousticOptionsChanged(string fittingSessionId, StrictSide side) {
        wrapped.PossibleAcousticOptionsChanged(fittingSessionId, side);
    }

    public virtual void ProbeGuideClosed(string fittingSessionId) {
        wrapped.ProbeGuideClosed(fittingSessionId);
    }

    public virtual void StopProbeGuideMeasurementStatusChanged(string fittingSessionId, bool waitingForOperationFinish) {
        wrapped.StopProbeGuideMeasurementStatusChanged(fittingSessionId, waitingForOperationFinish);
    }

    public virtual void ProbeGuideMeasurementStatusChanged(string fittingSessionId, Sideable<bool> isMeasuring) {
        wrapped.ProbeGuideMeasurementStatusChanged(fittingSessionId, isMeasuring);
    }

    public virtual void ProbeGuideOpened(string fittingSessionId) {
        wrapped.ProbeGuideOpened(fittingSessionId);
    }

    /// <summary>
    /// A null operation is forwarded as null. Both program-manager members take the same nullable
    /// argument, so overrides of either must handle the null case.
    /// </summary>
    public virtual void ProgramManagerStateChanged(string fittingSessionId, ProgramManagerOperation? programManagerOperation) {
        wrapped.ProgramManagerStateChanged(fittingSessionId, programManagerOperation);
    }

    public virtual void ProgramManagerOperationFailed(string fittingSessionId, ProgramManagerOperation? programManagerOperation) {
        wrapped.ProgramManagerOperationFailed(fittingSessionId, programManagerOperation);
    }

    public virtual void QuestionnaireChanged(string fittingSessionId, string questionnaireElementId) {
        wrapped.QuestionnaireChanged(fittingSessionId, questionnaireElementId);
    }

    /// <summary>
    /// The threshold value may be null while the modification date is always a DateTime. Both pass
    /// through together unchanged.
    /// </summary>
    public virtual void AudibleContrastThresholdChanged(string fittingSessionId, double? value, DateTime modificationDate) {
        wrapped.AudibleContrastThresholdChanged(fittingSessionId, value, modificationDate);
    }

    public virtual void PersonalizationMethodChanged(string fittingSessionId, PersonalizationMethod personalizationMethod) {
        wrapped.PersonalizationMethodChanged(fittingSessionId, personalizationMethod);
    }

    /// <summary>
    /// The sides array and the data kind are forwarded as a pair. An override that filters by kind
    /// must still call the base member for the kinds it does not handle.
    /// </summary>
    public virtual void RemDataChanged(string fittingSessionId, StrictSide[] sides, REMDataKind remDataKind) {
        wrapped.RemDataChanged(fittingSessionId, sides, remDataKind);
    }

    public virtual void RemModuleAlreadyRunning(string fittingSessionId) {
        wrapped.RemModuleAlreadyRunning(fittingSessionId);
    }

    public virtual void RemModuleConnected(string fittingSessionId) {
        wrapped.RemModuleConnected(fittingSessionId);
    }

    public virtual void RemModuleActivated(string fittingSessionId) {
        wrapped.RemModuleActivated(fittingSessionId);
    }

    public virtual void RemModuleDisconnected(string fittingSessionId) {
        wrapped.RemModuleDisconnected(fittingSessionId);
    }

    public virtual void RemModuleConnectionLost(string fittingSessionId) {
        wrapped.RemModuleConnectionLost(fittingSessionId);
    }

    public virtual void RemLaunchSessionOpened(string fittingSessionId, string remSessionId) {
        wrapped.RemLaunchSessionOpened(fittingSessionId, remSessionId);
    }

    public virtual void RemLaunchCapabilityStatusChanged(string fittingSessionId) {
        wrapped.RemLaunchCapabilityStatusChanged(fittingSessionId);
    }

    public virtual void RemLaunchErrorOccurred(string fittingSessionId) {
        wrapped.RemLaunchErrorOccurred(fittingSessionId);
    }

    public virtual void RemStoreDataCompleted(string fittingSessionId, bool isSuccess) {
        wrapped.RemStoreDataCompleted(fittingSessionId, isSuccess);
    }

    public void RemoteAssistanceEndUserRegionCheckCompleted(string regionMatch) {
        wrapped.RemoteAssistanceEndUserRegionCheckCompleted(regionMatch);
    }

    /// <summary>
    /// The remote-assistance configuration, password-reset and log-on results carry no session id,
    /// only a result string. Overrides cannot scope them to a session.
    /// </summary>
    public virtual void RemoteAssistanceConfigurationUpdated(string result) {
        wrapped.RemoteAssistanceConfigurationUpdated(result);
    }

    public virtual void RemoteAssistancePasswordResetRequestCompleted(string result) {
        wrapped.RemoteAssistancePasswordResetRequestCompleted(result);
    }

    public virtual void RemoteAssistanceConnectCompleted(string fittingSessionId, string firstConnectInfo) {
        wrapped.RemoteAssistanceConnectCompleted(fittingSessionId, firstConnectInfo);
    }

    public virtual void RemoteAssistanceDisconnectCompleted(string fittingSessionId, string disconnectResult) {
        wrapped.RemoteAssistanceDisconnectCompleted(fittingSessionId, disconnectResult);
    }

    public virtual void RemoteAssistanceConnectionStateChanged(string fittingSessionId, string connectionStateChangedInfo) {
        wrapped.RemoteAssistanceConnectionStateChanged(fittingSessionId, connectionStateChangedInfo);
    }

    public virtual void RemoteAssistanceLogOnRequestCompleted(string logOnRequestInfo) {
        wrapped.RemoteAssistanceLogOnRequestCompleted(logOnRequestInfo);
    }

    /// <summary>
    /// The negotiated value is an opaque string. This layer neither parses nor compares it.
    /// </summary>
    public virtual void RemoteAssistanceNegotiatedVersionChanged(string fittingSessionId, string negotiatedVersion) {
        wrapped.RemoteAssistanceNegotiatedVersionChanged(fittingSessionId, negotiatedVersion);
    }

    public virtual void RemoteAssistancePartnerStatusChanged(string fittingSessionId, string partnerStatusChangedInfo) {
        wrapped.RemoteAssistancePartnerStatusChanged(fittingSessionId, partnerStatusChangedInfo);
    }

    public virtual void RemoteAssistancePatientSideDetectionResultReceived(string fittingSessionId, string resultInfo) {
        wrapped.RemoteAssistancePatientSideDetectionResultReceived(fittingSessionId, resultInfo);
    }

    public virtual void RemoteAssistanceStartVisitCompleted(string fittingSessionId) {
        wrapped.RemoteAssistanceStartVisitCompleted(fittingSessionId);
    }

    public virtual void RemoteAssistanceTextMessageDelivered(string fittingSessionId) {
        wrapped.RemoteAssistanceTextMessageDelivered(fittingSessionId);
    }

    public virtual void RemoteAssistanceTextMessageReceived(string fittingSessionId, string receivedMessageInfo) {
        wrapped.RemoteAssistanceTextMessageReceived(fittingSessionId, receivedMessageInfo);
    }

    public virtual void RemoteAssistanceVideoCallDataAvailable(string fittingSessionId, string videoCallData) {
        wrapped.RemoteAssistanceVideoCallDataAvailable(fittingSessionId, videoCallData);
    }

    public virtual void ReprescriptionCompleted(string fittingSessionId, string info) {
        wrapped.ReprescriptionCompleted(fittingSessionId, info);
    }

    public virtual void ReprescriptionSkippedDueToInSitu(string fittingSessionId) {
        wrapped.ReprescriptionSkippedDueToInSitu(fittingSessionId);
    }

    public virtual void ReprescriptionSuggested(string fittingSessionId, string info) {
        wrapped.ReprescriptionSuggested(fittingSessionId, info);
    }

    public virtual void RequestAvailableMediumsCompleted(string fittingSessionId, string[] availableMediums) {
        wrapped.RequestAvailableMediumsCompleted(fittingSessionId, availableMediums);
    }

    /// <summary>
    /// The response-curve arrays inside the argument are not copied by this member. An override
    /// that changes them before calling the base member changes what the inner broker receives.
    /// </summary>
    public virtual void ResponseChanged(string fittingSessionId, Sideable<ChangedResponseCurve[]> changedCurves) {
        wrapped.ResponseChanged(fittingSessionId, changedCurves);
    }

    public virtual void SaveBatteryReplacementError(string fittingSessionId) {
        wrapped.SaveBatteryReplacementError(fittingSessionId);
    }

    /// <summary>
    /// Both this member and SelectionChangeFailed carry a requestId. An override can match a result
    /// to a request only through that value, so it must forward the value unaltered for downstream
    /// matching to keep working.
    /// </summary>
    public virtual void SelectionChanged(string fittingSessionId, StrictSide[] sides, string requestId) {
        wrapped.SelectionChanged(fittingSessionId, sides, requestId);
    }

    public virtual void SelectionChangeFailed(string fittingSessionId, string requestId) {
        wrapped.SelectionChangeFailed(fittingSessionId, requestId);
    }

    public virtual void SessionClosed(string fittingSessionId) {
        wrapped.SessionClosed(fittingSessionId);
    }

    /// <summary>
    /// There are two session ids here, source then destination, both strings. Reversing them in an
    /// override's base call would compile and make the copy appear to go the other way.
    /// </summary>
    public virtual void SessionDataCopied(string sourceSessionId, string destinationSessionId) {
        wrapped.SessionDataCopied(sourceSessionId, destinationSessionId);
    }

    public virtual void SessionDataLoaded(string fittingSessionId, string loadResult, string info) {
        wrapped.SessionDataLoaded(fittingSessionId, loadResult, info);
    }

    /// <summary>
    /// The success flag and the info string are forwarded together. An override that reacts only to
    /// failed saves tests the flag and still calls the base member.
    /// </summary>
    public virtual void SessionSaved(string fittingSessionId, bool success, string info) {
        wrapped.SessionSaved(fittingSessionId, success, info);
    }

    public virtual void SmartSpeakerModuleChanged(string fittingSessionId, StrictSide side) {
        wrapped.SmartSpeakerModuleChanged(fittingSessionId, side);
    }
    /// <summary>
    /// The binaural variant is a separate member from the single-side one above. An override that
    /// wants every module change must override both.
    /// </summary>
    public virtual void SmartSpeakerModuleChangedBinaural(string fittingSessionId, StrictSide[] sides) {
        wrapped.SmartSpeakerModuleChangedBinaural(fittingSessionId, sides);
    }

    public virtual void SpokenNotificationSettingsChanged(string fittingSessionId, StrictSide side, string id, string selectedValue) {
        wrapped.SpokenNotificationSettingsChanged(fittingSessionId, side, id, selectedValue);
    }

    public virtual void SpokenNotificationDataUpdated(string fittingSessionId, StrictSide side) {
        wrapped.SpokenNotificationDataUpdated(fittingSessionId, side);
    }

    public virtual void SpokenNotificationOperationFailed(string fittingSessionId, StrictSide side) {
        wrapped.SpokenNotificationOperationFailed(fittingSessionId, side);
    }

    public virtual void SSDChanged(string fittingSessionId, Sideable<bool> hasSSD) {
        wrapped.SSDChanged(fittingSessionId, hasSSD);
    }

    /// <summary>
    /// Initialization and completed writes report a TechnicalMode setting, but a write failure
    /// reports an error string instead. An override treating them uniformly has to account for the
    /// different payloads.
    /// </summary>
    public virtual void TechnicalMeasurementInitialized(string fittingSessionId, StrictSide side, TechnicalMode setting) {
        wrapped.TechnicalMeasurementInitialized(fittingSessionId, side, setting);
    }

    public virtual void TechnicalMeasurementWriteCompleted(string fittingSessionId, StrictSide side, TechnicalMode setting) {
        wrapped.TechnicalMeasurementWriteCompleted(fittingSessionId, side, setting);
    }

    public virtual void TechnicalMeasurementWriteFailure(string fittingSessionId, StrictSide side, string errorInfo) {
        wrapped.TechnicalMeasurementWriteFailure(fittingSessionId, side, errorInfo);
    }

    public virtual void TinnitusMuteStatusChanged(string fittingSessionId, bool muted) {
        wrapped.TinnitusMuteStatusChanged(fittingSessionId, muted);
    }

    public virtual void TinnitusShapingLevelChangedOnValidation(string fittingSessionId, StrictSide[] sides) {
        wrapped.TinnitusShapingLevelChangedOnValidation(fittingSessionId, sides);
    }

    public virtual void TransferSettingsCompleted(string fittingSessionId, string info) {
        wrapped.TransferSettingsCompleted(fittingSessionId, info);
    }

    public virtual void TrimmerChanged(string fittingSessionId, string[] trimmerPath) {
        wrapped.TrimmerChanged(fittingSessionId, trimmerPath);
    }

    /// <summary>
    /// The undo and redo name arrays are forwarded by reference, not copied. Changing their
    /// elements affects every broker further down the chain.
    /// </summary>
    public virtual void UndoRedoActionsChanged(string fittingSessionId, string[] undoActionNames, string[] redoActionNames)
        => wrapped.UndoRedoActionsChanged(fittingSessionId, undoActionNames, redoActionNames);

    public virtual void UpgradeFirmwareCompleted(string fittingSessionId, string programmingMediumDevice, bool result) {
        wrapped.UpgradeFirmwareCompleted(fittingSessionId, programmingMediumDevice, result);
    }

    /// <summary>
    /// The progress value is an unchecked int. Values below zero or above any expected maximum pass
    /// through as given.
    /// </summary>
    public virtual void UpgradeFirmwareProgress(string fittingSessionId, string programmingMediumDevice, int progress) {
        wrapped.UpgradeFirmwareProgress(fittingSessionId, programmingMediumDevice, progress);
    }

    public virtual void UpgradeFirmwareStarted(string fittingSessionId, string programmingMediumDevice) {
        wrapped.UpgradeFirmwareStarted(fittingSessionId, programmingMediumDevice);
    }

    public virtual void UseInSituAudiogramCleared(string fittingSessionId) {
        wrapped.UseInSituAudiogramCleared(fittingSessionId);
    }

    public virtual void PasswordProtectionActivationChanged(string fittingSessionId) {
        wrapped.PasswordProtectionActivationChanged(fittingSessionId);
    }

    public virtual void BasicPersonalProfileUpdated(string fittingSessionId) {
        wrapped.BasicPersonalProfileUpdated(fittingSessionId);
    }

    public virtual void QuestionnaireQuestionAnswered(string fittingSessionId) {
        wrapped.QuestionnaireQuestionAnswered(fittingSessionId);
    }

    public virtual void RemSettingsRestored(string fittingSessionId) {
        wrapped.RemSettingsRestored(fittingSessionId);
    }

    public virtual void RemDeactivated(string fittingSessionId, bool instrumentsUpdated) {
        wrapped.RemDeactivated(fittingSessionId, instrumentsUpdated);
    }

    public virtual void ClientAgeChanged(string fittingSessionId) {
        wrapped.ClientAgeChanged(fittingSessionId);
    }

    public virtual void ClientGenderChanged(string fittingSessionId) {
        wrapped.ClientGenderChanged(fittingSessionId);
    }

    /// <summary>
    /// The lockState flag carries both locking and unlocking, so one override handles both
    /// transitions.
    /// </summary>
    public virtual void NoahOfficeLockableState(string fittingSessionId, bool lockState) {
        wrapped.NoahOfficeLockableState(fittingSessionId, lockState);
    }
    /// <summary>
    /// This member takes an upgrade-session id and a detect id, and no fitting-session id.
    /// </summary>
    public virtual void InstrumentDetectedOnWrongSide(string upgradeSessionId, string detectId) {
        wrapped.InstrumentDetectedOnWrongSide(upgradeSessionId, detectId);
    }
    
    /// <summary>
    /// This is a one-line expression body with the same forwarding behaviour as the block-bodied
    /// members.
    /// </summary>
    public virtual void BcInclusionChanged(string fittingSessionId) => wrapped.BcInclusionChanged(fittingSessionId);

    public virtual void FineTuningAssistantDataChanged(string fittingSessionId) {
        wrapped.FineTuningAssistantDataChanged(fittingSessionId);
    }

    public virtual void IncompatibleProgramsResolved(string fittingSessionId) {
        wrapped.IncompatibleProgramsResolved(fittingSessionId);
    }
    
    public virtual void InstrumentWithCorruptedFirmwareDetected(string fittingSessionId) {
        wrapped.InstrumentWithCorruptedFirmwareDetected(fittingSessionId);
    }

    /// <summary>
    /// The unitName default is applied at the call site only for callers holding this class or a
    /// subclass type. The resolved value is then passed explicitly, so the inner broker always
    /// receives a concrete unit name argument.
    /// </summary>
    public virtual void EndUserSettingsChanged(
        string fittingSessionId,
        StrictSide[] sides,
        string settingName,
        Sideable<string> newValue,
        string unitName = "") {
        wrapped.EndUserSettingsChanged(fittingSessionId, sides, settingName, newValue, unitName);
    }

    public virtual void DataLoggingRequerySuggested(string fittingSessionId) {
        wrapped.DataLoggingRequerySuggested(fittingSessionId);
    }
    
    /// <summary>
    /// The consent message and RemoveNotificationCenterMessage both carry a notificationId string.
    /// This layer keeps no record of which ids have been posted or removed.
    /// </summary>
    public virtual void DataLoggingConsentNotificationCenterMessage(string fittingSessionId, string notificationId) {
        wrapped.DataLoggingConsentNotificationCenterMessage(fittingSessionId, notificationId);
    }
    
    public virtual void SpokenNotificationWarning(string fittingSessionId, string notificationId) {
        wrapped.SpokenNotificationWarning(fittingSessionId, notificationId);
    }
    
    /// <summary>
    /// The progressValue parameter is an unchecked double. For example, 1.5 or 150 is forwarded
    /// unchanged, so any scaling assumption lives downstream.
    /// </summary>
    public virtual void SpokenNotificationLanguageUpdateEvent(string fittingSessionId, string status, double progressValue) {
        wrapped.SpokenNotificationLanguageUpdateEvent(fittingSessionId, status, progressValue);
    }

    public virtual void SpokenNotificationLanguagePackageInfoReadEvent(string fittingSessionId) {
        wrapped.SpokenNotificationLanguagePackageInfoReadEvent(fittingSessionId);
    }

    public virtual void RemoveNotificationCenterMessage(string fittingSessionId, string notificationId) {
        wrapped.RemoveNotificationCenterMessage(fittingSessionId, notificationId);
    }
    
    /// <summary>
    /// Like the other spoken-notification failure members, this one carries only the session id, so
    /// an override cannot tell why the update failed.
    /// </summary>
    public virtual void SpokenNotificationStartUpdateFailed(string fittingSessionId) {
        wrapped.SpokenNotificationStartUpdateFailed(fittingSessionId);
    }
}
