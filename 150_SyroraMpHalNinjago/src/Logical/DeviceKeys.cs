/*
 * Holds the string identifiers used to address instrument services and commands, mostly as dotted
 * service.command paths such as session.soft_reset. The class is internal, so even constants
 * marked public are visible only within this assembly. Many reads and writes come in pairs that
 * differ only in an _nvram or _ram suffix, one per memory target.
 */
namespace Syrora.MpHal.Ninjago.Logical
{
    internal static class DeviceKeys
    {
        /// <summary>
        /// These two names carry no service prefix; session.verify_instrument and
        /// session.enter_controlled_state further down are different strings and do not match them.
        /// </summary>
        public const string VerifyInstrumentCommand = "verify_instrument";
        public const string EnterControlledStateCommand = "enter_controlled_state";

        /// <summary>
        /// Set and get for action data each have an NVRAM and a RAM variant.
        /// </summary>
        public const string SopiActionsSetActionDataNvram = "action_data.set_action_data_nvram";
        public const string SopiActionsSetActionDataRam = "action_data.set_action_data_ram";

        public const string SopiActionsGetActionDataNvram = "action_data.get_action_data_nvram";
        public const string SopiActionsGetActionDataRam = "action_data.get_action_data_ram";

        /// <summary>
        /// HIID version is a single get, with no memory target in its name.
        /// </summary>
        public const string SopiHiidGetHiidVersion = "hiid.get_hiid_version";

        /// <summary>
        /// HIID data exists only in NVRAM form, for both set and get.
        /// </summary>
        public const string SopiHiidSetHiidDataNvram = "hiid.set_hiid_data_nvram";
        public const string SopiHiidGetHiidDataNvram = "hiid.get_hiid_data_nvram";

        /// <summary>
        /// The effects service covers scope record selection, effect content and effect state
        /// selection, each with set and get in NVRAM and RAM form, twelve keys in all.
        /// </summary>
        public const string SopiEffectsSetScopeRecordSelectionNvram = "effects.set_scope_record_selection_nvram";
        public const string SopiEffectsSetScopeRecordSelectionRam = "effects.set_scope_record_selection_ram";

        public const string SopiEffectsSetEffectContentNvram = "effects.set_effect_content_nvram";
        public const string SopiEffectsSetEffectContentRam = "effects.set_effect_content_ram";

        public const string SopiEffectsSetEffectStateSelectionNvram = "effects.set_effect_state_selection_nvram";
        public const string SopiEffectsSetEffectStateSelectionRam = "effects.set_effect_state_selection_ram";

        public const string SopiEffectsGetScopeRecordSelectionNvram = "effects.get_scope_record_selection_nvram";
        public const string SopiEffectsGetScopeRecordSelectionRam = "effects.get_scope_record_selection_ram";

        public const string SopiEffectsGetEffectContentNvram = "effects.get_effect_content_nvram";
        public const string SopiEffectsGetEffectContentRam = "effects.get_effect_content_ram";

        public const string SopiEffectsGetEffectStateSelectionNvram = "effects.get_effect_state_selection_nvram";
        public const string SopiEffectsGetEffectStateSelectionRam = "effects.get_effect_state_selection_ram";

        /// <summary>
        /// All action command keys share the action_commands prefix and carry no memory target.
        /// </summary>
        public const string ActionCommandsResetBatteryLifeSpan = "action_commands.reset_battery_life_span";
        public const string ActionCommandsCheckLoggingData     = "action_commands.check_logging_data";

        public const string ActionCommandsSynchronizeBondingList = "action_commands.synchronize_bonding_list";
        public const string ActionCommandsSetMute = "action_commands.set_mute";
        public const string ActionCommandsStopSoundSynthesis = "action_commands.stop_sound_synthesis";
        public const string ActionCommandsAnalyseFeedbackPath = "action_commands.analyse_feedback_path";
        public const string ActionCommandsDemoNotifications = "action_commands.demo_notifications";
        public const string ActionCommandsDemoVisualNotifications = "action_commands.demo_visual_notifications";
        public const string ActionCommandsStartPureTone = "action_commands.start_pure_tone";
        public const string ActionCommandsPlaySideRecognition = "action_commands.play_side_recognition";

        // Insitu Audiometry
        public const string ActionCommandsConfigureInsituAudiometryType = "action_commands.configure_insitu_audiometry_type";
        /// <summary>
        /// Tone frequency and level are configured separately, next to the audiometry type, with
        /// start and stop as their own commands.
        /// </summary>
        public const string ActionCommandsConfigureInsituAudiometryToneFrequency = "action_commands.configure_insitu_audiometry_tone_frequency";
        public const string ActionCommandsConfigureInsituAudiometryToneLevel = "action_commands.configure_insitu_audiometry_tone_level";
        public const string ActionCommandsStartInsituTone = "action_commands.start_insitu_tone";
        public const string ActionCommandsStopInsituTone = "action_commands.stop_insitu_tone";

        // C711-539
        public const string ActionCommandsVolumeUpHiProtocol = "action_commands.volume_up_hi_protocol";
        /// <summary>
        /// Volume up and down are separate commands next to a set-step command and a mute variant.
        /// </summary>
        public const string ActionCommandsVolumeDownHiProtocol = "action_commands.volume_down_hi_protocol";
        public const string ActionCommandsSetMuteMakeAudible = "action_commands.set_mute_make_audible";
        public const string ActionCommandsVolumeSetStep = "action_commands.volume_set_step";

        //C111-528
        public const string ActionCommandsStartSoundGeneric = "action_commands.start_sound_generic";

        /// <summary>
        /// Microphone calibration has a set-to-zero and a modify command.
        /// </summary>
        public const string ActionCommandsSetupMicCalToZero = "action_commands.setup_mic_cal_to_zero";
        public const string ActionCommandsSetupModifyMicCal = "action_commands.setup_modify_mic_cal";
        public const string ActionCommandsDemoSpokenNotifications = "action_commands.demo_spoken_notifications";

        // End User Settings
        internal const string Scope = "scope";
        /// <summary>
        /// Together with Scope, the Id and EusValues constants are bare field names without a dot,
        /// unlike the command paths around them.
        /// </summary>
        internal const string Id = "id";
        internal const string EusValues = "eus_data";

        /// <summary>
        /// End user settings can be read only from NVRAM but written to NVRAM or RAM.
        /// </summary>
        internal const string EndUserSettingsGetEusNvRam = "end_user_settings.get_eus_nvram";
        internal const string EndUserSettingsSetEusNvRam = "end_user_settings.set_eus_nvram";
        internal const string EndUserSettingsSetEusRam = "end_user_settings.set_eus_ram";

        // Dfu Server
        public const string DfuOpenUpdateSession = "dfu_server.open_update_session";
        /// <summary>
        /// Package transfer is split into start, per-chunk send and end commands within the
        /// dfu_server service.
        /// </summary>
        public const string DfuConfirmApplication = "dfu_server.confirm_application";
        public const string DfuBootHi = "dfu_server.boot_hi";
        public const string DfuEstablishDfuSession = "dfu_server.establish_dfu_session";
        public const string DfuStartDfuPackageTransfer = "dfu_server.start_dfu_package_transfer";
        public const string DfuSendDfuPackageChunk = "dfu_server.send_dfu_package_chunk";
        public const string DfuEndDfuPackageTransfer = "dfu_server.end_dfu_package_transfer";
        public const string DfuConfirmDfu = "dfu_server.confirm_dfu";
        public const string DfuCloseUpdateSession = "dfu_server.close_update_session";

        // Sopi session
        public const string EnterControlledState = "session.enter_controlled_state";
        /// <summary>
        /// Controlled state and high-speed programming mode each have an enter and an exit command.
        /// </summary>
        public const string ExitControlledState = "session.exit_controlled_state";
        public const string EnterHighSpeedProgrammingMode = "session.enter_high_speed_programming_mode";
        public const string ExitHighSpeedProgrammingMode = "session.exit_high_speed_programming_mode";
        public const string VerifyInstrumentSopi = "session.verify_instrument";
        public const string SetControlledStateTimeout = "session.set_controlled_state_timeout";
        public const string ChangeProgram = "session.change_program";
        public const string SoftReset = "session.soft_reset";
        /// <summary>
        /// Soft reset and soft hard reset are two distinct session commands.
        /// </summary>
        public const string SoftHardReset = "session.soft_hard_reset";
        public const string EnterShelfMode = "session.enter_shelf_mode";

        /// <summary>
        /// A transaction has start, cancel and commit commands.
        /// </summary>
        public const string SopiSessionStartTransaction = "session.start_transaction";
        public const string SopiSessionCancelTransaction = "session.cancel_transaction";
        public const string SopiSessionCommitTransaction = "session.commit_transaction";

        /// <summary>
        /// Session open and close, and the transaction pipeline pair below, are separate open/close
        /// commands.
        /// </summary>
        public const string SopiSessionOpenSession  = "session.open_session";
        public const string SopiSessionCloseSession = "session.close_session";

        public const string SopiSessionOpenTransactionPipeline = "session.open_transaction_pipeline";
        public const string SopiSessionCloseTransactionPipeline = "session.close_transaction_pipeline";

        /// <summary>
        /// The names parallel the Version, HIID, SSM and AppState keys that DetectInfoDecoder
        /// reads, though nothing in this class ties them together.
        /// </summary>
        public const string DetectInfoGetVersion = "detect_info.get_version";
        public const string DetectInfoGetHiid = "detect_info.get_hiid";
        public const string DetectInfoGetSsmInfo = "detect_info.get_ssm_info";
        public const string DetectInfoGetAppState = "detect_info.get_app_state";
        public const string DetectInfoGetDetectInfo = "detect_info.get_detect_info";
        public const string DetectInfoActivateSideRecognition = "detect_info.activate_side_recognition";

        /// <summary>
        /// Subscribe and unsubscribe belong to subscription_service.
        /// </summary>
        public const string SubscriptionServiceUnsubscribe = "subscription_service.unsubscribe";
        public const string SubscriptionServiceSubscribe = "subscription_service.subscribe";
        /// <summary>
        /// Despite its name, this constant holds the fitting support establish_session path, not a
        /// session path.
        /// </summary>
        public const string EnterControlledStateWithSessionEstablished = "app_commands.fitting_support.establish_session";

        // Fitting support service
        public const string AppCommandsFittingSupportPreActions             = "app_commands.fitting_support.pre_actions";
        /// <summary>
        /// The fitting support group also holds two keys from other services,
        /// action_commands.ssm_info_reanalyze and base.fw.read_file_from_nvram_handling_crc.
        /// </summary>
        public const string AppCommandsFittingPostCommands                  = "app_commands.fitting_support.post_actions";
        public const string ActionCommandsSsmInfoReanalyze                  = "action_commands.ssm_info_reanalyze";
        public const string BaseFwReadFileFromNvramHandlingCrc              = "base.fw.read_file_from_nvram_handling_crc";
        public const string AppCommandsFittingSupportGetStatusEstablishSession     = "app_commands.fitting_support.get_status_establish_session";
        public const string AppCommandsFittingSupportSafetyUnmute                  = "app_commands.fitting_support.safety_unmute";
        public const string AppCommandsFittingSupportVerifyInstrument              = "app_commands.fitting_support.verify_instrument";
        public const string AppCommandsFittingSupportActivateControlVector         = "app_commands.fitting_support.activate_control_vector";
        public const string AppCommandsFittingSupportSoftReset              = "app_commands.fitting_support.soft_reset";
        /// <summary>
        /// This path uses the app. prefix, not app_commands., so it differs from
        /// AppCommandsFittingSupportVerifyInstrument above.
        /// </summary>
        public const string AppFittingSupportVerifyInstrument                      = "app.fitting_support.verify_instrument";
        public const string AppCommandsFittingSupportActivateRegion                = "app_commands.fitting_support.activate_region";
    }
}
