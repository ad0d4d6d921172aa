/*
 * Tracks one hearing instrument's firmware upgrade state for display, starting from a
 * HiDetectionData snapshot and then changed by progress and result calls. The constructor copies
 * detection fields into change-notifying backing values, puts localized "not available" text in
 * place of empty versions, and blanks or falsifies fields when the data is marked corrupted. It
 * then sets the status to Detected or DetectFailed from the detection result code. During an
 * upgrade, StartProgress must run before UpdateProgress because it sets the duration used as the
 * divisor. UpdateSucceeded or UpdateFailed then set the final status, description and status
 * content.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{
    [Export(new[]
	{
		typeof(HiFirmwareInformationData)
	}, IsSingleton = false)]
	public class HiFirmwareInformationData : NotifyPropertyChanged
	{
		// The parameters match the first two constructor parameters.
		[ImportingFactory]
		public delegate HiFirmwareInformationData Factory(HiDetectionData data, string instrumentName);

		private readonly IPhoenixStringResolver stringResolver;
		private readonly IStatusMessagesBuilder builder;
		private readonly string estimatedTimeFormat;
		// Total upgrade duration in seconds, assigned only by StartProgress; UpdateProgress
		// divides by it, so StartProgress has to run first.
		private int totalTimeSec;

		public string InstrumentHeader
		{
			get
			{
				// Any side other than Right, not just Left, gets the left header.
				if (Side != StrictSide.Right)
				{
					return stringResolver.GetString("String.FirmwareUpgrade.InstrumentHeader.Left");
				}
				return stringResolver.GetString("String.FirmwareUpgrade.InstrumentHeader.Right");
			}
		}

		public string? Description
		{
			get
			{
				return GetBackingValue<string>("Description");
			}
			private set
			{
				SetBackingValue(value, "Description");
			}
		}

		public string? Name
		{
			get
			{
				return GetBackingValue<string>("Name");
			}
			set
			{
				SetBackingValue(value, "Name");
			}
		}

		public StrictSide Side
		{
			get
			{
				return GetBackingValue<StrictSide>("Side");
			}
			set
			{
				SetBackingValue(value, "Side");
			}
		}

		public string SideName
		{
			get
			{
				// Any side other than Left resolves to the right name, the reverse of the test in
				// InstrumentHeader.
				string sideName = ((Side == StrictSide.Left) ? "String.Common.SideName.Left".GetString() : "String.Common.SideName.Right".GetString());
				// Capitalizes only the first character using the current culture, for example
				// "left" becomes "Left"; Substring(0, 1) needs a non-empty localized string.
				string firstLetter = sideName.Substring(0, 1);
				firstLetter = firstLetter.ToUpper();
				return firstLetter + sideName.Substring(1);
			}
		}

		public HipcConfiguration HipcConfiguration
		{
			get
			{
				return GetBackingValue<HipcConfiguration>("HipcConfiguration");
			}
			set
			{
				SetBackingValue(value, "HipcConfiguration");
			}
		}

		public string? Serial
		{
			get
			{
				return GetBackingValue<string>("Serial");
			}
			set
			{
				SetBackingValue(value, "Serial");
			}
		}

		public string? AvailableVersion
		{
			get
			{
				return GetBackingValue<string>("AvailableVersion");
			}
			set
			{
				// Null or empty becomes the localized placeholder text, so the getter returns a
				// display string rather than an empty value, and HasAvailableVersion records
				// whether a real version was given.
				if (string.IsNullOrEmpty(value))
				{
					SetBackingValue(stringResolver.GetString("String.FirmwareUpgrade.HiUpgrade.NotAvailable"), "AvailableVersion");
					HasAvailableVersion = false;
				}
				else
				{
					SetBackingValue(value, "AvailableVersion");
					HasAvailableVersion = true;
				}
			}
		}

		// Changed only through the AvailableVersion setter; it is the way to tell a real version
		// from the placeholder text stored there.
		public bool HasAvailableVersion
		{
			get
			{
				return GetBackingValue<bool>("HasAvailableVersion");
			}
			private set
			{
				SetBackingValue(value, "HasAvailableVersion");
			}
		}

		public string? CurrentVersion
		{
			get
			{
				return GetBackingValue<string>("CurrentVersion");
			}
			set
			{
				// Uses the same placeholder as AvailableVersion but sets no flag.
				if (string.IsNullOrEmpty(value))
				{
					SetBackingValue(stringResolver.GetString("String.FirmwareUpgrade.HiUpgrade.NotAvailable"), "CurrentVersion");
				}
				else
				{
					SetBackingValue(value, "CurrentVersion");
				}
			}
		}

		// Seconds, as UpdateProgress passes the chosen value to TimeSpan.FromSeconds; both are set
		// once in the constructor.
		public int EstimatedTimeMonaural { get; }

		public int EstimatedTimeBinaural { get; }

		// Written only by UpdateProgress; it holds either the formatted remaining time or the
		// finalizing text.
		public string? EstimatedTimeLeftFormated
		{
			get
			{
				return GetBackingValue<string>("EstimatedTimeLeftFormated");
			}
			private set
			{
				SetBackingValue(value, "EstimatedTimeLeftFormated");
			}
		}

		public string? ReleaseInfo
		{
			get
			{
				return GetBackingValue<string>("ReleaseInfo");
			}
			private set
			{
				SetBackingValue(value, "ReleaseInfo");
			}
		}

		public bool SupportsWirelessUpgrade
		{
			get
			{
				return GetBackingValue<bool>("SupportsWirelessUpgrade");
			}
			set
			{
				SetBackingValue(value, "SupportsWirelessUpgrade");
			}
		}

		public Version InstrumentGeneration
		{
			get
			{
				return GetBackingValue<Version>("InstrumentGeneration");
			}
			set
			{
				SetBackingValue(value, "InstrumentGeneration");
			}
		}

		public bool UpgradeAvailable
		{
			get
			{
				return GetBackingValue<bool>("UpgradeAvailable");
			}
			set
			{
				SetBackingValue(value, "UpgradeAvailable");
				// The label is refreshed only in the Detected state, so a later change cannot
				// replace the in-progress, success or failure content.
				if (UpdateStatus == HIUpgradeStatus.Detected)
				{
					SetDetectedUpdateStatusContent();
				}
			}
		}

		public HIUpgradeStatus UpdateStatus
		{
			get
			{
				return GetBackingValue<HIUpgradeStatus>("UpdateStatus");
			}
			private set
			{
				SetBackingValue(value, "UpdateStatus");
			}
		}

		public IUIDataItem? UpdateStatusContent
		{
			get
			{
				return GetBackingValue<IUIDataItem>("UpdateStatusContent");
			}
			private set
			{
				SetBackingValue(value, "UpdateStatusContent");
			}
		}

		// Set by StartProgress and not cleared anywhere in this class.
		public bool UpgradeOccurred { get; private set; }

		public BatterySideData? BatteryData
		{
			get
			{
				return GetBackingValue<BatterySideData>("BatteryData");
			}
			set
			{
				SetBackingValue(value, "BatteryData");
			}
		}

		public string? Style
		{
			get
			{
				return GetBackingValue<string>("Style");
			}
			set
			{
				SetBackingValue(value, "Style");
			}
		}

		public string? InstrumentModel
		{
			get
			{
				return GetBackingValue<string>("InstrumentModel");
			}
			set
			{
				SetBackingValue(value, "InstrumentModel");
			}
		}

		public bool IsDemoFlexInstrument
		{
			get
			{
				return GetBackingValue<bool>("IsDemoFlexInstrument");
			}
			set
			{
				SetBackingValue(value, "IsDemoFlexInstrument");
			}
		}

		public bool IsPasswordProtected
		{
			get
			{
				return GetBackingValue<bool>("IsPasswordProtected");
			}
			set
			{
				SetBackingValue(value, "IsPasswordProtected");
			}
		}

		public bool HasCorruptedData
		{
			get
			{
				return GetBackingValue<bool>("HasCorruptedData");
			}
			set
			{
				SetBackingValue(value, "HasCorruptedData");
			}
		}

		public SmartSpeakerModuleData? SmartSpeakerModuleData
		{
			get
			{
				return GetBackingValue<SmartSpeakerModuleData>("SmartSpeakerModuleData");
			}
			set
			{
				SetBackingValue(value, "SmartSpeakerModuleData");
			}
		}

		public string? SerialNumberDisplayString
		{
			get
			{
				return GetBackingValue<string>("SerialNumberDisplayString");
			}
			set
			{
				SetBackingValue(value, "SerialNumberDisplayString");
			}
		}

		public string? CurrentVersionDisplayString
		{
			get
			{
				return GetBackingValue<string>("CurrentVersionDisplayString");
			}
			set
			{
				SetBackingValue(value, "CurrentVersionDisplayString");
			}
		}

		public int Progress
		{
			get
			{
				return GetBackingValue<int>("Progress");
			}
			set
			{
				SetBackingValue(value, "Progress");
			}
		}

		public void UpdateProgress(int elapsedTime)
		{
			UpdateStatus = HIUpgradeStatus.InProgress;
			UpdateStatusContent = null;
			// Integer math with the multiplication done first; for example, with totalTimeSec 240
			// and elapsedTime 90, 9000 / 240 gives 37, and any elapsed time at or past 240 is
			// capped at 100.
			Progress = Math.Min(100, 100 * elapsedTime / totalTimeSec);
			// At 100 the finalizing text replaces the countdown, so a negative remaining time is
			// never formatted.
			if (Progress == 100)
			{
				EstimatedTimeLeftFormated = stringResolver.GetString("String.FirmwareUpgrade.FinalizingUpdate");
				return;
			}
			// With 240 and 90 the remaining TimeSpan is 150 seconds, which is passed as 2 whole
			// minutes (TotalMinutes truncated) and 30 seconds.
			TimeSpan timeSpan = TimeSpan.FromSeconds(totalTimeSec - elapsedTime);
			EstimatedTimeLeftFormated = string.Format(estimatedTimeFormat, (int)timeSpan.TotalMinutes, timeSpan.Seconds);
		}

		public void StartProgress(bool isBinaural)
		{
			// Picks the duration, then UpdateProgress(0) sets InProgress, clears the status
			// content and shows 0% with the full estimate.
			totalTimeSec = (isBinaural ? EstimatedTimeBinaural : EstimatedTimeMonaural);
			UpdateProgress(0);
			UpgradeOccurred = true;
		}

		public void UpdateSucceeded(bool updateCurrentVersion = true)
		{
			// CurrentVersion is assigned before the display string is rebuilt because that string
			// reads CurrentVersion; no detection data is passed, so the corruption blanking is not
			// applied here.
			if (updateCurrentVersion)
			{
				CurrentVersion = AvailableVersion;
				CurrentVersionDisplayString = GetCurrentVersionDisplayString();
			}
			// If the status was still Detected, this triggers a Detected label refresh, but the
			// status content set below overwrites it.
			UpgradeAvailable = false;
			UpdateStatus = HIUpgradeStatus.UpdateSucceeded;
			Description = stringResolver.GetString("String.FirmwareUpgrade.Succeeded");
			UpdateStatusContent = new UIDataItem
			{
				LabelKey = "String.FirmwareUpgrade.UpgradeDone",
				GraphicKey = "Path.FirmwareUpgrader.UpgradeDoneOK"
			};
		}

		public void UpdateFailed(UpgradeError error)
		{
			// The status changes before UpgradeAvailable is cleared, so the UpgradeAvailable
			// setter does not rebuild the Detected label.
			UpdateStatus = HIUpgradeStatus.UpdateFailed;
			IUIDataItem iUIDataItem = builder.CreateStatusMessage(error, Side);
			UpgradeAvailable = false;
			// Only the builder message's Description is kept as text; if it is null, Description
			// becomes null.
			Description = ((object)iUIDataItem.Description)?.ToString();
			UpdateStatusContent = new UIDataItem
			{
				LabelKey = "String.FirmwareUpgrade.HiUpgrade.UpgradeFailed",
				GraphicKey = "Path.FirmwareUpgrader.UpgradeDoneWarning"
			};
		}

		private void Detected()
		{
			UpdateStatus = HIUpgradeStatus.Detected;
			SetDetectedUpdateStatusContent();
		}

		// Sets only a label key, with no graphic, chosen from UpgradeAvailable.
		private void SetDetectedUpdateStatusContent()
		{
			UpdateStatusContent = new UIDataItem
			{
				LabelKey = (UpgradeAvailable ? "String.FirmwareUpgrade.UpdateAvailable" : "String.FirmwareUpgrade.UpToDate")
			};
		}

		// The string resolver must be assigned before the version setters run, because they use it
		// for placeholder text; the time format is resolved once and reused by every
		// UpdateProgress call.
		[ImportingConstructor]
		public HiFirmwareInformationData(HiDetectionData data, string instrumentName, IPhoenixStringResolver stringResolver, IStatusMessagesBuilder builder)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data", "Argument data can't be null.");
			}
			if (stringResolver == null)
			{
				throw new ArgumentNullException("stringResolver", "Argument stringResolver can't be null.");
			}
			this.stringResolver = stringResolver;
			this.builder = builder;
			estimatedTimeFormat = stringResolver.GetString("String.FirmwareUpgrade.EstimatedTime.Format(Minutes.Seconds)");
			// A null or empty instrument name falls back to the localized unknown-instrument text.
			Name = (string.IsNullOrEmpty(instrumentName) ? this.stringResolver.GetString("String.InstrumentName.Unknown") : instrumentName);
			Side = data.Side;
			HipcConfiguration = data.HipcConfiguration;
			Serial = data.Serial;
			AvailableVersion = data.FirmwareNewestVersionForUser;
			CurrentVersion = data.FirmwareCurrentVersionForUser;
			EstimatedTimeMonaural = data.EstimatedTimeMonaural;
			EstimatedTimeBinaural = data.EstimatedTimeBinaural;
			ReleaseInfo = data.FirmwareNews;
			SupportsWirelessUpgrade = data.SupportsWirelessUpgrade;
			// A missing generation defaults to version 1.0.
			InstrumentGeneration = data.Generation ?? new Version(1, 0);
			// Set before Detected() runs at the end, so the Detected label reflects this value.
			UpgradeAvailable = data.UpdateAvailable;
			// IsRechargeable is forced to false when the data is corrupted, through
			// GetIsRechargeable.
			BatteryData = new BatterySideData
			{
				Side = data.Side,
				IsRechargeable = GetIsRechargeable(data),
				BatteryLevel = data.BatteryLevel,
				IsBatteryLevelSupportedDuringDetection = data.IsBatteryLevelSupportedDuringDetection,
				IsBatteryLevelTooLowForFitting = data.IsBatteryLevelTooLowForFitting,
				IsBatteryCharging = data.IsBatteryCharging,
				BatteryLevelTooltip = GetBatteryLevelTooltip(data),
				BatteryLevelDesc = GetBatteryLevelDescription(data)
			};
			Style = data.Style;
			InstrumentModel = data.InternalInstrumentModel;
			IsDemoFlexInstrument = GetIsDemoFlexInstrument(data);
			IsPasswordProtected = GetIsPasswordProtected(data);
			HasCorruptedData = data.HasCorruptedData;
			SmartSpeakerModuleData = data.SmartSpeakerModuleData;
			// Both display strings read the Serial and CurrentVersion properties, so those must be
			// assigned earlier in this constructor.
			SerialNumberDisplayString = GetSerialNumberDisplayString(data);
			CurrentVersionDisplayString = GetCurrentVersionDisplayString(data);
			Progress = 0;
			// The status is chosen last because Detected and DetectFailed set the status content
			// based on fields assigned above.
			if (data.DetectionResultCode == DetectionResultCode.Success)
			{
				Detected();
			}
			else
			{
				DetectFailed();
			}
		}

		// Non-rechargeable gives NoInfo; too low for fitting and not charging gives Bad; every
		// other case, including too low but charging, gives Good.
		private string GetBatteryLevelDescription(HiDetectionData data)
		{
			if (!data.IsRechargeable)
			{
				return stringResolver.GetString("String.Batteries.BatteryLevel.Description.NoInfo");
			}
			if (data.IsBatteryLevelTooLowForFitting)
			{
				if (!data.IsBatteryCharging)
				{
					return stringResolver.GetString("String.Batteries.BatteryLevel.Description.Bad");
				}
				return stringResolver.GetString("String.Batteries.BatteryLevel.Description.Good");
			}
			return stringResolver.GetString("String.Batteries.BatteryLevel.Description.Good");
		}

		// While charging, a short charging text is shown; otherwise the battery level is formatted
		// into the localized pattern with the current culture.
		private string? GetBatteryLevelTooltip(HiDetectionData data)
		{
			if (!data.IsBatteryCharging)
			{
				return string.Format(CultureInfo.CurrentCulture, stringResolver.GetString("String.Batteries.BatteryLevel.Description.Format(BatteryLevel)"), data.BatteryLevel);
			}
			return stringResolver.GetString("String.Batteries.BatteryLevel.Charging.Description.Short");
		}

		private bool GetIsRechargeable(HiDetectionData data)
		{
			// Corrupted data forces false, as do the two helpers below.
			if (!data.HasCorruptedData)
			{
				return data.IsRechargeable;
			}
			return false;
		}

		private bool GetIsPasswordProtected(HiDetectionData data)
		{
			if (!data.HasCorruptedData)
			{
				return data.IsPasswordProtected;
			}
			return false;
		}

		private bool GetIsDemoFlexInstrument(HiDetectionData data)
		{
			if (!data.HasCorruptedData)
			{
				return data.IsDemoFlexInstrument;
			}
			return false;
		}

		private string? GetSerialNumberDisplayString(HiDetectionData data)
		{
			// On corrupted data the label is formatted with an empty value instead of the serial.
			return string.Format(CultureInfo.CurrentCulture, "String.ConnectDetect.SerialNumberLabel.Format(SerialNumberValue)".GetString(), data.HasCorruptedData ? string.Empty : Serial);
		}

		// data is null when called from UpdateSucceeded, so CurrentVersion is then always shown.
		private string? GetCurrentVersionDisplayString(HiDetectionData? data = null)
		{
			return string.Format(CultureInfo.CurrentCulture, "String.ConnectDetect.FirmwareVersionLabel.Format(FirmwareVersionValue)".GetString(), (data != null && data.HasCorruptedData) ? string.Empty : CurrentVersion);
		}

		private void DetectFailed()
		{
			UpdateStatus = HIUpgradeStatus.DetectFailed;
			// Status content comes from the builder with a fixed status type, and Description is
			// taken from that content's Description text.
			UpdateStatusContent = builder.CreateStatusMessage(StatusType.UnableToGetFirmwareWebService400NoIcon, Side);
			Description = ((object)UpdateStatusContent.Description)?.ToString();
		}
	}
}
