/*
 * Decides whether an instrument found on a medium connection should be offered for fitting, builds
 * the DetectInformation that describes it, and reports detection failures to the UI.
 * GetDetectInformationIfDetectable is the entry point. It first logs any unsupported configuration
 * flags. It returns null for instruments in service mode, instruments being updated, and brands
 * not allowed on a remote-assistance medium. Otherwise it builds the result through
 * ReportDetectedInstrument and then ToDetectInformation. Finally it rejects the result unless the
 * HIPC activation check passes or the instrument matches the current selection as a follow-up
 * visit. Building the result can change the session by assigning the instrument's port to a side,
 * even when the instrument is rejected afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security;
// using Syrora.AudiologyService.Contracts;
// using Syrora.AudiologyService.Contracts.Types;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstraction;
// using Galmeria.Phoenix.BusinessLogic.Persistence.Core;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
// using Galmeria.Phoenix.Logging;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
	internal static class DetectionHelper
	{
		/// <summary>
		/// An instrument counts as supported in remote assistance only when the variability model
		/// returns exactly RemoteAssistanceFvmExpectedValue for this variant name.
		/// </summary>
		private const string RemoteAssistanceFvmName = "FVM.RemoteFitting";
		private const string RemoteAssistanceFvmExpectedValue = "FVM.RemoteFitting.Available";

		/// <summary>
		/// Hides the detection result, resets pending and lost ports, and commits the transaction.
		/// Only after the commit does it raise the error, connection-status and detection-completed
		/// callbacks, in that order.
		/// </summary>
		public static void ReportDetectionError(IMediumConnectionSessionTransaction mcTx, CommunicationErrorCode errorId, string infoMessage,
			IUICallbacks callbacks)
		{
			// Becomes true if any port was LinkLost before the reset below.
			// RaiseDetectionCompleted receives it as its second argument.
			bool isLinkLost = false;

			//hide any found instruments from responsible UI when detecting error. However leaving it in a session so that we can use the information.
			mcTx.Session.DetectionStatus = InstrumentDetectionStatus.NotCompleted;

			foreach (InstrumentConnectionState detectionInfo in mcTx.Session.ConnectionState.AsEnumerable())
			{
				// This must be read before the status is overwritten on the next lines; after
				// that, a LinkLost entry would already show Unknown.
				isLinkLost |= detectionInfo.ConnectionStatus == InstrumentConnectionStatus.LinkLost;
				if (detectionInfo.ConnectionStatus == InstrumentConnectionStatus.LinkLost ||
				    detectionInfo.ConnectionStatus == InstrumentConnectionStatus.PendingConnection)
				{
					detectionInfo.ConnectionStatus = InstrumentConnectionStatus.Unknown;
				}
			}

			// The commit happens before any callback is raised, so listeners are notified only
			// after the changed statuses are committed.
			mcTx.Commit();

			CommunicationErrorInfo commErrorInfo = new CommunicationErrorInfo
			{
				ErrorCode = errorId,
				AdditionalInfo = infoMessage
			};
			callbacks.RaiseCommunicationError(mcTx.Session.FittingSessionId, commErrorInfo);
			callbacks.RaiseConnectionStatus(mcTx.Session);
			// If a link was lost during detection is is design to call RaiseDetectionCompleted 
			// even though we have not detected anything yet.
			callbacks.RaiseDetectionCompleted(mcTx.Session.FittingSessionId, isLinkLost);
		}

		/// <summary>
		/// Returns either a complete DetectInformation or null, never a partially built one. Every
		/// use of logging is null-checked, so a null logger is allowed. The four "supported by
		/// platform configuration" flags are only logged here and do not reject the instrument by
		/// themselves.
		/// </summary>
		public static DetectInformation GetDetectInformationIfDetectable(MediumConnectionSession mediumConnectionSession,
			Sideable<InstrumentSelectionData> instrumentSelection, PhoenixCompleteInstrument instrument,
			DevelopmentModelConflictDetails conflictDetails,
			SoftwareVersion fittingSoftwareVersion,
			IRemoteAssistanceSupport remoteAssistanceSupport,
			IQueryVariabilityModel variabilityModel,
			IQueryHipcModel queryHipcModel,
			IQueryConstantsModel queryConstantsModel,
			IUICallbacks callback,
			ILogging logging,
			bool isDataLeakage)
		{
			// Each of these checks only warns. Rejection happens further down.
			if (!instrument.BrandSupportedByPlatformConfiguration && logging != null)
			{
				logging.Warn("{0}: BrandSupportedByPlatformConfiguration=={1}", nameof(GetDetectInformationIfDetectable),
					instrument.BrandSupportedByPlatformConfiguration);
			}

			if (!instrument.ProductModelSupportedByPlatformConfiguration && logging != null)
			{
				logging.Warn("{0}: ProductModelSupportedByPlatformConfiguration=={1}", nameof(GetDetectInformationIfDetectable),
					instrument.ProductModelSupportedByPlatformConfiguration);
			}

			if (!instrument.InstrumentSupportedByPlatformConfiguration && logging != null)
			{
				logging.Warn("{0}: InstrumentSupportedByPlatformConfiguration=={1}", nameof(GetDetectInformationIfDetectable),
					instrument.InstrumentSupportedByPlatformConfiguration);
			}

			if (!instrument.AcousticsSupportedByPlatformConfiguration && logging != null)
			{
				// Missing acoustic components are logged as the text "null" so the format string
				// always gets five values.
				logging.Warn("{0}: AcousticsSupportedByPlatformConfiguration=={1}. Acoustics: Earpiece={2}, Hook={3}, Vent={4}, Tubing={5}, AttachmentMethod={6}",
					nameof(GetDetectInformationIfDetectable),
					instrument.AcousticsSupportedByPlatformConfiguration,
					instrument.HipcConfiguration.Earpiece() ?? "null",
					instrument.HipcConfiguration.Hook() ?? "null",
					instrument.HipcConfiguration.Vent() ?? "null",
					instrument.HipcConfiguration.Tubing() ?? "null",
					instrument.HipcConfiguration.AttachmentMethod() ?? "null"
				);
			}

			//returning null is not allowed to return partially created instrument info - need avoid usage for instruments in service mode.
			if (IsInServiceMode(instrument))
			{
				if (logging != null)
				{
					logging.Warn("Detected HI is in service mode. HI is ignored.");
				}

				return null;
			}

			//returning null is not allowed to return partially created instrument info - need avoid usage for instrument is being updated.
			if (HiDfuUpdateStatusExtractorHelper.IsInstrumentBeingUpdated(instrument.FirmwareUpgradeStatus))
			{
				if (logging != null)
				{
					logging.Warn($"Detected HI is being updated. HI is ignored. Status - /{instrument.FirmwareUpgradeStatus.UpdateStatus}/, active update - /{instrument.FirmwareUpgradeStatus.ActiveUpdate}/");
				}

				return null;
			}

			// Because of the short-circuit, remoteAssistanceSupport is consulted only on a
			// remote-assistance medium. Other mediums never reach the brand check.
			if (mediumConnectionSession.IsRemoteAssistanceMedium() &&
				!remoteAssistanceSupport.IsHiBrandAllowed(mediumConnectionSession.FittingSessionId, instrument))
			{
				if (logging != null)
				{
					logging.Warn("IsSupportedInRemoteAssistance: Detected Hi with brand that is not supported: " +
								 instrument.HipcConfiguration.Brand());
				}

				return null;
			}

			// This check runs after the brand gate, so it is only reached when the brand is
			// allowed or the medium is not remote assistance.
			bool isSupportedInRemoteAssistance = IsSupportedInRemoteAssistance(mediumConnectionSession, instrument, variabilityModel, logging);

			// instrumentSelection needed by remote assistance mediums where detection happens again
			DetectInformation detectInformation = ReportDetectedInstrument(mediumConnectionSession,
				instrumentSelection,
				instrument,
				isSupportedInRemoteAssistance,
				conflictDetails,
				fittingSoftwareVersion,
				queryHipcModel,
				queryConstantsModel,
				logging,
				isDataLeakage);

			
			// The instrument is rejected only when both checks fail: the activation check says no
			// and the follow-up check says no. ReportDetectedInstrument has already run at this
			// point, so any port-to-side assignment it made stays in the session. The activation
			// check may also have raised RaiseAvailableInstrumentsChanged.
			if (!IsPhoenixInstrumentDetectable(instrument, queryHipcModel, callback, logging) && (!CanFollowupVisit(instrumentSelection, detectInformation, logging)))
			{
				if (logging != null)
				{
					logging.Info(string.Format(CultureInfo.InvariantCulture,
						"Rejected detected instrument {0} in medium session {1} because it isn't allowed for the brand.",
						instrument.Chip, mediumConnectionSession.MediumConnectionId));
				}

				return null;
			}

			return detectInformation;
		}

		/// <summary>
		/// Returns true only when the detected instrument matches the selected instrument on its
		/// proposed side in both serial number and release package version. Example: ProposedSide
		/// Left, with selection Left holding the same serial and the same release package, gives
		/// true; a different release package gives false.
		/// </summary>
		private static bool CanFollowupVisit(Sideable<InstrumentSelectionData> instrumentSelection, DetectInformation detectInformation, ILogging logging)
		{
			// FittedSide must also be known, even though only ProposedSide is used to look up the
			// selection.
			if (!detectInformation.ProposedSide.HasValue || !detectInformation.FittedSide.HasValue)
			{
				return false;
			}

			StrictSide detectedSide = detectInformation.ProposedSide.Value;
			if (instrumentSelection is null || !instrumentSelection.HasSide(detectedSide))
			{
				logging?.Error("Instrument selection is empty this is not followup visit; cannot progress with different brand but followup scenario");
				return false;
			}

			if (detectInformation.SerialNumber is null || instrumentSelection.Value(detectedSide).SerialNumber is null)
			{
				logging?.Error("Serial Number is unknown, cannot progress with different brand - but followup scenario");
				return false;
			}

			if (detectInformation.InstrumentKey.ReleasePackageVersion() is null ||
				instrumentSelection.Value(detectedSide).InstrumentKey.ReleasePackageVersion() is null)
			{
				logging?.Error("Release Package is unknown, cannot progress with different brand - but followup scenario");
				return false;
			}

			return detectInformation.SerialNumber.Equals(instrumentSelection.Value(detectedSide).SerialNumber) 
				&& detectInformation.InstrumentKey.ReleasePackageVersion().Equals(instrumentSelection.Value(detectedSide).InstrumentKey.ReleasePackageVersion());
		}

		/// <summary>
		/// Maps the activation state as follows: Unauthorized gives false; Authorized and
		/// AutoActivated give true; Delayed gives the result of TryDelayedActivate. Any other
		/// state, and any exception, also gives false.
		/// </summary>
		private static bool IsPhoenixInstrumentDetectable(
			PhoenixCompleteInstrument phoenixInstrument, 
			IQueryHipcModel queryHipcModel,
			IUICallbacks callback,
			ILogging logging)
		{
			try
			{
				var hearingDeviceConfiguration = phoenixInstrument?.HipcConfiguration.ToHearingDeviceConfiguration();
				if (hearingDeviceConfiguration == null)
				{
					// When no hearing device configuration can be produced, the result falls back
					// to the product-model support flag. A null instrument gives false.
					return phoenixInstrument?.ProductModelSupportedByPlatformConfiguration ?? false;
				}

				var activationState = queryHipcModel.GetActivationState(hearingDeviceConfiguration);
				switch (activationState)
				{
					case ActivationState.Unauthorized:
						return false;
					case ActivationState.Authorized:
					case ActivationState.AutoActivated:
						return true;
					case ActivationState.Delayed:
						var isActivated = queryHipcModel.TryDelayedActivate(hearingDeviceConfiguration);
						if (isActivated)
						{
							// Listeners are notified only when a delayed activation actually
							// succeeds.
							callback.RaiseAvailableInstrumentsChanged();
						}
						return isActivated;
				}
			}
			catch (Exception ex)
			{
				logging?.Error("IsPhoenixInstrumentDetectable: throws. So we assume HI is not supported", ex);
			}
			return false;
		}

		/// <summary>
		/// Returns false on any medium that is not remote assistance. It also returns false when
		/// the brand, product-model or instrument support flag is false; acoustics support is not
		/// considered. Only otherwise is the variability model queried.
		/// </summary>
		private static bool IsSupportedInRemoteAssistance(MediumConnectionSession mediumConnection, PhoenixCompleteInstrument instrument, IQueryVariabilityModel variabilityModel, ILogging logging)
		{
			if (!mediumConnection.IsRemoteAssistanceMedium())
			{
				return false;
			}

			if (!instrument.BrandSupportedByPlatformConfiguration
			    || !instrument.ProductModelSupportedByPlatformConfiguration
			    || !instrument.InstrumentSupportedByPlatformConfiguration)
			{
				if (logging != null)
				{
					logging.Warn("{0}: IsSupportedInRemoteAssistance is set to false due to BrandSupportedByPlatformConfiguration=={1} ProductModelSupportedByPlatformConfiguration=={2} InstrumentSupportedByPlatformConfiguration=={3}",
						nameof(IsSupportedInRemoteAssistance),
						instrument.BrandSupportedByPlatformConfiguration,
						instrument.ProductModelSupportedByPlatformConfiguration,
						instrument.InstrumentSupportedByPlatformConfiguration);
				}

				return false;
			}

			// The FVM key for checking is remote fitting hi by brand and variant
			bool isSupportedInRemoteAssistance =
				variabilityModel.GetVariant(instrument.HipcConfiguration.ToHearingDeviceConfiguration(), RemoteAssistanceFvmName) ==
				RemoteAssistanceFvmExpectedValue;

			if (logging != null)
			{
				logging.Info($"{nameof(IsSupportedInRemoteAssistance)} isRemoteAssistanceMedium: true, " +
				             $"port: {instrument.Port}, isSupportedInRemoteAssistance:{isSupportedInRemoteAssistance}");
			}

			return isSupportedInRemoteAssistance;
		}

		/// <summary>
		/// Compares DynamicState case-insensitively with "SERVICE". A null instrument or a null
		/// state counts as not in service mode.
		/// </summary>
		private static bool IsInServiceMode(PhoenixCompleteInstrument instrument)
		{
			if (instrument?.DynamicState == null)
			{
				return false;
			}

			return instrument.DynamicState.ToUpperInvariant() == "SERVICE";
		}

		/// <summary>
		/// Works out the proposed side and, when the evidence allows, binds the port to that side
		/// in the session. On a wired medium, the side comes from the port, and the port is
		/// assigned only if the session's connection state has that side. On a wireless medium, the
		/// side comes from the instrument, or else from the fitted side in the selection. The port
		/// is assigned only if the instrument's serial appears in the selection. In either case,
		/// the returned ProposedSide is set even when no assignment was made.
		/// </summary>
		private static DetectInformation ReportDetectedInstrument(
			MediumConnectionSession mediumConnection,
			Sideable<InstrumentSelectionData> instrumentSelection,
			PhoenixCompleteInstrument instrument,
			bool isSupportedInRemoteAssistance,
			DevelopmentModelConflictDetails conflictDetails,
			SoftwareVersion fittingSoftwareVersion,
			IQueryHipcModel queryHipcModel,
			IQueryConstantsModel queryConstantsModel,
			ILogging logging,
			bool isDataLeakage)
		{
			bool isWiredMedium = false;

			// Available via Partner (assigned to a side)
			StrictSide? proposedSide = MediumUtils.WiredMediumPortToSide(instrument.Port);
			if (proposedSide != null)
			{
				isWiredMedium = true;
				// It could be phoenix on a cable
				if (mediumConnection.ConnectionState.HasSide(proposedSide.Value))
				{
					mediumConnection.AssignPortToSide(instrument.Port, proposedSide.Value);
				}
			}
			else
			{
				//wireless medium
				proposedSide = instrument.InstrumentToSide() ?? instrument.GetFittedOnSideFromSession(instrumentSelection);
				
				if (proposedSide != null &&
				    instrumentSelection?.Select(x => x.SerialNumber).Any(x=>x==instrument.Serial) == true)
				{
					mediumConnection.AssignPortToSide(instrument.Port, proposedSide.Value);
				}
			}
			
			return ToDetectInformation(instrument,
				proposedSide,
				instrumentSelection,
				isSupportedInRemoteAssistance,
				conflictDetails,
				fittingSoftwareVersion,
				queryHipcModel,
				queryConstantsModel,
				isWiredMedium,
				logging,
				isDataLeakage);
		}

		/// <summary>
		/// Copies the instrument's data into a new DetectInformation. It also computes the derived
		/// fields: evaluated fitting level, battery threshold, software-version support,
		/// replacement candidates, physical side and generation.
		/// </summary>
		private static DetectInformation ToDetectInformation(PhoenixCompleteInstrument instrument,
			StrictSide? proposedSide,
			Sideable<InstrumentSelectionData> instrumentSelection,
			bool isSupportedInRemoteAssistance,
			DevelopmentModelConflictDetails conflictDetails,
			SoftwareVersion fittingSoftwareVersion,
			IQueryHipcModel queryHipcModel,
			IQueryConstantsModel queryConstantsModel,
			bool isWiredMedium,
			ILogging logging,
			bool isDataLeakage)
		{
			// This is an empty string unless the proposed side is selected and the instrument
			// fitted on that side has a removable speaker.
			string currentRemovableSpeaker = GetCurrentRemovableSpeaker(proposedSide, instrumentSelection);

			// The list is empty when the instrument has no HIPC configuration, so level evaluation
			// still gets a non-null list.
			var availableFittingLevels = instrument.HipcConfiguration != null ? 
				queryHipcModel.GetAvailableFittingLevels(instrument.HipcConfiguration.ToHearingDeviceConfiguration()) : Array.Empty<string>();

			HipcConfiguration hipcConfigWithEvaluatedLevel =
				Utils.ToHipcConfigurationWithEvaluatedFittingLevel(instrument, availableFittingLevels, currentRemovableSpeaker);
			//WirelessMedium always CanSwapSide for instrument
			var canSwapInstrumentSide = !instrument.HipcConfiguration.TryGetPhysicalSide().HasValue;

			// The receiver side can be swapped when the instrument side cannot, or when a smart
			// speaker is attached and working. GapDeviceName is blanked when isDataLeakage is set.
			// IsFactoryNew is true only for the exact fitting state "New". IsBatteryCharging is
			// null when the instrument does not report its charging state during detection.
			var detectInformation = new DetectInformation
			{
				CanSwapInstrumentSide = canSwapInstrumentSide,
				ProposedSide = proposedSide,
				CommunicationChannel = instrument.Port,
				InstrumentKey = hipcConfigWithEvaluatedLevel,
				SerialNumber = instrument.Serial,
				IsBatteryLevelTooLowForFitting = IsBatteryLevelTooLowForFitting(instrument.BatteryLevel, hipcConfigWithEvaluatedLevel, queryConstantsModel),
				BatteryLevel = instrument.BatteryLevel,
				IsBatteryLevelSupportedDuringDetection = instrument.IsBatteryLevelSupportedDuringDetection,
				FirmwareVersion = instrument.FinalImageVersion,
				PrimaryAppVersion = instrument.PrimaryAppFirmwareVersion,
				MaintenanceAppVersion = instrument.MaintenanceAppFirmwareVersion,
				SoftwareRevision = instrument.SoftwareRevisionString,
				PinCode = Utils.DecideRequiredPinCode(instrument?.PinCode, instrument?.PinExpiryDate ?? default(DateTime)),
				IsLegacyInstrument = false,
				FittedSide = Utils.GetFittedOnSide(instrument),
				ProductModelSupportedByPlatformConfiguration = instrument.ProductModelSupportedByPlatformConfiguration,
				InstrumentSupportedByPlatformConfiguration = instrument.InstrumentSupportedByPlatformConfiguration,
				ConflictDetails = conflictDetails,
				AcousticsSupportedByPlatformConfiguration = instrument.AcousticsSupportedByPlatformConfiguration,
				InstrumentSupportedInRemoteAssistance = isSupportedInRemoteAssistance,
				SupportsWirelessUpgrade = instrument.SupportsWirelessUpgrade,
				IsInstrumentInFirmwareUpdateProcess = HiDfuUpdateStatusExtractorHelper.IsInstrumentInFirmwareUpdateProcess(instrument.FirmwareUpgradeStatus),
				// Datalake: omitted sent from instrument. Spec: peer_dfu_act
				BrandedProductModelVersion = instrument.BrandedProductModelVersion,
				// Datalake: contains HI serial (AD16 6259348). Spec: gap_device_name
				GapDeviceName = isDataLeakage ? string.Empty : instrument.GapDeviceName,
				IsFactoryNew = instrument.FittingState == "New",
				IsDemoFlexInstrument = instrument.IsDemoFlexInstrument,
				DemoFlexPossibleInternalModels = instrument.DemoFlexPossibleInternalModels,
				DemoFlexCounter = instrument.DemoFlexCounter,
				InstrumentSupportedByCurrentFSVersion = IsInstrumentSupportedByCurrentVersionOfFittingSoftware(
					fittingSoftwareVersion, instrument.MinimumFittingSoftwareVersion),

				// HI instruments always can swap receiver sides
				CanSwapReceiverSide = !canSwapInstrumentSide || (instrument.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() ?? false),
				SmartSpeakerModuleData = instrument.SmartSpeakerModuleData,
				BrandedStyleName = instrument.BrandedStyleName,
				ReplacementCandidate = IsReplacementCandidate(instrument, instrumentSelection),
				IsBatteryCharging = instrument.IsBatteryChargingStateSupportedDuringDetection ? instrument.IsBatteryCharging : null
			};

			// Only wireless detections get a removable-speaker level from the session. For wired
			// ones this property is left unset.
			if (!isWiredMedium)
			{
				detectInformation.SessionRemovableSpeakerLevel =
					GetRemovableSpeakerFromSession(instrument, detectInformation.ReplacementCandidate, instrumentSelection);
			}

			// A working smart speaker module decides the physical side. Otherwise the HIPC
			// configuration decides it, and it stays null when that has no physical side.
			detectInformation.PhysicalSide = instrument.SmartSpeakerModuleData?.State.IsSmartSpeakerAttachedAndWorking() ?? false ? 
				instrument.SmartSpeakerModuleData.PhysicalSide : instrument.HipcConfiguration.TryGetPhysicalSide();

			//Retrieve HI generation information
			detectInformation.InstrumentGeneration = GetInstrumentGeneration(instrument.HipcConfiguration, queryHipcModel);

			logging?.Sensor(detectInformation, "InstrumentDetectInformation");
			return detectInformation;
		}

		/// <summary>
		/// Returns the generation as major.minor, for example version 2.3 gives "2.3". If the model
		/// has no generation, or any exception is thrown, it returns "1.0".
		/// </summary>
		private static string GetInstrumentGeneration(HipcConfiguration instrument, IQueryHipcModel queryHipcModel)
		{
			try
			{
				var version = queryHipcModel.GetVersionInformation(instrument.ToHearingDeviceConfiguration())?.Generation ?? new Version(1, 0);
				// This slimming of the generation to only two is done because it has been decided, that
				// the send HI-generation should only be major.minor. The twoNumberedVersion throws, if
				// there are more than 2 positions in the version number. Normally this code doesn't occur.
				return version.ToString(2);
			}
			catch
			{
				// The old behaviour of the fitting software was, that default generation is 1.0. Therefor
				// we mimic the old behaviour, fallback to 1.0, in case of an exception.
				return new Version(1, 0).ToString(2);
			}
		}

		/// <summary>
		/// Fills sides only for a factory-new instrument when a selection exists. For each selected
		/// side flagged as a replacement candidate, it copies that side's current removable-speaker
		/// fitting level. Sides with an empty level remain unassigned.
		/// </summary>
		private static Sideable<string> GetRemovableSpeakerFromSession(PhoenixCompleteInstrument instrument,
			Sideable<bool> isReplacementCandidate, Sideable<InstrumentSelectionData> instrumentSelection)
		{
			Sideable<string> removableSpeakerInSession = new Sideable<string>();

			if ((instrument.FittingState == "New") && (instrumentSelection != null))
			{
				//This detected instrument is new and may be a replacement candidate for a previously fitted
				//HI on the same side with a different speaker 
				foreach (StrictSide side in instrumentSelection.StrictSides())
				{
					if (isReplacementCandidate.Value(side))
					{
						string removableSpeakerLevel = GetCurrentRemovableSpeaker(side, instrumentSelection);
						
						if (!string.IsNullOrEmpty(removableSpeakerLevel))
						{
							removableSpeakerInSession.Assign(side, removableSpeakerLevel);
						}
					}
				}
			}

			return removableSpeakerInSession;
		}

		/// <summary>
		/// Returns the selected instrument's FittingLevel for that side only when its
		/// RemovableSpeaker value is "HIPC.RemovableSpeaker.Yes". Otherwise it returns an empty
		/// string, including when no side is given, the side is not selected, or FittingLevel is
		/// null.
		/// </summary>
		private static string GetCurrentRemovableSpeaker(StrictSide? proposedSide,
			Sideable<InstrumentSelectionData> instrumentSelection)
		{
			string currentRemovableSpeaker = string.Empty;
			if (proposedSide.HasValue && instrumentSelection != null && instrumentSelection.HasSide(proposedSide.Value))
			{
				var hipcConfiguration = instrumentSelection.Value(proposedSide.Value)?.InstrumentKey;
				var hasRemovableSpeaker =  hipcConfiguration != null && hipcConfiguration.RemovableSpeaker() == "HIPC.RemovableSpeaker.Yes";
				currentRemovableSpeaker =  hasRemovableSpeaker ? hipcConfiguration.FittingLevel() ?? currentRemovableSpeaker : currentRemovableSpeaker;
			}

			return currentRemovableSpeaker;
		}

		/// <summary>
		/// Marks, per selected side, whether the detected instrument could replace the instrument
		/// fitted there. Nothing is assigned when the detected instrument is not supported, when
		/// the selection is null or empty, or when its serial matches a selected serial and no
		/// smart-speaker side error is reported. Example: Left is selected with a different serial
		/// and a compatible key, and the detected instrument's physical side is Right; Left is then
		/// assigned false. If the instrument had no physical side, Left would be assigned true.
		/// </summary>
		public static Sideable<bool> IsReplacementCandidate(PhoenixCompleteInstrument detectedInstrument,
			Sideable<InstrumentSelectionData> instrumentSelection)
		{
			Sideable<bool> replacementCandidate = new Sideable<bool>();

			//This only has a meaning if an instrument is currently selected/fitted
			if (!detectedInstrument.InstrumentSupportedByPlatformConfiguration)
			{
				return replacementCandidate;
			}

			if ((instrumentSelection != null) && instrumentSelection.Any())
			{
				//Pairing mode is always possible if one HI is in error state or the serial numbers
				//of the selected HI's is different from the new detected instrument
				if ((detectedInstrument.SmartSpeakerModuleData?.State.HasSideError() == true) ||
				    instrumentSelection.All(i => i.SerialNumber != detectedInstrument.Serial)
				   )
				{
					foreach (StrictSide side in instrumentSelection.StrictSides())
					{
						InstrumentSelectionData selectedData = instrumentSelection.Value(side);
						// Sides without a serial number are skipped, so only fitted instruments
						// can be replaced.
						if (!string.IsNullOrEmpty(selectedData.SerialNumber) //Only look at fitted instruments
						    && detectedInstrument.HipcConfiguration
							    .HipcKeyCompatibleEqualsConsideringRemovableSpeaker(selectedData.InstrumentKey))
						{
							var sideMatches = detectedInstrument.HipcConfiguration.TryGetPhysicalSide();
							//If HI does not have wired medium, i.e. no fixed side, then replacement candidate
							//Else verify that physical side matches selected side
							replacementCandidate.Assign(side, !sideMatches.HasValue || sideMatches.Value == side);
						}
					}
				}
			}

			return replacementCandidate;
		}

		/// <summary>
		/// An instrument that is not rechargeable is never too low. When no threshold constant
		/// exists, the answer is also false. Example: with a threshold of 30, a level of 29 gives
		/// true and 30 gives false.
		/// </summary>
		public static bool IsBatteryLevelTooLowForFitting(uint battery, HipcConfiguration hipcConfiguration, IQueryConstantsModel queryConstantsModel)
		{
			if (!hipcConfiguration.IsRechargeable())
			{
				return false;
			}

			int batteryLevelThreshold;
			var hasBatteryLevelThreshold = queryConstantsModel.TryGetConstant("HWIP.BatteryLevelFittingThreshold",
				hipcConfiguration.ToHearingDeviceConfiguration(), out batteryLevelThreshold);

			return hasBatteryLevelThreshold && battery < batteryLevelThreshold;
		}

		/// <summary>
		/// A missing version on either side counts as supported. Only major and then minor are
		/// compared; further components are ignored. Example: minimum 3.2 with session 3.1 gives
		/// false, and minimum 3.2 with session 4.0 gives true.
		/// </summary>
		public static bool IsInstrumentSupportedByCurrentVersionOfFittingSoftware(SoftwareVersion sessionSoftwareVersion, Version instrumentMinimumFittingSoftwareVersion)
		{
			if (sessionSoftwareVersion == null || instrumentMinimumFittingSoftwareVersion == null)
			{
				return true;
			}

			if (instrumentMinimumFittingSoftwareVersion.Major > sessionSoftwareVersion.MajorVersion)
			{
				return false;
			}

			if (instrumentMinimumFittingSoftwareVersion.Major == sessionSoftwareVersion.MajorVersion &&
				instrumentMinimumFittingSoftwareVersion.Minor > sessionSoftwareVersion.MinorVersion)
			{
				return false;
			}

			return true;
		}
	}
}
