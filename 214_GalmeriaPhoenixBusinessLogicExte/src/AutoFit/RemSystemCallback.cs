/*
 * Receives callbacks from the real-ear measurement (REM) hardware layer and turns them into
 * fitting-session updates and event-broker notifications. Almost every callback first maps the REM
 * session id to a fitting session id through the connection storage, and returns after a warning
 * when no mapping exists. Activity status changes are the main path. Inside one write transaction
 * they save measured spectra, report changed curves and finalize calibration, unaided or aided
 * activities, then commit. After the commit they notify the new measurement state and resume the
 * measurement core. Connection status changes set the connected flag and, on connect, request tube
 * calibration and rationales before raising the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging;
// using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Facade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using RemProbeGuideStatus = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.ProbeGuideStatus;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
	/// <summary>
	/// Exported as a singleton, so one instance serves every fitting session. Only `Logging` is
	/// assigned after construction, and all per-session state is read from and written to session
	/// storage.
	/// </summary>
	[Export("RemSystemCallbackImplementation", typeof(IRemSystemCallback), IsSingleton = true)]
	internal class RemSystemCallback : IRemSystemCallback, ILoggable
	{
		/// <summary>
		/// Every dependency is wrapped in `Lazy`, so each one is resolved on its first `.Value`
		/// access rather than when this instance is built.
		/// </summary>
		private readonly Lazy<IErrorHandlingDataAccessor> errorHandlingDataAccessor;
		private readonly Lazy<IFittingEngineEventBroker> eventBroker;
		private readonly Lazy<IAutoFitGainLogger> gainLogger;
		private readonly Lazy<IAutoFitMeasurementCore> measurementCore;
		private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
		private readonly Lazy<ISessionStorage> sessionStorage;
		private readonly Lazy<IRemConnectionStorage> remConnectionStorage;
		private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;
		private readonly Lazy<IHearingInstrumentDataAccessor> hearingInstrumentDataAccessor;
		private readonly Lazy<ICalibrationCore> calibrationCore;
		private readonly Lazy<IPrintCore> printCore;
		private readonly Lazy<IApplicationUsageLogging> usageLogging;
		private readonly Lazy<ITargetSource> targetSource;
		private readonly Lazy<IAutoFitEngine> autoFitEngine;

		/// <summary>
		/// Optional import, so it may be null. `AddUsageLogPoint` calls it with `?.` for that
		/// reason.
		/// </summary>
		public ILogging? Logging { get; private set; }

		[ImportingConstructor]
		public RemSystemCallback(
			Lazy<IErrorHandlingDataAccessor> errorHandlingDataAccessor,
			Lazy<IFittingEngineEventBroker> eventBroker,
			Lazy<IAutoFitGainLogger> gainLogger,
			Lazy<IAutoFitMeasurementCore> measurementCore,
			Lazy<IMeasurementDataAccessor> measurementDataAccessor,
			Lazy<ISessionStorage> sessionStorage,
			Lazy<IRemConnectionStorage> remConnectionStorage,
			Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor,
			Lazy<IHearingInstrumentDataAccessor> hearingInstrumentDataAccessor,
			Lazy<ICalibrationCore> calibrationCore,
			Lazy<IPrintCore> printCore,
			Lazy<IApplicationUsageLogging> usageLogging,
			Lazy<ITargetSource> targetSource,
			Lazy<IAutoFitEngine> autoFitEngine,
			[Instance(IsOptional = true)] ILogging<RemSystemCallback> logging = null)
		{
			this.errorHandlingDataAccessor = errorHandlingDataAccessor;
			this.eventBroker = eventBroker;
			this.gainLogger = gainLogger;
			this.measurementCore = measurementCore;
			this.measurementDataAccessor = measurementDataAccessor;
			this.sessionStorage = sessionStorage;
			this.remConnectionStorage = remConnectionStorage;
			this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
			this.hearingInstrumentDataAccessor = hearingInstrumentDataAccessor;
			this.calibrationCore = calibrationCore;
			this.printCore = printCore;
			this.usageLogging = usageLogging;
			this.targetSource = targetSource;
			this.autoFitEngine = autoFitEngine;
			this.Logging = logging;
		}

		/// <summary>
		/// Translates a finished, aborted or interrupted activity into a measurement-state change
		/// plus a response-changed event for both sides. It returns silently except for a warning
		/// when the REM id is unmapped.
		/// </summary>
		private void NotifyActivityStatus(string remSessionId, RemActivityState remActivityState)
		{
			if (!this.remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			ChangedResponseCurve[] changedResponseCurve;

			// Every activity other than an automatic aided measurement reports a TubeCalibration
			// change. This covers calibration, unaided and manual aided activities. All curves are
			// reported for program P2 only.
			if (remActivityState.ActivityType != RemActivityType.AutoAidedMeasurement)
			{
				changedResponseCurve = new[]
				{
					new ChangedResponseCurve { CurveType = CurveType.TubeCalibration, Programs = new[] { ProgramSlot.P2 } }
				};
			}
			else
			{
				changedResponseCurve = new[]
				{
					new ChangedResponseCurve { CurveType = CurveType.CalibratedRealEarAid, Programs = new[] { ProgramSlot.P2 } },
					new ChangedResponseCurve { CurveType = CurveType.CalibratedIdealAid, Programs = new[] { ProgramSlot.P2 } }
				};
			}

			// Done and TimedOut both map to Completed. Aborted and Interrupted map to Restart
			// after a pinched-tube warning, and to Reopened otherwise. NotStarted raises nothing.
			switch (remActivityState.ActivityStatus)
			{
				case RemActivityStatus.Done:
				case RemActivityStatus.TimedOut:
					this.eventBroker.Value.MeasurementStateChanged(fittingSessionId, RemMeasurementState.Completed.ToXmlString(), null);
					// The same curve array instance is used for the left and right sides.
					this.eventBroker.Value.ResponseChanged(fittingSessionId, new Sideable<ChangedResponseCurve[]> { Left = changedResponseCurve, Right = changedResponseCurve });
					break;
				case RemActivityStatus.Aborted:
				case RemActivityStatus.Interrupted:
					// When called from `RemActivityStatusChanged`, this read happens after that
					// method committed its transaction, which cleared the in-progress flags.
					var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
					var remMeasurementState = measurementDataAccessor.Value.HasPinchedTubeWarningOccurred(sessionData) ? RemMeasurementState.Restart : RemMeasurementState.Reopened;
					this.eventBroker.Value.MeasurementStateChanged(fittingSessionId, remMeasurementState.ToXmlString(), null);
					this.eventBroker.Value.ResponseChanged(fittingSessionId, new Sideable<ChangedResponseCurve[]> { Left = changedResponseCurve, Right = changedResponseCurve });
					break;
				case RemActivityStatus.NotStarted:
					// Nothing to do
					break;
				default:
					this.Log().Error("Invalid Rem Activity Status value: " + remActivityState.ActivityStatus);
					break;
			}
		}

		/// <summary>
		/// On Connected, the session changes are committed first, and only then are the connected
		/// event and usage log raised. Every other handled status clears the connected flag and
		/// raises a status-specific event.
		/// </summary>
		private void NotifyRemSystemStatusChanged(string fittingSessionId, RemSystemState remSystemState)
		{
			switch (remSystemState.RemConnectionStatus)
			{
				case RemConnectionStatus.Connected:
			remDeviceStateDataAccessor.Value.SetIsConnectedToRem(fittingSessionId, true);
			
			// Tube calibration, REM rationales and the default rationale are all written to one
			// write transaction. `Commit` is reached only if none of the three calls throws.
			using (var sessionDataTransaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
			{
				RequestTubeCalibration(sessionDataTransaction.Session);
				RequestRemRationales(sessionDataTransaction.Session);
				targetSource.Value.SetDefaultRationale(sessionDataTransaction.Session, true);
				sessionDataTransaction.Commit();
			}
		
							// Runs after the transaction is committed and disposed.
							// `LogConnectedEvent` then reads the session again on its own.
							eventBroker.Value.AutoFitConnected(fittingSessionId);
							LogConnectedEvent(fittingSessionId);
							break;
						// CloseCompleted, ConnectionAborted and ModuleIsBusy each clear the
						// connected flag. They differ only in the event they raise.
						case RemConnectionStatus.CloseCompleted:
							remDeviceStateDataAccessor.Value.SetIsConnectedToRem(fittingSessionId, false);
							eventBroker.Value.AutoFitDisconnected(fittingSessionId);
							break;
						case RemConnectionStatus.ConnectionAborted:
							remDeviceStateDataAccessor.Value.SetIsConnectedToRem(fittingSessionId, false);
							eventBroker.Value.AutoFitConnectionLost(fittingSessionId);
							break;
						case RemConnectionStatus.ModuleIsBusy:
							remDeviceStateDataAccessor.Value.SetIsConnectedToRem(fittingSessionId, false);
							eventBroker.Value.AutoFitModuleAlreadyRunning(fittingSessionId);
							break;
				
				default:
					this.Log().Error("Invalid RemConnectionStatus value: " + remSystemState.RemConnectionStatus);
					break;
			}
		}

		/// <summary>
		/// Forwards both the fitting session id and the REM session id, so listeners can correlate
		/// the two.
		/// </summary>
		public void RemSessionOpened(string remSessionId)
		{
			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			this.eventBroker.Value.AutoFitSessionOpened(fittingSessionId, remSessionId);
		}

		/// <summary>
		/// Records the error on the session, then stops any measurement still running. Finally it
		/// raises either the max-sound-level event or the generic error event.
		/// </summary>
		public void ErrorOccurred(string remSessionId, RemErrorDescriptor remErrorDescriptor)
		{
			var message = FormattableString.Invariant($"HAL callback: event->IRemSystemCallback{nameof(ErrorOccurred)}, remSessionId->{remSessionId}, remErrorDescriptor->{remErrorDescriptor}");

			this.Log().Info(message);

			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);

			errorHandlingDataAccessor.Value.SetErrorInfoInRemSession(fittingSessionId, remErrorDescriptor);

			var state = measurementDataAccessor.Value.GetMeasuringState(sessionData);

			// The core is stopped and the state reported as Reopened only when at least one side
			// is still measuring. Example: if left is in progress and right is not, the
			// measurement is stopped.
			if (state.SidesInProgress.Left || state.SidesInProgress.Right)
			{
				measurementCore.Value.Stop();

				eventBroker.Value.MeasurementStateChanged(fittingSessionId, RemMeasurementState.Reopened.ToXmlString(), null);
			}

			// Only MaxOutputLevelExceeded gets a dedicated event. Every other error category goes
			// to `AutoFitErrorOccurred`.
			if (remErrorDescriptor.Category == RemErrorCategory.MaxOutputLevelExceeded)
			{
				eventBroker.Value.AutoFitMaxSoundLevelExceeded(fittingSessionId);
			}
			else
			{
				eventBroker.Value.AutoFitErrorOccurred(fittingSessionId);
			}
		}

		/// <summary>
		/// Logs every status change before anything else, so the log entry is written even when the
		/// session mapping fails.
		/// </summary>
		public void RemSystemStatusChanged(string remSessionId, RemSystemState remSystemState)
		{
			var message = FormattableString.Invariant($"HAL callback: event->{nameof(RemSystemStatusChanged)}, remSessionId->{remSessionId}, remSystemState->{remSystemState}");

			this.Log().Info(message);

			// The stop happens before the session lookup. A lost connection therefore halts the
			// measurement core even when no fitting session can be found.
			if (remSystemState.RemConnectionStatus == RemConnectionStatus.ConnectionAborted)
			{
				measurementCore.Value.Stop();
			}

			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			NotifyRemSystemStatusChanged(fittingSessionId, remSystemState);
		}

		public void RemSystemCapabilityStatusChanged(string remSessionId, RemCapability capability, RemCapabilityValue newValue)
		{
			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			// Both the capability and its new value are converted to their AutoFit counterparts
			// before being published.
			this.eventBroker.Value.AutoFitCapabilityStatusChanged(fittingSessionId, capability.ToAutoFitCapability(), newValue.ToAutoFitValue());
		}

		public void RemActivityStatusChanged(string remSessionId, RemActivityState remActivityState)
		{
			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			// The detailed per-side dump is built only when the AutoFitManager sensor is enabled.
			if (this.Log().IsSensorEnabled("AutoFitManager"))
			{
				LogRemActivityState(remSessionId, remActivityState);
			}

			var activityType = remActivityState.ActivityType;

			// Every session change for this activity update goes into one write transaction, which
			// is committed after the switch.
			using (var sessionDataTransaction = sessionStorage.Value.GetSessionForWrite(remConnectionStorage.Value.FindSessionIdForRemConnectionId(remSessionId)))
			{
				var sessionData = sessionDataTransaction.Session;

				switch (remActivityState.ActivityStatus)
				{
					// NotStarted carries intermediate progress data. It is saved and its curves
					// are reported, but nothing is finalized, and the measurement core is not
					// resumed afterwards.
					case RemActivityStatus.NotStarted:
						this.SaveMeasurementsResult(sessionData, remActivityState);
						this.ReportProgressData(remActivityState, sessionData);
						break;

					// The order matters here. Results are saved and reported first, then
					// `FinalizeActivity` reads the measurement flags and sends the notification,
					// and only then is the print snapshot taken.
					case RemActivityStatus.Done:
						this.SaveMeasurementsResult(sessionData, remActivityState);
						this.ReportProgressData(remActivityState, sessionData);
						this.FinalizeActivity(sessionData, remSessionId, remActivityState);
						this.CreatePrintDataSnapshot(sessionData, remActivityState);
						break;

					// The core is stopped only if an aided measurement is running. Both aided
					// flags are cleared either way, so the later `NotifyActivityStatus` sees no
					// aided work in progress.
					case RemActivityStatus.Aborted:
						if (this.measurementDataAccessor.Value.IsAidedMeasurementInProgress(sessionData))
						{
							this.measurementCore.Value.Stop();
						}
						this.measurementDataAccessor.Value.SetIsAidedAutomaticMeasurementInProgress(sessionData, false);
						this.measurementDataAccessor.Value.SetIsAidedManualMeasurementInProgress(sessionData, false);
						break;

					// A timeout finalizes with whatever was saved from earlier NotStarted updates.
					// No new progress data is stored.
					case RemActivityStatus.TimedOut:
						this.FinalizeActivity(sessionData, remSessionId, remActivityState);
						break;

					case RemActivityStatus.Interrupted:
						this.measurementDataAccessor.Value.SetIsAidedAutomaticMeasurementInProgress(sessionData, false);
						this.measurementDataAccessor.Value.SetIsAidedManualMeasurementInProgress(sessionData, false);
						// An interrupted measurement stops the core after a pinched-tube warning
						// or during a probe-guide activity. Otherwise it only clears the aided
						// flags.
						if (this.measurementDataAccessor.Value.HasPinchedTubeWarningOccurred(sessionData) || activityType == RemActivityType.ProbeGuide)
						{
							this.measurementCore.Value.Stop();
						}
						break;

					default:
						this.Log().Error("Invalid Rem Activity Status value: " + remActivityState.ActivityStatus);
						break;
				}

				sessionDataTransaction.Commit();
			}

			// Done and TimedOut are notified from inside `FinalizeActivity`, under its conditions,
			// so they are skipped here. Example: an Aborted activity is notified here as Reopened
			// or Restart, and the core is then resumed.
			if (remActivityState.ActivityStatus != RemActivityStatus.Done && remActivityState.ActivityStatus != RemActivityStatus.TimedOut)
			{
				NotifyActivityStatus(remSessionId, remActivityState);
			}

			// Resume follows every status except NotStarted, including Aborted and Interrupted,
			// for which the core may have just been stopped.
			if (remActivityState.ActivityStatus != RemActivityStatus.NotStarted)
			{
				measurementCore.Value.Resume();
			}
		}

		/// <summary>
		/// This callback and the two below it always throw `NotSupportedException`.
		/// </summary>
		public void StoreDataCompleted(string remSessionId, bool isSuccess)
		{
			throw new NotSupportedException("This operation is not supported: StoreDataCompleted");
		}

		public void PrescriptionDataRequested(string remSessionId)
		{
			throw new NotSupportedException("This operation is not supported: PrescriptionDataRequested");
		}

		public void TargetRequested(string remSessionId, RequestTargetInfo requestTargetInfo)
		{
			throw new NotSupportedException("This operation is not supported: TargetRequested");
		}

		public void ProbeGuideClosed(string remSessionId)
		{
			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			this.eventBroker.Value.AutoFitProbeGuideClosed(fittingSessionId);
		}

		public void ProbeGuideStaleData(string remSessionId)
		{
			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			this.eventBroker.Value.AutoFitProbeGuideStaleData(fittingSessionId);
		}

		public void ProbeGuideStatus(string remSessionId, StrictSide? side, RemProbeGuideStatus status)
		{
			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			// The device status is split into two flags: in position, and ready for the prime
			// reference. Any other status sends both flags as false.
			this.eventBroker.Value.AutoFitProbeGuideStatus(fittingSessionId, side, status == RemProbeGuideStatus.InPosition, status == RemProbeGuideStatus.ReadyForPrimeRef);
		}

		public void ProbeGuideValue(string remSessionId, double distance, bool isPlacementCorrect)
		{
			if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out var fittingSessionId))
			{
				this.Log().Warn($"Unable to retrieve FittingSessionId for REMSessionId='{remSessionId}'");
				return;
			}

			this.eventBroker.Value.AutoFitProbeGuideValue(fittingSessionId, distance, isPlacementCorrect);
		}

		/// <summary>
		/// Completes a finished activity. It applies type-specific results, then decides from the
		/// aided-measurement flags whether to send the completion notification.
		/// </summary>
		private void FinalizeActivity(SessionData sessionData, string remSessionId, RemActivityState remActivityState)
		{
			// The sides are the ones whose progress data is non-null. With no progress data this
			// is an empty array, and the per-side loops do nothing.
			var activeSides = GetActivitySides(remActivityState);

			switch (remActivityState.ActivityType)
			{
				case RemActivityType.Calibrate:
					calibrationCore.Value.FinalizeCalibrationActivity(sessionData, activeSides);
					break;
				case RemActivityType.UnAidedMeasurement:
					FinalizeUnaidedActivity(sessionData, activeSides, remActivityState);
					break;
				case RemActivityType.ManualAidedMeasurement:
				case RemActivityType.AutoAidedMeasurement:
					FinalizeAidedActivity(sessionData, activeSides);
					break;
				default:
					break;
			}

			var lastStep = this.measurementDataAccessor.Value.IsLastMeasurementInAutomaticFlow(sessionData);
			var aidedMeasurementInProgress = this.measurementDataAccessor.Value.IsAidedAutomaticMeasurementInProgress(sessionData);
			var aidedManualMeasurementInProgress = this.measurementDataAccessor.Value.IsAidedManualMeasurementInProgress(sessionData);

			// An automatic aided measurement is marked done, snapshotted and notified only on its
			// last step. Example: in mid-flow, with automatic set and last step false, neither
			// condition below holds, so nothing is notified yet.
			if (aidedMeasurementInProgress && lastStep)
			{
				foreach (var side in activeSides)
				{
					this.measurementDataAccessor.Value.SetIsAidedMeasurementDone(sessionData, side, true);
				}
				this.hearingInstrumentDataAccessor.Value.CreateInstrumentsSnapshot(sessionData, SnapshotType.AfterAutomaticMeasurement);
				NotifyActivityStatus(remSessionId, remActivityState);
			}

			// A calibration or unaided activity with no aided flag set is always notified. A
			// manual aided measurement is notified only on its last step.
			if ((!aidedMeasurementInProgress && !aidedManualMeasurementInProgress) || (aidedManualMeasurementInProgress && lastStep))
			{
				NotifyActivityStatus(remSessionId, remActivityState);
			}
		}

		/// <summary>
		/// A manual aided measurement marks each side for re-prescription and marks trimming and
		/// manual measurement done. An automatic measurement removes those sides from
		/// re-prescription. If both flags are set, the sides are added and then removed.
		/// </summary>
		private void FinalizeAidedActivity(SessionData sessionData, StrictSide[] activitySides)
		{
			if (this.measurementDataAccessor.Value.IsAidedManualMeasurementInProgress(sessionData))
			{
				foreach (var side in activitySides)
				{
					measurementDataAccessor.Value.AddSideToReprescribeForSpeechmapping(sessionData, side);
					this.measurementDataAccessor.Value.SetIsManualTrimmingDone(sessionData, side, true);
					this.measurementDataAccessor.Value.SetIsAidedManualMeasurementDone(sessionData, side, true);
				}
				this.hearingInstrumentDataAccessor.Value.CreateInstrumentsSnapshot(sessionData, SnapshotType.AfterManualMeasurement);
			}

			if (this.measurementDataAccessor.Value.IsAidedAutomaticMeasurementInProgress(sessionData))
			{
				foreach (var side in activitySides)
				{
					measurementDataAccessor.Value.RemoveSideToReprescribeForSpeechmapping(sessionData, side);
				}
			}
		}

		/// <summary>
		/// Only the DefaultReag procedure stores the unaided result. Any other procedure returns
		/// before anything is saved or flagged.
		/// </summary>
		private void FinalizeUnaidedActivity(SessionData sessionData, StrictSide[] activitySides, RemActivityState remActivityState)
		{
			if (this.remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData) != RemProcedure.DefaultReag)
			{
				return;
			}

			var sideableData = new Sideable<RemData>
			{
				Left = remActivityState.ActivityProgressData.Left,
				Right = remActivityState.ActivityProgressData.Right,
			};

			// Each side's input and output spectra are interpolated by the AutoFit engine before
			// being stored for printing and real-ear data.
			foreach (var side in sideableData.StrictSides())
			{
				sideableData.Value(side).InputSpectrum = this.autoFitEngine.Value.PostProcessingCurve(sideableData.Value(side).InputSpectrum, ProcessingMethod.Interpolation);
				sideableData.Value(side).OutputSpectrum = this.autoFitEngine.Value.PostProcessingCurve(sideableData.Value(side).OutputSpectrum, ProcessingMethod.Interpolation);
			}

			printCore.Value.SaveReugToPrintData(sessionData, sideableData);
			this.measurementDataAccessor.Value.SaveReugToRealEarData(sessionData, sideableData);

			foreach (var side in activitySides)
			{
				this.measurementDataAccessor.Value.SetIsUnaidedMeasurementDone(sessionData, side, true);
				// Marking the target for recalculation, followed by the requery request below,
				// lets settings be refreshed after the unaided curve changes.
				this.remDeviceStateDataAccessor.Value.SetTargetShouldBeCalculated(sessionData, side, true);
			}

			eventBroker.Value.InstrumentSettingsRequerySuggested(sessionData.SessionId);

			// The gain logging is diagnostic only and runs just when the AutoFitManager sensor is
			// enabled.
			if (this.Log().IsSensorEnabled("AutoFitManager"))
			{
				foreach (var side in activitySides)
				{
					gainLogger.Value.LogSimulatedGain(sessionData, side, $"after REUG measured (REUG not applied)");
					gainLogger.Value.LogEndMap(sessionData, side, $"after REUG measured (REUG not applied)");
				}
			}
		}

		/// <summary>
		/// Builds a single multi-line log entry with the activity type, the status and each side's
		/// level, spectra and percentiles.
		/// </summary>
		private void LogRemActivityState(string remSessionId, RemActivityState remState)
		{
			var sb = new System.Text.StringBuilder();
			sb.AppendLine("\nHAL callback: event: IRemSystemCallback.RemActivityStatusChanged");

			sb.AppendLine($"remSessionId: {remSessionId}" + "\n");

			sb.AppendLine($"{"ActivityType"}: {remState.ActivityType}");
			sb.AppendLine($"{"ActivityStatus"}: {remState.ActivityStatus}" + "\n");

			foreach (var side in remState.ActivityProgressData.StrictSides())
			{
				var activitySideData = remState.ActivityProgressData.Value(side);
				sb.AppendLine($"Side: {side}");
				sb.AppendLine($"{"InputLevel"}: {activitySideData.InputLevel}");
				sb.AppendLine($"{"InputSpectrum"}: {activitySideData.InputSpectrum}");
				sb.AppendLine($"{"OutputSpectrum"}: {activitySideData.OutputSpectrum}");
				sb.AppendLine($"{"Percentile30"}: {activitySideData.Percentile30}");
				sb.AppendLine($"{"Percentile99"}: {activitySideData.Percentile99}" + "\n");
			}

			this.Log().Info(sb.ToString());
		}

		/// <summary>
		/// Dispatches on activity type. A calibration saves the tube-calibration curve, and unaided
		/// and aided measurements go to temporary data.
		/// </summary>
		private void SaveMeasurementsResult(SessionData sessionData, RemActivityState remActivityState)
		{
			if (remActivityState.ActivityType == RemActivityType.Calibrate)
			{
				this.calibrationCore.Value.SaveTubeCalibrationCurve(sessionData, remActivityState.ActivityProgressData);
			}

			if (remActivityState.ActivityType == RemActivityType.UnAidedMeasurement)
			{
				SaveUnaidedMeasurementToTemporaryData(sessionData, remActivityState);
			}

			if (remActivityState.ActivityType is (RemActivityType.AutoAidedMeasurement or RemActivityType.ManualAidedMeasurement))
			{
				// Aided results are saved only for the three known origins. Any other origin is
				// logged as an error, and nothing is stored.
				switch (this.measurementDataAccessor.Value.CurrentReagMeasurement(sessionData))
				{
					case AidedMeasurementOrigin.BeforeAdjustment:
					case AidedMeasurementOrigin.Manual:
					case AidedMeasurementOrigin.AfterAdjustment:
						SaveAidedMeasurementToTemporaryData(sessionData, remActivityState);
						break;
					default:
						this.Log().Error("Invalid measurement type in AutoFit session: {0}", this.measurementDataAccessor.Value.CurrentReagMeasurement(sessionData));
						break;
				}
			}
		}

		private void SaveUnaidedMeasurementToTemporaryData(SessionData sessionData, RemActivityState remActivityState)
		{
			var procedure = remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData).ToAutoFitProcedure();

			foreach (var side in remActivityState.ActivityProgressData.StrictSides())
			{
				// Interpolation is applied only when the activity is Done. Intermediate NotStarted
				// updates are stored as measured.
				var unAidRealEarSummation = this.GetInputOutputSpectrum(remActivityState, OutputSpectrumType.Output, side, procedure, this.CheckIfShouldInterpolate(remActivityState));
				this.measurementDataAccessor.Value.UpdateSpectrum(sessionData, unAidRealEarSummation.Input, MeasurementType.Unaided);
				this.measurementDataAccessor.Value.UpdateSpectrum(sessionData, unAidRealEarSummation.Output, MeasurementType.Unaided);

				// The unaided date is stamped only when both the input and output spectra are
				// present for that side.
				if (unAidRealEarSummation.Input.Spectrum != null && unAidRealEarSummation.Output.Spectrum != null)
				{
					this.measurementDataAccessor.Value.SetUnaidedDate(sessionData, side);
				}
			}
		}

		private void SaveAidedMeasurementToTemporaryData(SessionData sessionData, RemActivityState remActivityState)
		{
			var procedure = remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData).ToAutoFitProcedure();

			foreach (var side in remActivityState.ActivityProgressData.StrictSides())
			{
				// Both the input and output spectra use the same interpolation rule as the unaided
				// path. Only the main output is interpolated, not the percentiles.
				var inputOutputSpectrum = this.GetInputOutputSpectrum(remActivityState, OutputSpectrumType.Output, side, procedure, this.CheckIfShouldInterpolate(remActivityState));
				var spectrumList = this.GetUpdatedSpectrums(remActivityState, inputOutputSpectrum, procedure, side);
				var inputLevel = remActivityState.ActivityProgressData.Value(side).InputLevel;
				var sii = remActivityState.ActivityProgressData.Value(side);
				// This cast throws `InvalidCastException` unless the measurement accessor also
				// implements `IAidedMeasurementDataAccessor`.
				var measurementDataAccessor = (IAidedMeasurementDataAccessor)this.measurementDataAccessor.Value;
				// The SII values are read with `?.`, so a null side entry passes nulls instead of
				// throwing at this point.
				measurementDataAccessor.SaveAidedMeasurementToTemporaryData(sessionData, spectrumList, side, inputLevel, sii?.UnaidedSii, sii?.AidedSii);
			}
		}

		private void CreatePrintDataSnapshot(SessionData sessionData, RemActivityState remActivityState)
		{
			// Print snapshots are taken only for aided measurements, one per side present in the
			// progress data.
			if (remActivityState.ActivityType == RemActivityType.AutoAidedMeasurement || remActivityState.ActivityType == RemActivityType.ManualAidedMeasurement)
			{
				foreach (var side in remActivityState.ActivityProgressData.StrictSides())
				{
					this.printCore.Value.CreatePrintDataSnapshot(sessionData, side);
				}
			}
		}

		/// <summary>
		/// The list is input, output, then percentile 30 and percentile 99. Example: the Default
		/// procedure yields 4 spectra, and any other procedure yields 2.
		/// </summary>
		private List<AutoFitSpectrum> GetUpdatedSpectrums(RemActivityState remActivityState, MeasurementSpectrums spectrums, AutoFitProcedure procedure, StrictSide side)
		{
			var ret = new List<AutoFitSpectrum>();

			ret.Add(spectrums.Input);
			ret.Add(spectrums.Output);

			if (procedure == AutoFitProcedure.Default)
			{
				ret.AddRange(this.GetPercentilesSpectrums(remActivityState, side));
			}

			return ret;
		}

		/// <summary>
		/// Percentiles are always tagged with the Default procedure and never interpolated, since
		/// `postProcessCurve` keeps its false default. Only their output halves are returned.
		/// </summary>
		private List<AutoFitSpectrum> GetPercentilesSpectrums(RemActivityState remActivityState, StrictSide side)
		{
			var percentile30Data = this.GetInputOutputSpectrum(remActivityState, OutputSpectrumType.Percentile30, side, AutoFitProcedure.Default);
			var percentile99Data = this.GetInputOutputSpectrum(remActivityState, OutputSpectrumType.Percentile99, side, AutoFitProcedure.Default);

			var percSpectrums = new List<AutoFitSpectrum> { percentile30Data.Output, percentile99Data.Output };
			return percSpectrums;
		}

		/// <summary>
		/// Pairs the side's input spectrum with the selected output curve. Both spectra share the
		/// input level, side and procedure in their ids, and only the output spectrum type differs.
		/// An unknown selector throws.
		/// </summary>
		private MeasurementSpectrums GetInputOutputSpectrum(RemActivityState remActivityState, OutputSpectrumType outputSpectrumType, StrictSide side, AutoFitProcedure procedure, bool postProcessCurve = false)
		{
			var inputLevel = remActivityState.ActivityProgressData.Value(side).InputLevel;
			var inputSpectrum = remActivityState.ActivityProgressData.Value(side).InputSpectrum;

			AutoFitSpectrumType outputSpectrumType1;
			Spectrum? outputSpectrum;

			switch (outputSpectrumType)
			{
				case OutputSpectrumType.Output:
					outputSpectrum = remActivityState.ActivityProgressData.Value(side).OutputSpectrum;
					outputSpectrumType1 = AutoFitSpectrumType.Output;
					break;
				case OutputSpectrumType.Percentile30:
					outputSpectrum = remActivityState.ActivityProgressData.Value(side).Percentile30;
					outputSpectrumType1 = AutoFitSpectrumType.Percentile30;
					break;
				case OutputSpectrumType.Percentile99:
					outputSpectrum = remActivityState.ActivityProgressData.Value(side).Percentile99;
					outputSpectrumType1 = AutoFitSpectrumType.Percentile99;
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(outputSpectrumType));
			}

			// When interpolation is requested, it is applied to the input and output together, so
			// the pair stays consistent.
			if (postProcessCurve)
			{
				inputSpectrum = this.autoFitEngine.Value.PostProcessingCurve(inputSpectrum, ProcessingMethod.Interpolation);
				outputSpectrum = this.autoFitEngine.Value.PostProcessingCurve(outputSpectrum, ProcessingMethod.Interpolation);
			}

			AutoFitSpectrum input = new AutoFitSpectrum();
			// The input spectrum is always stored as Input. Only the output spectrum type depends on
			// outputSpectrumType.
			input.Id = new AutoFitSpectrumId
			{
				SpectrumType = AutoFitSpectrumType.Input,
				InputLevel = inputLevel.ConvertToAutoFitInputLevel(),
				InputLevelValue = inputLevel,
				Side = side,
				Procedure = procedure
			};
			input.Spectrum = inputSpectrum;

			AutoFitSpectrum output = new AutoFitSpectrum()
			{
				Id = new AutoFitSpectrumId
				{
					SpectrumType = outputSpectrumType1,
					InputLevel = inputLevel.ConvertToAutoFitInputLevel(),
					InputLevelValue = inputLevel,
					Side = side,
					Procedure = procedure
				},
				Spectrum = outputSpectrum
			};

			return new MeasurementSpectrums(input, output);
		}

		/// <summary>
		/// Returns true only for a Done activity. A null state or any other status returns false.
		/// </summary>
		private bool CheckIfShouldInterpolate(RemActivityState? remActivityState)
		{
			if (remActivityState == null)
			{
				return false;
			}

			return remActivityState.ActivityStatus == RemActivityStatus.Done;
		}

		private void ReportProgressData(RemActivityState remActivityState, SessionData sessionData)
		{
			// The curve set is computed per side. A separate `ResponseChanged` event may be raised
			// for each side.
			foreach (StrictSide side in remActivityState.ActivityProgressData.StrictSides())
			{
				var aidedOrigin = measurementDataAccessor.Value.CurrentReagMeasurement(sessionData);
				var eventData = this.GetChangedResponseCurves(side, remActivityState.ActivityType, aidedOrigin);

				// The event is raised only when at least one side entry holds a curve. A null
				// result, for an unknown type or origin, raises nothing.
				if (eventData != null && eventData.AsEnumerable()
				                                  .Select(x => x.Length > 0)
				                                  .Any(x => x))
				{
					this.eventBroker.Value.ResponseChanged(sessionData.SessionId, eventData);
				}
			}
		}

		/// <summary>
		/// Maps the activity type and aided origin to the curves that changed. Example: an
		/// automatic aided measurement before adjustment reports four curves, while a manual aided
		/// measurement after adjustment reports only DiscomfortThreshold.
		/// </summary>
		private Sideable<ChangedResponseCurve[]> GetChangedResponseCurves(StrictSide side, RemActivityType activityType, AidedMeasurementOrigin aidedMeasurementOrigin)
		{
			switch (activityType)
			{
				case RemActivityType.Calibrate:
					return AssignCurveData(side, CurveType.FittedTubeCalibration);

				case RemActivityType.UnAidedMeasurement:
					return AssignCurveData(side, CurveType.Reug);

				case RemActivityType.AutoAidedMeasurement:
					switch (aidedMeasurementOrigin)
					{
						case AidedMeasurementOrigin.BeforeAdjustment:
							return AssignCurveData(side, CurveType.RealEarAided, CurveType.MicThreshold, CurveType.UnaidedThreshold, CurveType.AidedThreshold);

						case AidedMeasurementOrigin.Manual:
						case AidedMeasurementOrigin.AfterAdjustment:
							return AssignCurveData(side, CurveType.AidedThresholdAfterAdjustment, CurveType.MicThresholdAfterAdjustment, CurveType.UnaidedThresholdAfterAdjustment);

						default:
							return null;
					}

				case RemActivityType.ManualAidedMeasurement:
					switch (aidedMeasurementOrigin)
					{
						case AidedMeasurementOrigin.BeforeAdjustment:
							return AssignCurveData(side, CurveType.RealEarAided);

						case AidedMeasurementOrigin.Manual:
						case AidedMeasurementOrigin.AfterAdjustment:
							return AssignCurveData(side, CurveType.DiscomfortThreshold);

						default:
							return null;
					}

				default:
					return null;
			}
		}

		/// <summary>
		/// Fills only the given side. The other side of the returned `Sideable` is left unassigned.
		/// Every curve is reported for program P2.
		/// </summary>
		private static Sideable<ChangedResponseCurve[]> AssignCurveData(StrictSide side, params CurveType[] curveType)
		{
			var curveArray = new Sideable<ChangedResponseCurve[]>();
			var curveTypeArray = curveType.Select(curve => new ChangedResponseCurve { CurveType = curve, Programs = new[] { ProgramSlot.P2 } })
			                              .ToArray();

			curveArray.Assign(side, curveTypeArray);

			return curveArray;
		}

		/// <summary>
		/// The null-conditional access means a null state or null progress data yields an empty
		/// array instead of throwing.
		/// </summary>
		private static StrictSide[] GetActivitySides(RemActivityState remActivityState)
		{
			var sides = new List<StrictSide>();

			if (remActivityState?.ActivityProgressData?.Left != null)
			{
				sides.Add(StrictSide.Left);
			}

			if (remActivityState?.ActivityProgressData?.Right != null)
			{
				sides.Add(StrictSide.Right);
			}

			return sides.ToArray();
		}

		/// <summary>
		/// Exceptions from the factory or from `TrackEvent` are logged and swallowed, so usage
		/// logging cannot break connection handling.
		/// </summary>
		private void AddUsageLogPoint<T>(Func<T> logFactory) where T : UsageLoggingEventBase
		{
			try
			{
				this.usageLogging.Value.TrackEvent(logFactory());
			}
			catch (Exception exception)
			{
				Logging?.Error("Exception thrown while trying to add usage logging point.", exception);
			}
		}

		/// <summary>
		/// The four values read first are outside the try block, so a failure there propagates to
		/// the caller. The values inside the lambda are read when `AddUsageLogPoint` invokes the
		/// factory.
		/// </summary>
		private void LogConnectedEvent(string fittingSessionId)
		{
			var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
			var moduleConfiguration = remDeviceStateDataAccessor.Value.GetRemModuleConfiguration(sessionData);
			var areCalibrationsAcquired = this.calibrationCore.Value.IsCalibrationAcquired(sessionData);
			var acquiredCalibrationDates = this.calibrationCore.Value.GetAcquiredCalibratanionDates(sessionData);

			AddUsageLogPoint<UsageLoggingEventBase>(() =>
			{
				var connected = hearingInstrumentDataAccessor.Value.AreInstrumentsConnected(fittingSessionId);
				var autofitProcedure = this.remDeviceStateDataAccessor.Value.GetRemProcedure(sessionStorage.Value.GetSessionForRead(fittingSessionId));
				return AutoFitUsageLogEventFactory.CreateModuleConnectedEvent(fittingSessionId, moduleConfiguration, autofitProcedure, connected, areCalibrationsAcquired, acquiredCalibrationDates);
			});
		}

		/// <summary>
		/// Does the reverse lookup, from fitting session to REM session. Without a mapping it
		/// warns, and no tube calibration is requested.
		/// </summary>
		private void RequestTubeCalibration(SessionData sessionData)
		{
			if (!remConnectionStorage.Value.TryFindRemConnectionId(sessionData.SessionId, out var remSessionId))
			{
				this.Log().Warn($"Unable to retrieve REMSessionId for fittingSessionId='{sessionData.SessionId}'");
				return;
			}

			calibrationCore.Value.RequestTubeCalibration(sessionData, remSessionId);
		}

		private void RequestRemRationales(SessionData sessionData)
		{
			// Rationales are requested only when a module configuration is known. Its standalone
			// flag is passed through.
			RemModuleConfiguration? moduleConfiguration = this.remDeviceStateDataAccessor.Value.GetRemModuleConfiguration(sessionData);
			if (moduleConfiguration != null)
			{
				this.targetSource.Value.RequestRemRationales(sessionData, moduleConfiguration.IsStandalone);
			}
		}
	}
}
