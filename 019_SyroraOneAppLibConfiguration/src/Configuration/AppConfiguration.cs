/*
 * Turns string app settings into typed properties, serving the app, feature-toggle and analytics
 * interfaces from one class. Each property reads its key from the configuration manager's
 * AppSettings on every access and converts it with Convert, Enum.Parse, Guid.Parse or
 * Version.Parse. Nothing is cached, so a malformed value throws when its property is read, not at
 * construction. The two installation IDs are the exception: each is built once per instance from
 * the preferences store, falling back to a new saved GUID when no stored value parses.
 */
using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration.DataModels;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Mobile.BuildTools.Configuration;

namespace Syrora.OneApp.Lib.Configuration.Configuration
{
	public sealed class AppConfiguration :
		IAppConfiguration,
		ILocalFeatureToggles,
		IAnalyticsConfiguration
	{
		/// <summary>
		/// Source for every setting; each property getter goes through GetString to this indexer,
		/// so values are read fresh on each call.
		/// </summary>
		private readonly IConfigurationManager _configurationManager;
		/// <summary>
		/// Key read only when the anonymous key holds nothing; a GUID found here is copied to the
		/// anonymous key and reused.
		/// </summary>
		private const string _preReleaseApplicationInstallationIdKey = "ApplicationInstallationIdKey";
		private const string _anonymousApplicationInstallationIdKey = "AnonymousApplicationInstallationIdKey";
		private const string _personalApplicationInstallationIdKey = "PersonalApplicationInstallationIdKey";
		/// <summary>
		/// The Lazy(Func) constructor uses ExecutionAndPublication, so the factory runs once even
		/// under concurrent first access, and an exception it throws is cached and rethrown on
		/// later reads.
		/// </summary>
		private readonly Lazy<Guid> _anonymousApplicationInstallationId;
		private readonly Lazy<Guid> _personalApplicationInstallationId;

		public AppConfiguration(IConfigurationManager configurationManager, IPreferencesWrapper preferences)
		{
			_configurationManager = configurationManager;
			// The preferences store is captured by the closures rather than kept in a field, and
			// is touched only on the first Value access of each ID.
			_anonymousApplicationInstallationId = new Lazy<Guid>(() =>
			{
				return GetApplicationInstallationId(preferences, personal: false);
			});

			_personalApplicationInstallationId = new Lazy<Guid>(() =>
			{
				return GetApplicationInstallationId(preferences, personal: true);
			});
		}

		/// <summary>
		/// Reads four keys and builds a new AppVersion on every access.
		/// </summary>
		public AppVersion ApplicationVersion => GetAppVersion();
		/// <summary>
		/// Gives the enum member name. With a setting of "OneApp", this returns "OneApp" and
		/// ApplicationTypeId returns 3, by the declaration order in ApplicationType.
		/// </summary>
		public string ApplicationType => GetEnum<ApplicationType>("AppInfo_ApplicationType").ToString();
		public string ApplicationBrand => GetString("AppInfo_Brand");
		public int ApplicationTypeId => (int)GetEnum<ApplicationType>("AppInfo_ApplicationType");
		public string ApplicationMarketInfo => GetString("AppInfo_MarketInfo");
		public string ApplicationProductionYear => GetString("AppInfo_ProductionYear");
		public Guid AnonymousApplicationInstallationId => _anonymousApplicationInstallationId.Value;
		public Guid PersonalApplicationInstallationId => _personalApplicationInstallationId.Value;
		public string ApplicationDisplayName => GetString("AppInfo_DisplayName");
		public string ApplicationFullName => GetString("AppInfo_FullName");
		public bool ShowVersionOverlay => GetBool("Version_ShowOverlayByDefault");

		public string AppCapabilityDefaultLinkKey => GetString("App_DefaultCapabilityLinkKey");
		public string AppCapabilityName => GetString("App_CapabilityName");
		public Version AppCapabilityVersion => GetVersion("App_CapabilityVersion");

		public string CcsSystem => GetString("Ccs_System");
		public string CcsEndpoint => GetString("Ccs_Endpoint");
		public string CcsAuthorizationKey => GetString("Ccs_AuthorizationKey");
		public string CcsEnvironment => GetString("Ccs_Environment");
		public string CcsModule => GetString("Ccs_Module");
		public string CcsConfigurationId => GetString("Ccs_ConfigurationId");

		/// <summary>
		/// Convert.ToInt32 parses the text, so "30" gives 30; non-numeric text throws
		/// FormatException and out-of-range values throw OverflowException.
		/// </summary>
		public int DrunkBrotherTimeoutSeconds => GetInt("DrunkBrother_DetectionTimeoutSeconds");

		/// <summary>
		/// Split does not trim, so "A, B" yields "A" and " B". An empty setting yields one empty
		/// entry, and a null one throws.
		/// </summary>
		public IEnumerable<string> HalSupportedHearingInstruments => GetString("HAL_SupportedHearingInstruments").Split(',');

		public HiidReleaseType ApplicationHiidReleaseType => GetEnum<HiidReleaseType>("HAL_ApplicationHiidReleaseType");

		public string KillswitchCapabilityName => GetString("Killswitch_CapabilityName");
		public Version KillswitchCapabilityVersion => GetVersion("Killswitch_CapabilityVersion");

		public string LogMinimumLevel => GetString("Log_MinimumLevel");
		public int LogFileCount => GetInt("Log_FileCount");
		public long LogFileSize => GetLong("Log_FileSize");
		public bool EnableLoggingSensitiveData => GetBool("Log_EnableLoggingSensitiveData");

		public string PcsCapabilityName => GetString("Pcs_CapabilityName");
		public Version PcsCapabilityVersion => GetVersion("Pcs_CapabilityVersion");
		public string PcsClientId => GetString("Pcs_ClientId");
		public bool PcsUseDevelopmentConfiguration => GetBool("Pcs_UseDevelopmentConfiguration");
		public string PcsConfigurationVersion => GetString("Pcs_ConfigurationVersion");
		public string PcsBranchTag => GetString("Pcs_BranchTag");
		public string PcsReleaseNumber => GetString("Pcs_ReleaseNumber");
		public string WfuCapabilityName => GetString("Wfu_EswCapabilityName");
		public Version WfuCapabilityVersion => GetVersion("Wfu_EswCapabilityVersion");
		public string WfuUpdateType => GetString("Wfu_UpdateType");
		public int WfuUpdateCheckIntervalInMinutes => GetInt("Wfu_UpdateCheckIntervalInMinutes");
		public string GodzillaCapabilityName => GetString("Godzilla_CapabilityName");
		/// <summary>
		/// Unlike the other capability versions, this one is returned as raw text and is not parsed
		/// into a Version.
		/// </summary>
		public string GodzillaCapabilityVersion => GetString("Godzilla_CapabilityVersion");
		public string GodzillaLogLevel => GetString("Godzilla_LogLevel");
		public string GodzillaEnvironment => GetString("Godzilla_Environment");
		public string GodzillaTestIdentifier => GetString("Godzilla_TestIdentifier");
		public string GodzillaInstrumentationKey => GetString("Godzilla_InstrumentationKey");
		public string GodzillaBrandSuffix => GetString("Godzilla_BrandSuffix");
		public string EventDataCatalogCapabilityName => GetString("EventDataCatalog_CapabilityName");
		public Version EventDataCatalogCapabilityVersion => GetVersion("EventDataCatalog_CapabilityVersion");

		/// <summary>
		/// Convert.ToBoolean accepts "true" or "false" in any case, with surrounding whitespace
		/// ignored; "1" or "yes" throw FormatException. A null setting gives false.
		/// </summary>
		public bool IsSoundBoosterEnabled => GetBool("FeatureToggle_SoundBoosterEnabled");
		public bool IsMultipleTvaEnabled => GetBool("FeatureToggle_MultipleTvaEnabled");
		public bool IsConsumerHappinessFallbackEnabled => GetBool("FeatureToggle_ConsumerHappinessFallbackEnabled");
		public bool IsFmhaFeatureEnabled => GetBool("FeatureToggle_IsFmhaFeatureEnabled");
		public bool IsPairNewHearingAidsEnabled => GetBool("FeatureToggle_IsPairNewHearingAidsEnabled");
		public bool IsNotificationsEnabled => GetBool("FeatureToggle_IsNotificationsEnabled");
		public bool IsConsumerSupportEnabled => GetBool("FeatureToggle_ConsumerSupportEnabled");
		public bool IsClearBluetoothCacheAndroid13Enabled => GetBool("FeatureToggle_ClearBluetoothCacheAndroid13Enabled");

		public bool BatteryTimeCalculationEnabled => GetBool("FeatureToggle_BatteryTimeCalculationEnabled");
		public bool IsTextBatteryNotificationEnabled => GetBool("FeatureToggle_TextBatteryNotificationEnabled");
		public bool IsWfuEnabled => GetBool("FeatureToggle_WfuEnabled");
		public bool IsWfuBetaWarningAvailable => GetBool("FeatureToggle_IsWfuBetaWarningAvailable");
		public bool AreLogsAttachedToCustomerSupportEmail => GetBool("FeatureToggle_AreLogsAttachedToCustomerSupportEmail");
		public bool IsMicEqualiserEnabled => GetBool("FeatureToggle_MicEqualiserEnabled");
		public bool IsAccountCreationEnabled => GetBool("FeatureToggle_IsAccountCreationEnabled");
		public bool IsRemoteAssistanceEnabled => GetBool("FeatureToggle_IsRemoteAssistanceEnabled");
		public bool IsMarketingConsentEnabled => GetBool("FeatureToggle_IsMarketingConsentEnabled");
		public bool HfNotificationsEnabled => GetBool("FeatureToggle_HfNotificationsEnabled");
		public bool DoubleTapControlEnabled => GetBool("FeatureToggle_DoubleTapControlEnabled");
		public bool IsDrunkBrotherEnabled => GetBool("FeatureToggle_DrunkBrotherEnabled");
		public bool IsKeepAliveEnabled => GetBool("FeatureToggle_KeepAliveEnabled");
		public bool IsRedirectionToTroubleshootingEnabled => GetBool("FeatureToggle_IsRedirectionToTroubleshootingEnabled");
		public bool IsSoundSourceDisplayEnabled => GetBool("FeatureToggle_IsSoundSourceDisplayEnabled");
		public bool AdditionalCredentialsNoticeEnabled => GetBool("FeatureToggle_AdditionalCredentialsNoticeEnabled");
		public bool HasMoreAdditionalCredentialSource => GetBool("FeatureToggle_HasMoreAdditionalCredentialSource");
		public bool IsAuracastEnabled => GetBool("FeatureToggle_IsAuracastEnabled");

		public bool CreatePersistentMachineId => GetBool("FeatureToggle_CreatePersistentMachineId");
		public bool EnforceAnonymousDataLogging => GetBool("FeatureToggle_EnforceAnonymousDataLogging");
		public bool UseBetaSupportEmailTemplate => GetBool("FeatureToggle_UseBetaSupportEmailTemplate");
		public Version IdentityCapabilityVersion => GetVersion("Identity_CapabilityVersion");
		public string IdentityCapabilityName => GetString("Identity_CapabilityName");

		public string RemoteAssistanceCapabilityName => GetString("RemoteAssistance_CapabilityName");
		public Version RemoteAssistanceCapabilityVersion => GetVersion("RemoteAssistance_CapabilityVersion");
		public string RemoteAssistanceAadInstanceUrl => GetString("RemoteAssistance_AadInstanceUrl");
		public string RemoteAssistanceTenant => GetString("RemoteAssistance_Tenant");
		public string RemoteAssistanceClientId => GetString("RemoteAssistance_ClientId");

		public string InAppNotificationsCapabilityName => GetString("InAppNotifications_CapabilityName");
		public Version InAppNotificationsCapabilityVersion => GetVersion("InAppNotifications_CapabilityVersion");
		public int InAppNotificationsCountersSyncThresholdInMinutes => GetInt("InAppNotifications_CountersSyncThreshold");

		public string CoreDumpLoggingCapabilityName => GetString("CoreDumpLogging_CapabilityName");
		public Version CoreDumpLoggingCapabilityVersion => GetVersion("CoreDumpLogging_CapabilityVersion");

		public Version ConsentCapabilityVersion => GetVersion("Consent_CapabilityVersion");
		public string ConsentCapabilityName => GetString("Consent_CapabilityName");

		/// <summary>
		/// Guid.Parse throws on null or malformed text, so each consent ID setting must hold a
		/// valid GUID.
		/// </summary>
		public Guid ConsentDefinitionIdAnonymousData => GetGuid("ConsentDefinitionId_AnonymousData");
		public Version ConsentDefinitionVersionAnonymousData => GetVersion("ConsentDefinitionVersion_AnonymousData");

		public Guid ConsentDefinitionIdNewsNotifications => GetGuid("ConsentDefinitionId_NewsNotifications");
		public Version ConsentDefinitionVersionNewsNotifications => GetVersion("ConsentDefinitionVersion_NewsNotifications");

		public Guid ConsentDefinitionIdWfu => GetGuid("ConsentDefinitionId_Wfu");
		public Version ConsentDefinitionVersionWfu => GetVersion("ConsentDefinitionVersion_Wfu");

		public Guid ConsentDefinitionIdRemoteFitting => GetGuid("ConsentDefinitionId_RemoteFitting");
		public Version ConsentDefinitionVersionRemoteFitting => GetVersion("ConsentDefinitionVersion_RemoteFitting");
		public Guid ConsentDefinitionIdMarketing => GetGuid("ConsentDefinitionId_Marketing");
		public Version ConsentDefinitionVersionMarketing => GetVersion("ConsentDefinitionVersion_Marketing");

		public Guid ConsentDefinitionFiftyPercentBatteryNotification => GetGuid("ConsentDefinitionId_FiftyPercentBatteryNotification");
		public Version ConsentDefinitionVersionFiftyPercentBatteryNotification => GetVersion("ConsentDefinitionVersion_FiftyPercentBatteryNotification");

		public Guid ConsentDefinitionThirtyPercentBatteryNotification => GetGuid("ConsentDefinitionId_ThirtyPercentBatteryNotification");
		public Version ConsentDefinitionVersionThirtyPercentBatteryNotification => GetVersion("ConsentDefinitionVersion_ThirtyPercentBatteryNotification");

		public Guid ConsentDefinitionTwentyPercentBatteryNotification => GetGuid("ConsentDefinitionId_TwentyPercentBatteryNotification");
		public Version ConsentDefinitionVersionTwentyPercentBatteryNotification => GetVersion("ConsentDefinitionVersion_TwentyPercentBatteryNotification");

		public Guid ConsentDefinitionTenPercentBatteryNotification => GetGuid("ConsentDefinitionId_TenPercentBatteryNotification");
		public Version ConsentDefinitionVersionTenPercentBatteryNotification => GetVersion("ConsentDefinitionVersion_TenPercentBatteryNotification");

		public Guid ConsentDefinitionLowBatteryNotification => GetGuid("ConsentDefinitionId_LowBatteryNotification");
		public Version ConsentDefinitionVersionLowBatteryNotification => GetVersion("ConsentDefinitionVersion_LowBatteryNotification");

		public Guid ConsentDefinitionHfConnectionReminderNotification => GetGuid("ConsentDefinitionId_HfConnectionReminder");
		public Version ConsentDefinitionVersionHfConnectionReminderNotification => GetVersion("ConsentDefinitionVersion_HfConnectionReminder");

		public Guid ConsentDefinitionHfGoalAchievedNotification => GetGuid("ConsentDefinitionId_HfGoalAchieved");
		public Version ConsentDefinitionVersionHfGoalAchievedNotification => GetVersion("ConsentDefinitionVersion_HfGoalAchieved");

		public Guid ConsentDefinitionHfProgressSummaryNotification => GetGuid("ConsentDefinitionId_HfProgressSummary");
		public Version ConsentDefinitionVersionHfProgressSummaryNotification => GetVersion("ConsentDefinitionVersion_HfProgressSummary");

		public Guid ConsentDefinitionRedirectToTroubleshootingConsent => GetGuid("ConsentDefinitionId_RedirectToTroubleshooting");
		public Version ConsentDefinitionVersionRedirectToTroubleshootingContent => GetVersion("ConsentDefinitionVersion_RedirectToTroubleshooting");

		public string DataLocationCapabilityName => GetString("DataLocation_CapabilityName");
		public Version DataLocationCapabilityVersion => GetVersion("DataLocation_CapabilityVersion");

		public int DisconnectsCount => GetInt("RepetitiveDisconnections_DisconnectsCount");
		public int DisconnectsTimeFrameInSeconds => GetInt("RepetitiveDisconnections_DisconnectsTimeFrameInSeconds");

		public int TimeoutInSeconds => GetInt("InRangeButNotConnected_TimeOutInSeconds");

		public bool UploadCrashLogs => GetBool("Firebase_UploadCrashLogs");

		public string AppRatingCapabilityName => GetString("AppRating_CapabilityName");
		public Version AppRatingCapabilityVersion => GetVersion("AppRating_CapabilityVersion");
		public bool AppRatingShouldIgnoreAppUsageCondition => GetBool("AppRating_ShouldIgnoreAppUsageCondition");

		/// <summary>
		/// Single point of access. Convert.ToInt32, ToInt64 and ToBoolean turn a null result into 0
		/// or false, while Guid.Parse, Version.Parse and Enum.Parse throw on null.
		/// </summary>
		private string GetString(string key)
		{
			return _configurationManager.AppSettings[key];
		}

		private uint GetUInt(string key)
		{
			return Convert.ToUInt32(GetString(key));
		}

		private int GetInt(string key)
		{
			return Convert.ToInt32(GetString(key));
		}

		private long GetLong(string key)
		{
			return Convert.ToInt64(GetString(key));
		}

		/// <summary>
		/// Enum.Parse is case-sensitive here and also accepts numeric text. For example, "3" parses
		/// even though no name is given.
		/// </summary>
		private T GetEnum<T>(string key) where T : struct
		{
			return Enum.Parse<T>(GetString(key));
		}

		private bool GetBool(string key)
		{
			return Convert.ToBoolean(GetString(key));
		}

		private Guid GetGuid(string key)
		{
			return Guid.Parse(GetString(key));
		}

		/// <summary>
		/// Version.Parse needs two to four dot-separated numbers: "1.2" gives 1.2, while "1" throws
		/// ArgumentException.
		/// </summary>
		private Version GetVersion(string key)
		{
			return Version.Parse(GetString(key));
		}

		/// <summary>
		/// With settings 2, 5, 1 and 1234, this returns AppVersion(2, 5, 1, 1234). Each part is a
		/// separate lookup, so a bad part throws from Convert.ToInt32.
		/// </summary>
		private AppVersion GetAppVersion()
		{
			int major = GetInt("Version_Major");
			int minor = GetInt("Version_Minor");
			int patch = GetInt("Version_Patch");
			int build = GetInt("Version_BuildId");

			return new AppVersion(major, minor, patch, build);
		}

		/// <summary>
		/// Tries the stored value for the requested kind first. The anonymous kind falls back to
		/// the other key when its own is empty. If nothing parses, a fresh GUID is created and
		/// stored, so later launches read the same ID.
		/// </summary>
		private static Guid GetApplicationInstallationId(IPreferencesWrapper preferences, bool personal)
		{
			var id = preferences.Get(
				personal ? _personalApplicationInstallationIdKey : _anonymousApplicationInstallationIdKey,
				defaultValue: string.Empty);

			// Only the anonymous ID gets this fallback. A non-empty but malformed anonymous value
			// skips it and is replaced at the later TryParse.
			if (!personal && string.IsNullOrEmpty(id))
			{
				id = preferences.Get(_preReleaseApplicationInstallationIdKey, defaultValue: string.Empty);
				if (Guid.TryParse(id, out var anonymousId))
				{
					// Saving under the anonymous key lets later launches find the ID directly.
					// Here id still holds the parsed text, so the TryParse below succeeds and
					// returns this same GUID; the older key is left in place.
					preferences.Set(_anonymousApplicationInstallationIdKey, anonymousId.ToString());
				}
				else
				{
					return CreateAndSaveInstallationId(preferences, personal);
				}
			}

			// Reached with the personal value or with a non-empty anonymous value. An empty or
			// malformed value here gets a new GUID, overwriting what was stored.
			if (!Guid.TryParse(id, out var parsedId))
			{
				return CreateAndSaveInstallationId(preferences, personal);
			}

			return parsedId;
		}

		/// <summary>
		/// Writes the new GUID under the key for the requested kind, in Guid.ToString's default
		/// hyphenated form, which Guid.TryParse reads back on the next launch.
		/// </summary>
		private static Guid CreateAndSaveInstallationId(IPreferencesWrapper preferences, bool personal)
		{
			var id = Guid.NewGuid();
			preferences.Set(personal ? _personalApplicationInstallationIdKey : _anonymousApplicationInstallationIdKey, id.ToString());
			return id;
		}
	}
}
