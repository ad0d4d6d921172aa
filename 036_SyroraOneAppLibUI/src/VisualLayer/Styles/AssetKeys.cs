/*
 * Declares a static class of public string constants that map descriptive C# names to lowercase,
 * underscore-separated text values, grouped by name prefix: icon keys first, then illustration
 * keys, then two logo keys. There is no logic, state or required call order; other code reads a
 * value by its qualified name, such as AssetKeys.Icon_Edit. Because every member is const, the
 * compiler copies each value into the code that references it, so the values also work in switch
 * case labels, attribute arguments and optional-parameter defaults.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Styles;

/// <summary>
/// Being static, the class cannot be instantiated or inherited, and const members are implicitly
/// static, so access is always through the type name. nameof(AssetKeys.Icon_Edit) yields the member
/// name "Icon_Edit", not the value "icon_edit", so code that needs the string must read the
/// constant itself. Renaming a member breaks referencing source but leaves already compiled values
/// unchanged. Editing a value is the opposite case: every referencing assembly must be rebuilt to
/// pick it up.
/// </summary>
public static class AssetKeys
{
    /// <summary>
    /// Each Icon_ value starts with "icon_" and continues with the name's words in lowercase,
    /// joined by single underscores, so Icon_AudioToneHigh becomes "icon_audio_tone_high". The
    /// three tone constants differ only in their last segment.
    /// </summary>
    public const string Icon_AudioToneHigh = "icon_audio_tone_high";
    public const string Icon_AudioToneLow = "icon_audio_tone_low";
    public const string Icon_AudioToneMedium = "icon_audio_tone_medium";
    /// <summary>
    /// Four battery constants share the "icon_battery_" stem and differ in one final word. A value
    /// built as "icon_battery_" + "full" equals Icon_BatteryFull, since string equality compares
    /// content.
    /// </summary>
    public const string Icon_BatteryCharging = "icon_battery_charging";
    public const string Icon_BatteryDisconnected = "icon_battery_disconnected";
    public const string Icon_BatteryEmpty = "icon_battery_empty";
    public const string Icon_BatteryFull = "icon_battery_full";
    public const string Icon_BluetoothOn = "icon_bluetooth_on";
    /// <summary>
    /// The three brand values follow the plain pattern, with "logo" as the last segment and no
    /// double underscore.
    /// </summary>
    public const string Icon_BrandAppleLogo = "icon_brand_apple_logo";
    public const string Icon_BrandFacebookLogo = "icon_brand_facebook_logo";
    public const string Icon_BrandGoogleLogo = "icon_brand_google_logo";
    public const string Icon_ChartBar = "icon_chart_bar";
    public const string Icon_Chat = "icon_chat";
    /// <summary>
    /// The four chevron directions and the four triangle directions further down use the same
    /// words: down, left, right and up. A direction word can therefore be combined with either
    /// stem: "icon_chevron_" + "left" matches Icon_ChevronLeft, and "icon_triangle_" + "left"
    /// matches Icon_TriangleLeft.
    /// </summary>
    public const string Icon_ChevronDown = "icon_chevron_down";
    public const string Icon_ChevronLeft = "icon_chevron_left";
    public const string Icon_ChevronRight = "icon_chevron_right";
    public const string Icon_ChevronUp = "icon_chevron_up";
    /// <summary>
    /// Icon_ComplianceCe123 maps to "icon_compliance_ce_123". The digits become their own
    /// underscore-separated segment, even though the name runs them together.
    /// </summary>
    public const string Icon_ComplianceCe = "icon_compliance_ce";
    public const string Icon_ComplianceCe123 = "icon_compliance_ce_123";
    public const string Icon_ComplianceChRep = "icon_compliance_ch_rep";
    public const string Icon_ComplianceLot = "icon_compliance_lot";
    public const string Icon_ComplianceMd = "icon_compliance_md";
    public const string Icon_DeviceExternal = "icon_device_external";
    public const string Icon_DeviceMobilePhone = "icon_device_mobile_phone";
    /// <summary>
    /// Each digit value ends in a single character from 0 to 9, so "icon_digit_" + 7 gives
    /// "icon_digit_7", which equals Icon_Digit7. With Icon_Digit9plus, eleven constants share the
    /// "icon_digit_" stem. The last one's suffix "9plus" is not a digit, so building the value from
    /// an integer reaches only the first ten.
    /// </summary>
    public const string Icon_Digit0 = "icon_digit_0";
    public const string Icon_Digit1 = "icon_digit_1";
    public const string Icon_Digit2 = "icon_digit_2";
    public const string Icon_Digit3 = "icon_digit_3";
    public const string Icon_Digit4 = "icon_digit_4";
    public const string Icon_Digit5 = "icon_digit_5";
    public const string Icon_Digit6 = "icon_digit_6";
    public const string Icon_Digit7 = "icon_digit_7";
    public const string Icon_Digit8 = "icon_digit_8";
    public const string Icon_Digit9 = "icon_digit_9";
    public const string Icon_Digit9plus = "icon_digit_9plus";
    public const string Icon_DownloadFirmwareupdate = "icon_download_firmwareupdate";
    public const string Icon_Edit = "icon_edit";
    public const string Icon_FeatureSpeechbooster = "icon_feature_speechbooster";
    /// <summary>
    /// From here on, some values contain double underscores, and where they fall cannot be
    /// recovered from the PascalCase name. Icon_FindMyHearingAidsMapLocalizationPinLeftError
    /// becomes "icon_find_my_hearing_aids__map__localization__pin__left__error", with double
    /// underscores between groups and single underscores inside "find_my_hearing_aids". When adding
    /// or comparing such a key, copy the string exactly rather than re-deriving it from the name.
    /// </summary>
    public const string Icon_FindMyHearingAidsMapLocalizationPinLeftError = "icon_find_my_hearing_aids__map__localization__pin__left__error";
    public const string Icon_FindMyHearingAidsMapLocalizationPinLeftSuccess = "icon_find_my_hearing_aids__map__localization__pin__left__success";
    public const string Icon_FindMyHearingAidsMapLocalizationPinRightError = "icon_find_my_hearing_aids__map__localization__pin__right__error";
    public const string Icon_FindMyHearingAidsMapLocalizationPinRightSuccess = "icon_find_my_hearing_aids__map__localization__pin__right__success";
    public const string Icon_FlightmodeOn = "icon_flightmode_on";
    /// <summary>
    /// The four chart view switch values differ only in their last two segments: bar_chart or
    /// line_chart, followed by __default or __active. They are not declared in a consistent order:
    /// for the bar chart, __default comes before __active, while for the line chart __active comes
    /// first. Position in the class has no effect on any value.
    /// </summary>
    public const string Icon_HearingFitnessChartViewSwitchBarChartDefault = "icon_hearing_fitness__chart_view_switch__bar_chart__default";
    public const string Icon_HearingFitnessChartViewSwitchBarChartActive = "icon_hearing_fitness__chart_view_switch__bar_chart__active";
    public const string Icon_HearingFitnessChartViewSwitchLineChartActive = "icon_hearing_fitness__chart_view_switch__line_chart__active";
    public const string Icon_HearingFitnessChartViewSwitchLineChartDefault = "icon_hearing_fitness__chart_view_switch__line_chart__default";
    /// <summary>
    /// The day view and week view legend keys share their endings. Replacing "__day_view__" with
    /// "__week_view__" in any of the three day view values gives a week view value declared below.
    /// The week view set has three further endings with no day view counterpart.
    /// </summary>
    public const string Icon_HearingFitnessDayViewChartLegendApproximateWearingTime = "icon_hearing_fitness__day_view__chart_legend__approximate_wearing_time";
    public const string Icon_HearingFitnessDayViewChartLegendDailyGoalAchieved = "icon_hearing_fitness__day_view__chart_legend__daily_goal__achieved";
    public const string Icon_HearingFitnessDayViewChartLegendDailyGoalNotAchieved = "icon_hearing_fitness__day_view__chart_legend__daily_goal__not_achieved";
    public const string Icon_HearingFitnessWeekViewChartLegendApproximateWearingTime = "icon_hearing_fitness__week_view__chart_legend__approximate_wearing_time";
    public const string Icon_HearingFitnessWeekViewChartLegendDailyGoalAchieved = "icon_hearing_fitness__week_view__chart_legend__daily_goal__achieved";
    public const string Icon_HearingFitnessWeekViewChartLegendDailyGoalNotAchieved = "icon_hearing_fitness__week_view__chart_legend__daily_goal__not_achieved";
    /// <summary>
    /// The achieved and not achieved keys just above put a double underscore before the state word.
    /// This value instead joins "daily_goal_guideline" with single underscores, so a substring test
    /// for "__daily_goal__" matches those keys but not this one.
    /// </summary>
    public const string Icon_HearingFitnessWeekViewChartLegendDailyGoalGuideline = "icon_hearing_fitness__week_view__chart_legend__daily_goal_guideline";
    public const string Icon_HearingFitnessWeekViewChartLegendWearingTime = "icon_hearing_fitness__week_view__chart_legend__wearing_time";
    public const string Icon_HearingFitnessWeekViewChartLegendWearingTimeRange = "icon_hearing_fitness__week_view__chart_legend__wearing_time_range";
    /// <summary>
    /// These three keys share the "icon_hearingaid_" stem, with no underscore inside "hearingaid".
    /// The illustration keys below spell the same words as "hearing_aids", with an underscore and a
    /// plural, so the two families cannot be built from one shared stem.
    /// </summary>
    public const string Icon_HearingaidBoth = "icon_hearingaid_both";
    public const string Icon_HearingaidLeft = "icon_hearingaid_left";
    public const string Icon_HearingaidRight = "icon_hearingaid_right";
    public const string Icon_Help = "icon_help";
    public const string Icon_HelpCircle = "icon_help_circle";
    /// <summary>
    /// Icon_IconPlaceholder keeps both words in its value, giving "icon_icon_placeholder": the
    /// prefix is followed by a repeated "icon" segment. The illustration placeholder keys near the
    /// end of the class use "__default" and "__error" endings instead.
    /// </summary>
    public const string Icon_IconPlaceholder = "icon_icon_placeholder";
    public const string Icon_InfoCircle = "icon_info_circle";
    public const string Icon_InfoDefault = "icon_info_default";
    public const string Icon_InfoOutlined = "icon_info_outlined";
    public const string Icon_Loading = "icon_loading";
    public const string Icon_LoadingSpinner = "icon_loading_spinner";
    public const string Icon_ManufacturingInfo = "icon_manufacturing_info";
    public const string Icon_ManufacturingInstructions = "icon_manufacturing_instructions";
    public const string Icon_MapCentre = "icon_map_centre";
    public const string Icon_MessageSend = "icon_message_send";
    public const string Icon_MicrophoneMuted = "icon_microphone_muted";
    public const string Icon_MicrophoneOn = "icon_microphone_on";
    /// <summary>
    /// The navigation values share "icon_navigation_". The plain "icon_navigation_menu" value is a
    /// leading substring of the kebab and meatballs values, so a StartsWith test on it also matches
    /// those two.
    /// </summary>
    public const string Icon_NavigationBottomnavHearingAids = "icon_navigation_bottomnav_hearing_aids";
    public const string Icon_NavigationBottomnavSound = "icon_navigation_bottomnav_sound";
    public const string Icon_NavigationClose = "icon_navigation_close";
    public const string Icon_NavigationExternalLink = "icon_navigation_external_link";
    public const string Icon_NavigationMenu = "icon_navigation_menu";
    public const string Icon_NavigationMenuKebab = "icon_navigation_menu_kebab";
    public const string Icon_NavigationMenuMeatballs = "icon_navigation_menu_meatballs";
    public const string Icon_NavigationSearch = "icon_navigation_search";
    public const string Icon_Notification = "icon_notification";
    public const string Icon_NotificationAndroidSmallAppicon = "icon_notification_android_small_appicon";
    public const string Icon_NotificationAndroidSmallMicrophoneOn = "icon_notification_android_small_microphone_on";
    public const string Icon_Padlock = "icon_padlock";
    public const string Icon_PasswordHidden = "icon_password_hidden";
    public const string Icon_PasswordVisible = "icon_password_visible";
    public const string Icon_QrCode = "icon_qr_code";
    public const string Icon_Reset = "icon_reset";
    /// <summary>
    /// Service values run words together without underscores, as in "findmyhearingaids" and
    /// "hearingfitness". The find-my-hearing-aids and hearing fitness keys above split those words,
    /// so an exact string comparison between the two spellings fails.
    /// </summary>
    public const string Icon_ServiceAuracast = "icon_service_auracast";
    public const string Icon_ServiceFindmyhearingaids = "icon_service_findmyhearingaids";
    public const string Icon_ServiceHearingfitness = "icon_service_hearingfitness";
    public const string Icon_ServiceHearingfitnessGoalAchieved = "icon_service_hearingfitness_goal_achieved";
    public const string Icon_ServiceRemotecare = "icon_service_remotecare";
    public const string Icon_Settings = "icon_settings";
    public const string Icon_SoundEqualiser = "icon_sound_equaliser";
    /// <summary>
    /// The base value on the next line is a leading substring of the five pulsation variants after
    /// it, each of which adds one word after a single underscore. No other value in the class
    /// starts with it.
    /// </summary>
    public const string Icon_SoundPulsation = "icon_sound_pulsation";
    public const string Icon_SoundPulsationBoosted = "icon_sound_pulsation_boosted";
    public const string Icon_SoundPulsationMild = "icon_sound_pulsation_mild";
    public const string Icon_SoundPulsationOff = "icon_sound_pulsation_off";
    public const string Icon_SoundPulsationSpirited = "icon_sound_pulsation_spirited";
    public const string Icon_SoundPulsationTranquil = "icon_sound_pulsation_tranquil";
    public const string Icon_StreamingEqualiser = "icon_streaming_equaliser";
    /// <summary>
    /// Streaming source values put the variant after a double underscore. Connectclip,
    /// mobiledevice, tinnitus and tvadapter each have both __animated and __default, while generic
    /// has only __default. Swapping "__default" for "__animated" therefore yields a declared value
    /// for four of the five sources.
    /// </summary>
    public const string Icon_StreamingSourceConnectclipAnimated = "icon_streaming_source_connectclip__animated";
    public const string Icon_StreamingSourceConnectclipDefault = "icon_streaming_source_connectclip__default";
    public const string Icon_StreamingSourceGenericDefault = "icon_streaming_source_generic__default";
    public const string Icon_StreamingSourceMobiledeviceAnimated = "icon_streaming_source_mobiledevice__animated";
    public const string Icon_StreamingSourceMobiledeviceDefault = "icon_streaming_source_mobiledevice__default";
    public const string Icon_StreamingSourceTinnitusAnimated = "icon_streaming_source_tinnitus__animated";
    public const string Icon_StreamingSourceTinnitusDefault = "icon_streaming_source_tinnitus__default";
    public const string Icon_StreamingSourceTvadapterAnimated = "icon_streaming_source_tvadapter__animated";
    public const string Icon_StreamingSourceTvadapterDefault = "icon_streaming_source_tvadapter__default";
    public const string Icon_Success = "icon_success";
    public const string Icon_SuccessCircle = "icon_success_circle";
    public const string Icon_TextSymbolAt = "icon_text_symbol_at";
    public const string Icon_Time = "icon_time";
    public const string Icon_ToggleOff = "icon_toggle_off";
    public const string Icon_TriangleDown = "icon_triangle_down";
    public const string Icon_TriangleLeft = "icon_triangle_left";
    public const string Icon_TriangleRight = "icon_triangle_right";
    public const string Icon_TriangleUp = "icon_triangle_up";
    public const string Icon_UserProfile = "icon_user_profile";
    public const string Icon_VideoOff = "icon_video_off";
    public const string Icon_VideoOn = "icon_video_on";
    public const string Icon_VolumeDown = "icon_volume_down";
    public const string Icon_VolumeMuted = "icon_volume_muted";
    public const string Icon_VolumeSliderBoth = "icon_volume_slider_both";
    public const string Icon_VolumeSliderUnmarged = "icon_volume_slider_unmarged";
    public const string Icon_VolumeUp = "icon_volume_up";
    public const string Icon_WarningErrorCircle = "icon_warning_error_circle";
    /// <summary>
    /// The two outlined warning keys differ only in the segment after the double underscore:
    /// "__bold" versus "__regular". The circle and hazard keys around them use single underscores
    /// only.
    /// </summary>
    public const string Icon_WarningErrorOutlinedBold = "icon_warning_error_outlined__bold";
    public const string Icon_WarningErrorOutlinedRegular = "icon_warning_error_outlined__regular";
    public const string Icon_WarningHazard = "icon_warning_hazard";
    /// <summary>
    /// Each Illustration_ value starts with "illustration_", written out in full. The rest follows
    /// the same lowercase rule as the icon keys: Illustration_AccountMyProfileDelete gives
    /// "illustration_account_my_profile_delete".
    /// </summary>
    public const string Illustration_AccountMyProfileDelete = "illustration_account_my_profile_delete";
    /// <summary>
    /// In this group the first double underscore comes right after "bluetooth", not before a final
    /// variant; "illustration_bluetooth__off_devices_external" keeps "off_devices_external" in
    /// single underscores. The connecting, signal and symbol keys below use a single underscore
    /// after "bluetooth", so the group's longest common stem is "illustration_bluetooth_".
    /// </summary>
    public const string Illustration_BluetoothOffDevicesExternal = "illustration_bluetooth__off_devices_external";
    public const string Illustration_BluetoothOffDevicesMobile = "illustration_bluetooth__off_devices_mobile";
    public const string Illustration_BluetoothOnDevicesExternalUnpaired = "illustration_bluetooth__on_devices_external_unpaired";
    public const string Illustration_BluetoothOnHearingAidsBothDefault = "illustration_bluetooth__on_hearing_aids_both__default";
    public const string Illustration_BluetoothOnHearingAidsBothError = "illustration_bluetooth__on_hearing_aids_both__error";
    public const string Illustration_BluetoothOnHearingAidsLeft = "illustration_bluetooth__on_hearing_aids_left";
    public const string Illustration_BluetoothOnHearingAidsRight = "illustration_bluetooth__on_hearing_aids_right";
    public const string Illustration_BluetoothConnecting = "illustration_bluetooth_connecting";
    public const string Illustration_BluetoothSignal = "illustration_bluetooth_signal";
    public const string Illustration_BluetoothSymbolDefault = "illustration_bluetooth_symbol__default";
    public const string Illustration_BluetoothSymbolError = "illustration_bluetooth_symbol__error";
    /// <summary>
    /// The connecting tvadapter values end in "__input" or "__output". The plug part before that
    /// ending, such as "rca_scart", matches the ending of an Illustration_PlugType value near the
    /// end. So both "illustration_plug_type_" + "rca_scart" and
    /// "illustration_connecting_tvadapter_" + "rca_scart" + "__output" name declared constants.
    /// </summary>
    public const string Illustration_ConnectingTvadapterMiniJackInput = "illustration_connecting_tvadapter_mini_jack__input";
    public const string Illustration_ConnectingTvadapterMiniJackOutput = "illustration_connecting_tvadapter_mini_jack__output";
    public const string Illustration_ConnectingTvadapterRcaOutput = "illustration_connecting_tvadapter_rca__output";
    public const string Illustration_ConnectingTvadapterRcaMiniJackOutput = "illustration_connecting_tvadapter_rca_mini_jack__output";
    public const string Illustration_ConnectingTvadapterRcaScartOutput = "illustration_connecting_tvadapter_rca_scart__output";
    public const string Illustration_ConnectingTvadapterScartOutput = "illustration_connecting_tvadapter_scart__output";
    public const string Illustration_ConnectingTvadapterToslinkInput = "illustration_connecting_tvadapter_toslink__input";
    public const string Illustration_ConnectingTvadapterToslinkOutput = "illustration_connecting_tvadapter_toslink__output";
    /// <summary>
    /// The connectivity values each end in a double-underscore segment. The two wifi keys below use
    /// different endings, so no single stem plus a shared ending produces both.
    /// </summary>
    public const string Illustration_ConnectivityAirPlayIos = "illustration_connectivity_air_play__ios";
    public const string Illustration_ConnectivityBluetoothSettignsIos = "illustration_connectivity_bluetooth_settigns__ios";
    public const string Illustration_ConnectivityBluetoothSettingsAndroid = "illustration_connectivity_bluetooth_settings__android";
    public const string Illustration_ConnectivitySelectYourHasIos = "illustration_connectivity_select_your_has__ios";
    public const string Illustration_ConnectivityWifiTurnOffAndroid = "illustration_connectivity_wifi_turn_off__android";
    public const string Illustration_ConnectivityWifiTurnOffIphonex = "illustration_connectivity_wifi_turn_off__iphonex";
    public const string Illustration_DeviceCamera = "illustration_device_camera";
    public const string Illustration_DownloadGeneral = "illustration_download_general";
    /// <summary>
    /// The two download mobile app keys share "illustration_download_mobile_app__" and differ only
    /// in the final word.
    /// </summary>
    public const string Illustration_DownloadMobileAppBeta = "illustration_download_mobile_app__beta";
    public const string Illustration_DownloadMobileAppProduction = "illustration_download_mobile_app__production";
    public const string Illustration_FeatureAuracast = "illustration_feature_auracast";
    public const string Illustration_FeatureAuracastError = "illustration_feature_auracast_error";
    public const string Illustration_FeatureHearingFitness = "illustration_feature_hearing_fitness";
    public const string Illustration_FeatureHearingFitnessSpeechActivity = "illustration_feature_hearing_fitness_speech_activity";
    public const string Illustration_FeatureHearingHealth = "illustration_feature_hearing_health";
    public const string Illustration_FeatureTrackYourHabits = "illustration_feature_track_your_habits";
    public const string Illustration_FeatureWearingTimeGoalReached = "illustration_feature_wearing_time_goal_reached";
    public const string Illustration_FeatureWearingTimeProgressStatus = "illustration_feature_wearing_time_progress_status";
    public const string Illustration_FeatureWeeklyProgress = "illustration_feature_weekly_progress";
    /// <summary>
    /// Most hearing aid illustration values pair a left or right segment with a state after a
    /// double underscore: charged, charging, default or failed. Illustration_HearingAidRestart uses
    /// the singular "hearing_aid", so it does not share the "illustration_hearing_aids_" stem of
    /// the others.
    /// </summary>
    public const string Illustration_HearingAidRestart = "illustration_hearing_aid__restart";
    public const string Illustration_HearingAidsDoubleTapFinger = "illustration_hearing_aids_double_tap__finger";
    public const string Illustration_HearingAidsLeftCharged = "illustration_hearing_aids_left__charged";
    public const string Illustration_HearingAidsLeftCharging = "illustration_hearing_aids_left__charging";
    public const string Illustration_HearingAidsLeftDefault = "illustration_hearing_aids_left__default";
    public const string Illustration_HearingAidsLeftFailed = "illustration_hearing_aids_left__failed";
    public const string Illustration_HearingAidsLeftPressButtonArrow = "illustration_hearing_aids_left_press_button__arrow";
    public const string Illustration_HearingAidsRightCharging = "illustration_hearing_aids_right__charging";
    public const string Illustration_HearingAidsRightDefault = "illustration_hearing_aids_right__default";
    public const string Illustration_HearingAidsRightFailed = "illustration_hearing_aids_right__failed";
    public const string Illustration_HearingCare = "illustration_hearing_care";
    public const string Illustration_InternetConnectionFailed = "illustration_internet_connection__failed";
    public const string Illustration_LocationGlobe = "illustration_location_globe";
    public const string Illustration_LocationPin = "illustration_location_pin";
    public const string Illustration_LocationPinFailed = "illustration_location_pin__failed";
    public const string Illustration_MaintenanceBatteryKeepItClean = "illustration_maintenance_battery_keep_it_clean";
    public const string Illustration_MaintenanceBatteryLetItBreathe = "illustration_maintenance_battery_let_it_breathe";
    public const string Illustration_MaintenanceBatteryOpenTheDrawerForNight = "illustration_maintenance_battery_open_the_drawer_for_night";
    public const string Illustration_MaintenanceHearingAidsAvoidHumidity = "illustration_maintenance_hearing_aids_avoid_humidity";
    public const string Illustration_MaintenanceTvaConnection = "illustration_maintenance_tva_connection";
    /// <summary>
    /// The twelve wax filter values end in an unpadded number from 1 to 12 and are declared in
    /// string order: 1, 10, 11, 12, then 2 through 9. Concatenating
    /// "illustration_maintenance_wax_filter_" with n gives a declared value for each n from 1 to
    /// 12; for example, n = 10 gives Illustration_MaintenanceWaxFilter10. For n = 0 or n = 13 the
    /// result matches no constant here.
    /// </summary>
    public const string Illustration_MaintenanceWaxFilter1 = "illustration_maintenance_wax_filter_1";
    public const string Illustration_MaintenanceWaxFilter10 = "illustration_maintenance_wax_filter_10";
    public const string Illustration_MaintenanceWaxFilter11 = "illustration_maintenance_wax_filter_11";
    public const string Illustration_MaintenanceWaxFilter12 = "illustration_maintenance_wax_filter_12";
    public const string Illustration_MaintenanceWaxFilter2 = "illustration_maintenance_wax_filter_2";
    public const string Illustration_MaintenanceWaxFilter3 = "illustration_maintenance_wax_filter_3";
    public const string Illustration_MaintenanceWaxFilter4 = "illustration_maintenance_wax_filter_4";
    public const string Illustration_MaintenanceWaxFilter5 = "illustration_maintenance_wax_filter_5";
    public const string Illustration_MaintenanceWaxFilter6 = "illustration_maintenance_wax_filter_6";
    public const string Illustration_MaintenanceWaxFilter7 = "illustration_maintenance_wax_filter_7";
    public const string Illustration_MaintenanceWaxFilter8 = "illustration_maintenance_wax_filter_8";
    public const string Illustration_MaintenanceWaxFilter9 = "illustration_maintenance_wax_filter_9";
    /// <summary>
    /// Each notification value adds a kind word and a subject, such as "alert_critical" or
    /// "success_thumb", after the "illustration_notification_" stem, using single underscores
    /// throughout.
    /// </summary>
    public const string Illustration_NotificationAlertCritical = "illustration_notification_alert_critical";
    public const string Illustration_NotificationInfoNoResults = "illustration_notification_info_no_results";
    public const string Illustration_NotificationMessageBell = "illustration_notification_message_bell";
    public const string Illustration_NotificationMessageEmail = "illustration_notification_message_email";
    public const string Illustration_NotificationSuccessHandshake = "illustration_notification_success_handshake";
    public const string Illustration_NotificationSuccessThumb = "illustration_notification_success_thumb";
    /// <summary>
    /// The placeholder pair follows the double-underscore convention, with "__default" and
    /// "__error" endings.
    /// </summary>
    public const string Illustration_PlaceholderDefault = "illustration_placeholder__default";
    public const string Illustration_PlaceholderError = "illustration_placeholder__error";
    public const string Illustration_PlugTypeMiniJack = "illustration_plug_type_mini_jack";
    public const string Illustration_PlugTypeRca = "illustration_plug_type_rca";
    public const string Illustration_PlugTypeRcaScart = "illustration_plug_type_rca_scart";
    public const string Illustration_PlugTypeToslink = "illustration_plug_type_toslink";
    /// <summary>
    /// The two restart device keys share "illustration_restart_device__" and differ only in the
    /// last segment.
    /// </summary>
    public const string Illustration_RestartDeviceAndroid = "illustration_restart_device__android";
    public const string Illustration_RestartDeviceIos = "illustration_restart_device__ios";
    public const string Illustration_TimeCountdown = "illustration_time_countdown";
    /// <summary>
    /// All four keys with the "illustration_wfu_update_" stem end in "__failed". Three of them
    /// place ha_both, ha_left or ha_right before that ending, so building one from a side word
    /// means inserting "ha_" + side between the stem and "__failed".
    /// </summary>
    public const string Illustration_WfuUpdateHaBothFailed = "illustration_wfu_update_ha_both__failed";
    public const string Illustration_WfuUpdateHaLeftFailed = "illustration_wfu_update_ha_left__failed";
    public const string Illustration_WfuUpdateHaRightFailed = "illustration_wfu_update_ha_right__failed";
    public const string Illustration_WfuUpdateSoftwareDownloadFailed = "illustration_wfu_update_software_download__failed";
    /// <summary>
    /// Logo's value is just "logo", with no further segment. That string is a leading substring of
    /// the value on the next line, so StartsWith("logo") selects exactly these two constants and no
    /// icon or illustration value.
    /// </summary>
    public const string Logo = "logo";
    /// <summary>
    /// This is the only value with the "logo_" stem, and it follows the same lowercase,
    /// single-underscore rule. The icon and illustration keys for the same feature word sit under
    /// their own prefixes above.
    /// </summary>
    public const string Logo_Auracast = "logo_auracast";
}
