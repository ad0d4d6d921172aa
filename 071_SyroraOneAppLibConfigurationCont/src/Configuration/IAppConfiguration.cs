/*
 * Read-only contract for the application's identity, version and settings, grouped by name prefix;
 * most capability groups pair a name string with a System.Version, plus their own endpoints, ids,
 * toggles or limits. Every member is a getter, so implementations decide how values are loaded and
 * consumers can only read them.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration.DataModels;

namespace Syrora.OneApp.Lib.Configuration.Contracts.Configuration;

public interface IAppConfiguration
{
    /// <summary>
    /// Uses the project's AppVersion, not System.Version; call ToVersion when a System.Version is
    /// needed.
    /// </summary>
    AppVersion ApplicationVersion { get; }
    string ApplicationType { get; }
    string ApplicationBrand { get; }
    int ApplicationTypeId { get; }
    /// <summary>
    /// Unknown, value 0, is also the default of an unassigned HiidReleaseType.
    /// </summary>
    HiidReleaseType ApplicationHiidReleaseType { get; }
    /// <summary>
    /// Anonymous and personal installation ids are separate members, so callers choose which one
    /// accompanies data they send.
    /// </summary>
    Guid AnonymousApplicationInstallationId { get; }
    Guid PersonalApplicationInstallationId { get; }
    string ApplicationMarketInfo { get; }
    string ApplicationProductionYear { get; }
    string ApplicationDisplayName { get; }
    string ApplicationFullName { get; }
    bool ShowVersionOverlay { get; }

    string AppCapabilityDefaultLinkKey { get; }
    string AppCapabilityName { get; }
    Version AppCapabilityVersion { get; }

    /// <summary>
    /// Ccs connection settings; CcsAuthorizationKey carries a credential, so keep it out of logs.
    /// </summary>
    string CcsSystem { get; }
    string CcsEndpoint { get; }
    string CcsAuthorizationKey { get; }
    string CcsEnvironment { get; }
    string CcsModule { get; }
    string CcsConfigurationId { get; }

    int DrunkBrotherTimeoutSeconds { get; }

    /// <summary>
    /// Exposed as IEnumerable&lt;string&gt;; materialize it before repeated enumeration if an
    /// implementation computes it lazily.
    /// </summary>
    IEnumerable<string> HalSupportedHearingInstruments { get; }

    string KillswitchCapabilityName { get; }
    Version KillswitchCapabilityVersion { get; }

    /// <summary>
    /// The minimum level is a plain string, so accepted spellings depend on whatever logging setup
    /// parses it; LogFileSize is a long, allowing sizes beyond int range.
    /// </summary>
    string LogMinimumLevel { get; }
    int LogFileCount { get; }
    long LogFileSize { get; }
    bool EnableLoggingSensitiveData { get; }

    string PcsCapabilityName { get; }
    Version PcsCapabilityVersion { get; }
    string PcsClientId { get; }
    bool PcsUseDevelopmentConfiguration { get; }
    string PcsConfigurationVersion { get; }
    string PcsBranchTag { get; }
    string PcsReleaseNumber { get; }

    string WfuCapabilityName { get; }

    Version WfuCapabilityVersion { get; }
    string WfuUpdateType { get; }
    /// <summary>
    /// Given in minutes, so 60 means TimeSpan.FromMinutes(60), one hour.
    /// </summary>
    int WfuUpdateCheckIntervalInMinutes { get; }

    Version IdentityCapabilityVersion { get; }
    string IdentityCapabilityName { get; }

    string RemoteAssistanceCapabilityName { get; }
    Version RemoteAssistanceCapabilityVersion { get; }
    string RemoteAssistanceAadInstanceUrl { get; }
    string RemoteAssistanceTenant { get; }
    string RemoteAssistanceClientId { get; }
    string InAppNotificationsCapabilityName { get; }
    Version InAppNotificationsCapabilityVersion { get; }
    int InAppNotificationsCountersSyncThresholdInMinutes { get; }

    string CoreDumpLoggingCapabilityName { get; }
    Version CoreDumpLoggingCapabilityVersion { get; }

    /// <summary>
    /// Each consent definition pairs a Guid with the Version member that follows it; only the first
    /// five Guid names contain Id, so match by position and topic rather than by name pattern.
    /// </summary>
    Version ConsentCapabilityVersion { get; }
    string ConsentCapabilityName { get; }
    Guid ConsentDefinitionIdAnonymousData { get; }
    Version ConsentDefinitionVersionAnonymousData { get; }
    Guid ConsentDefinitionIdNewsNotifications { get; }
    Version ConsentDefinitionVersionNewsNotifications { get; }
    Guid ConsentDefinitionIdWfu { get; }
    Version ConsentDefinitionVersionWfu { get; }
    Guid ConsentDefinitionIdRemoteFitting { get; }
    Version ConsentDefinitionVersionRemoteFitting { get; }
    Guid ConsentDefinitionIdMarketing { get; }
    Version ConsentDefinitionVersionMarketing { get; }
    Guid ConsentDefinitionFiftyPercentBatteryNotification { get; }
    Version ConsentDefinitionVersionFiftyPercentBatteryNotification { get; }
    Guid ConsentDefinitionThirtyPercentBatteryNotification { get; }
    Version ConsentDefinitionVersionThirtyPercentBatteryNotification { get; }
    Guid ConsentDefinitionTwentyPercentBatteryNotification { get; }
    Version ConsentDefinitionVersionTwentyPercentBatteryNotification { get; }
    Guid ConsentDefinitionTenPercentBatteryNotification { get; }
    Version ConsentDefinitionVersionTenPercentBatteryNotification { get; }
    Guid ConsentDefinitionLowBatteryNotification { get; }
    Version ConsentDefinitionVersionLowBatteryNotification { get; }
    Guid ConsentDefinitionHfConnectionReminderNotification { get; }
    Version ConsentDefinitionVersionHfConnectionReminderNotification { get; }
    Guid ConsentDefinitionHfGoalAchievedNotification { get; }
    Version ConsentDefinitionVersionHfGoalAchievedNotification { get; }
    Guid ConsentDefinitionHfProgressSummaryNotification { get; }
    Version ConsentDefinitionVersionHfProgressSummaryNotification { get; }
    Guid ConsentDefinitionRedirectToTroubleshootingConsent { get; }
    Version ConsentDefinitionVersionRedirectToTroubleshootingContent { get; }

    string DataLocationCapabilityName { get; }
    Version DataLocationCapabilityVersion { get; }

    /// <summary>
    /// Disconnect and timeout values are counts and seconds as their names state; none carries a
    /// unit type, so conversions are left to callers.
    /// </summary>
    int DisconnectsCount { get; }
    int DisconnectsTimeFrameInSeconds { get; }
    int TimeoutInSeconds { get; }
    bool UploadCrashLogs { get; }

    string AppRatingCapabilityName { get; }
    Version AppRatingCapabilityVersion { get; }
    /// <summary>
    /// When true, the app-usage condition for rating is bypassed.
    /// </summary>
    bool AppRatingShouldIgnoreAppUsageCondition { get; }
}
