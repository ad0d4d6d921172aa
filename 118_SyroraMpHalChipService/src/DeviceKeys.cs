/*
 * Holds the string constants that name device commands, parameter keys and application-state keys.
 * Most command names are dot-separated, with a service prefix such as dfu_server, session, ddu,
 * end_user_settings or subscription_service, while a few entries are bare keys. Because these are
 * compile-time constants, every use site embeds the literal text, and the compiler cannot check
 * that a value matches a name the device knows.
 */
namespace Syrora.MpHal.ChipService;

/// <summary>
/// The class is internal, so its public members are still reachable only inside this assembly or
/// assemblies granted internal access. Marking them internal or public makes no difference outside
/// it.
/// </summary>
internal static class DeviceKeys
{
    /// <summary>
    /// The seven internal entries are bare snake_case keys with no service prefix, unlike the
    /// command names that follow.
    /// </summary>
    internal const string SessionType = "session_type";
    internal const string PrivateTokenKey = "private_token_key";
    internal const string SessionTime = "session_time";
    internal const string ApplicationId = "application_id";
    internal const string ApplicationVersionMajor = "application_version_major";
    internal const string ApplicationVersionMinor = "application_version_minor";
    internal const string ApplicationVersionRevision = "application_version_revision";

    public const string DfuOpenUpdateSession = "dfu_server.open_update_session";
    public const string DfuConfirmApplication = "dfu_server.confirm_application";
    public const string DfuBootHi = "dfu_server.boot_hi";
    public const string DfuEstablishDfuSession = "dfu_server.establish_dfu_session";
    public const string DfuStartDfuPackageTransfer = "dfu_server.start_dfu_package_transfer";
    public const string DfuSendDfuPackageChunk = "dfu_server.send_dfu_package_chunk";
    public const string DfuEndDfuPackageTransfer = "dfu_server.end_dfu_package_transfer";
    public const string DfuConfirmDfu = "dfu_server.confirm_dfu";
    public const string DfuCloseUpdateSession = "dfu_server.close_update_session";

    public const string EnterHighSpeedProgrammingMode = "session.enter_high_speed_programming_mode";
    public const string ExitHighSpeedProgrammingMode = "session.exit_high_speed_programming_mode";

    /// <summary>
    /// These constant names start with Sopi, but their values use the plain session prefix, like
    /// the high-speed programming and controlled-state entries.
    /// </summary>
    public const string SopiSessionOpenSession = "session.open_session";
    public const string SopiSessionCloseSession = "session.close_session";
    public const string SopiSessionOpenTransactionPipeline = "session.open_transaction_pipeline";
    public const string SopiSessionTakeAccessSemaphore = "session.take_access_semaphore";
    public const string SopiSessionReleaseAccessSemaphore = "session.release_access_semaphore";

    /// <summary>
    /// Application-state keys use dotted PascalCase text, unlike the snake_case command names, so
    /// their exact casing must be kept.
    /// </summary>
    public const string AppStateUpdateStatusKey = "AppState.DFU.UpdateStatus";
    public const string AppStateErrorKey = "AppState.Boot.Error";

    public const string DetectInfoActivateSideRecognition = "detect_info.activate_side_recognition";
    /// <summary>
    /// A bare key with no service prefix, declared beside the command it is named after.
    /// </summary>
    public const string DetectInfoActivateSideRecognitionFeature = "feature";

    public const string PlaySideRecognition = "play_side_recognition";

    public const string PlaySideRecognitionLoudness = "loudness";

    public const string EnterControlledState = "session.enter_controlled_state";
    public const string EnterShelfMode = "session.enter_shelf_mode";
    /// <summary>
    /// This entry sits among the session controlled-state commands, but its value uses the
    /// app_commands.fitting_support prefix rather than session.
    /// </summary>
    public const string EnterControlledStateWithSessionEstablished = "app_commands.fitting_support.establish_session";
    public const string ExitControlledState = "session.exit_controlled_state";
    public const string SessionSetControlledStateTimeout = "session.set_controlled_state_timeout";

    public const string EndUserSettingsGetEusScopeInfo = "end_user_settings.get_eus_scope_info";
    public const string EndUserSettingsGetEusMetadata = "end_user_settings.get_eus_metadata";
    public const string EndUserSettingsResetEusIndividual = "end_user_settings.reset_eus_individual";
    public const string EndUserSettingsResetEusAll = "end_user_settings.reset_eus_all";

    public const string BeginDeviceDataUpdateSession = "ddu.open_device_data_update_session";
    public const string StartDeviceDataUpdatePackageTransfer = "ddu.start_ddu_package_transfer";
    public const string SendDeviceDataUpdatePackageChunk = "ddu.send_ddu_package_chunk";
    public const string EndDeviceDataUpdatePackageTransfer = "ddu.end_ddu_package_transfer";
    public const string CloseDeviceDataUpdateSession = "ddu.close_device_data_update_session";
    /// <summary>
    /// The constant name omits the DeviceDataUpdate wording, yet the value belongs to the ddu
    /// service.
    /// </summary>
    public const string GetKeyId = "ddu.get_key_id";
    public const string GetCurrentDeviceDataUpdateInfo = "ddu.get_current_ddu_info";
    public const string GetDeviceDataUpdateStatus = "ddu.get_ddu_status";

    /// <summary>
    /// The bare service name is kept apart from its two commands, so it is available without a
    /// .subscribe or .unsubscribe suffix.
    /// </summary>
    public const string SubscriptionService = "subscription_service";
    public const string SubscriptionServiceUnsubscribe = "subscription_service.unsubscribe";
    public const string SubscriptionServiceSubscribe = "subscription_service.subscribe";

    public const string EventInfo = "event_info";
}
