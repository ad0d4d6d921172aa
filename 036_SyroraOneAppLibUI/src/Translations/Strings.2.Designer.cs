namespace Syrora.OneApp.Lib.UI.Translations {
    public partial class Strings {
        
        public static string Common_NotNow {
            get {
                return ResourceManager.GetString("Common_NotNow", resourceCulture);
            }
        }
        
        public static string Common_Notifications {
            get {
                return ResourceManager.GetString("Common_Notifications", resourceCulture);
            }
        }
        
        public static string Common_Ok {
            get {
                return ResourceManager.GetString("Common_Ok", resourceCulture);
            }
        }
        
        public static string Common_OpenSettings {
            get {
                return ResourceManager.GetString("Common_OpenSettings", resourceCulture);
            }
        }
        
        public static string Common_Pair {
            get {
                return ResourceManager.GetString("Common_Pair", resourceCulture);
            }
        }
        
        public static string Common_PairLater {
            get {
                return ResourceManager.GetString("Common_PairLater", resourceCulture);
            }
        }
        
        public static string Common_PairYourHearingAids {
            get {
                return ResourceManager.GetString("Common_PairYourHearingAids", resourceCulture);
            }
        }
        
        public static string Common_PairingInstruction_GoToAccessibilitySection {
            get {
                return ResourceManager.GetString("Common_PairingInstruction_GoToAccessibilitySection", resourceCulture);
            }
        }
        
        public static string Common_PairingInstruction_ReturnToApp {
            get {
                return ResourceManager.GetString("Common_PairingInstruction_ReturnToApp", resourceCulture);
            }
        }
        
        public static string Common_PairingInstruction_SelectHearingAids {
            get {
                return ResourceManager.GetString("Common_PairingInstruction_SelectHearingAids", resourceCulture);
            }
        }
        
        public static string Common_PairingInstruction_TapHearingDevicesSection {
            get {
                return ResourceManager.GetString("Common_PairingInstruction_TapHearingDevicesSection", resourceCulture);
            }
        }
        
        public static string Common_PairingInstruction_TapOpenSettings {
            get {
                return ResourceManager.GetString("Common_PairingInstruction_TapOpenSettings", resourceCulture);
            }
        }
        
        public static string Common_PairingInstruction_TapPair {
            get {
                return ResourceManager.GetString("Common_PairingInstruction_TapPair", resourceCulture);
            }
        }
        
        public static string Common_PrivacyNotice {
            get {
                return ResourceManager.GetString("Common_PrivacyNotice", resourceCulture);
            }
        }
        
        public static string Common_RemoteAssistance {
            get {
                return ResourceManager.GetString("Common_RemoteAssistance", resourceCulture);
            }
        }
        
        public static string Common_ReturnToTheApp {
            get {
                return ResourceManager.GetString("Common_ReturnToTheApp", resourceCulture);
            }
        }
        
        public static string Common_Right {
            get {
                return ResourceManager.GetString("Common_Right", resourceCulture);
            }
        }
        
        public static string Common_RightHearingAidMark {
            get {
                return ResourceManager.GetString("Common_RightHearingAidMark", resourceCulture);
            }
        }
        
        public static string Common_SaturdayShortestAbbrev {
            get {
                return ResourceManager.GetString("Common_SaturdayShortestAbbrev", resourceCulture);
            }
        }
        
        public static string Common_Save {
            get {
                return ResourceManager.GetString("Common_Save", resourceCulture);
            }
        }
        
        public static string Common_Select {
            get {
                return ResourceManager.GetString("Common_Select", resourceCulture);
            }
        }
        
        public static string Common_Skip {
            get {
                return ResourceManager.GetString("Common_Skip", resourceCulture);
            }
        }
        
        public static string Common_SomethingWentWrong {
            get {
                return ResourceManager.GetString("Common_SomethingWentWrong", resourceCulture);
            }
        }
        
        public static string Common_StartHere {
            get {
                return ResourceManager.GetString("Common_StartHere", resourceCulture);
            }
        }
        
        public static string Common_SundayShortestAbbrev {
            get {
                return ResourceManager.GetString("Common_SundayShortestAbbrev", resourceCulture);
            }
        }
        
        public static string Common_ThursdayShortestAbbrev {
            get {
                return ResourceManager.GetString("Common_ThursdayShortestAbbrev", resourceCulture);
            }
        }
        
        public static string Common_Troubleshooting {
            get {
                return ResourceManager.GetString("Common_Troubleshooting", resourceCulture);
            }
        }
        
        public static string Common_TryAgain {
            get {
                return ResourceManager.GetString("Common_TryAgain", resourceCulture);
            }
        }
        
        public static string Common_TuesdayShortestAbbrev {
            get {
                return ResourceManager.GetString("Common_TuesdayShortestAbbrev", resourceCulture);
            }
        }
        
        public static string Common_TurnBluetoothOnView_BulletedListFirstRowNoSafeAreaText {
            get {
                return ResourceManager.GetString("Common_TurnBluetoothOnView_BulletedListFirstRowNoSafeAreaText", resourceCulture);
            }
        }
        
        public static string Common_TurnBluetoothOnView_BulletedListSecondRowText {
            get {
                return ResourceManager.GetString("Common_TurnBluetoothOnView_BulletedListSecondRowText", resourceCulture);
            }
        }
        
        public static string Common_TurnBluetoothOn_DescriptionText {
            get {
                return ResourceManager.GetString("Common_TurnBluetoothOn_DescriptionText", resourceCulture);
            }
        }
        
        public static string Common_TurnBluetoothOn_PrimaryButtonText {
            get {
                return ResourceManager.GetString("Common_TurnBluetoothOn_PrimaryButtonText", resourceCulture);
            }
        }
        
        public static string Common_TurnBluetoothOn_ScreenHeaderText {
            get {
                return ResourceManager.GetString("Common_TurnBluetoothOn_ScreenHeaderText", resourceCulture);
            }
        }
        
        public static string Common_UpdateApp {
            get {
                return ResourceManager.GetString("Common_UpdateApp", resourceCulture);
            }
        }
        
        public static string Common_UpdateFailed_AllFailedDuringApply {
            get {
                return ResourceManager.GetString("Common_UpdateFailed_AllFailedDuringApply", resourceCulture);
            }
        }
        
        public static string Common_UpdateFailed_LeftHiFailed {
            get {
                return ResourceManager.GetString("Common_UpdateFailed_LeftHiFailed", resourceCulture);
            }
        }
        
        public static string Common_UpdateFailed_Paragraph {
            get {
                return ResourceManager.GetString("Common_UpdateFailed_Paragraph", resourceCulture);
            }
        }
        
        public static string Common_UpdateFailed_RightHiFailed {
            get {
                return ResourceManager.GetString("Common_UpdateFailed_RightHiFailed", resourceCulture);
            }
        }
        
        public static string Common_UpdateYourApp {
            get {
                return ResourceManager.GetString("Common_UpdateYourApp", resourceCulture);
            }
        }
        
        public static string Common_WednesdayShortestAbbrev {
            get {
                return ResourceManager.GetString("Common_WednesdayShortestAbbrev", resourceCulture);
            }
        }
        
        public static string Common_WeekAbbrev {
            get {
                return ResourceManager.GetString("Common_WeekAbbrev", resourceCulture);
            }
        }
        
        public static string Common_YearAbbrev {
            get {
                return ResourceManager.GetString("Common_YearAbbrev", resourceCulture);
            }
        }
        
        public static string Common_Yes {
            get {
                return ResourceManager.GetString("Common_Yes", resourceCulture);
            }
        }
        
        public static string Equaliser_High {
            get {
                return ResourceManager.GetString("Equaliser_High", resourceCulture);
            }
        }
        
        public static string Equaliser_Low {
            get {
                return ResourceManager.GetString("Equaliser_Low", resourceCulture);
            }
        }
        
        public static string Equaliser_Mid {
            get {
                return ResourceManager.GetString("Equaliser_Mid", resourceCulture);
            }
        }
        
        public static string Equaliser_ValueFormat {
            get {
                return ResourceManager.GetString("Equaliser_ValueFormat", resourceCulture);
            }
        }
        
        public static string ForegroundService_Notification_Name {
            get {
                return ResourceManager.GetString("ForegroundService_Notification_Name", resourceCulture);
            }
        }
        
        public static string HearingAids_ChooseWhenYouWantToGetBatteryNotifications {
            get {
                return ResourceManager.GetString("HearingAids_ChooseWhenYouWantToGetBatteryNotifications", resourceCulture);
            }
        }
        
        public static string HearingAids_Common_BatteryNotificationSettings {
            get {
                return ResourceManager.GetString("HearingAids_Common_BatteryNotificationSettings", resourceCulture);
            }
        }
        
        public static string HearingAids_Common_FindMyHearingAids {
            get {
                return ResourceManager.GetString("HearingAids_Common_FindMyHearingAids", resourceCulture);
            }
        }
        
        public static string HearingAids_Common_HearingAidDetails {
            get {
                return ResourceManager.GetString("HearingAids_Common_HearingAidDetails", resourceCulture);
            }
        }
        
        public static string HearingAids_Common_HearingAidSettings {
            get {
                return ResourceManager.GetString("HearingAids_Common_HearingAidSettings", resourceCulture);
            }
        }
        
        public static string HearingAids_Common_HearingAidsTitle {
            get {
                return ResourceManager.GetString("HearingAids_Common_HearingAidsTitle", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAidsUnpairedHi_Description {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAidsUnpairedHi_Description", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_Disconnected {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_Disconnected", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_Far {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_Far", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LastSeen {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LastSeen", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_FirstSection_Body {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_FirstSection_Body", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_FirstSection_BulletPoint_1 {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_FirstSection_BulletPoint_1", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_FirstSection_BulletPoint_2 {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_FirstSection_BulletPoint_2", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_FirstSection_Title {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_FirstSection_Title", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_SecondSection_Body {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_SecondSection_Body", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_SecondSection_BulletPoint_1 {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_SecondSection_BulletPoint_1", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_SecondSection_BulletPoint_2 {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_SecondSection_BulletPoint_2", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_SecondSection_Precise {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_SecondSection_Precise", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_LearnMore_SecondSection_Title {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_LearnMore_SecondSection_Title", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_Near {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_Near", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_NowLabel {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_NowLabel", resourceCulture);
            }
        }
        
        public static string HearingAids_FindMyHearingAids_VeryNear {
            get {
                return ResourceManager.GetString("HearingAids_FindMyHearingAids_VeryNear", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidSettings_DoubleTapToggleDescription {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidSettings_DoubleTapToggleDescription", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidSettings_DoubleTapToggleTitle {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidSettings_DoubleTapToggleTitle", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsDetails_HiFirmwareLabel {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsDetails_HiFirmwareLabel", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsDetails_HiModelLabel {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsDetails_HiModelLabel", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsDetails_HiSerialNumberLabel {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsDetails_HiSerialNumberLabel", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsInfoView_TimeRemaining {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsInfoView_TimeRemaining", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_BatteryLevel {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_BatteryLevel", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_FindMyHearingAidsDescription {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_FindMyHearingAidsDescription", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_HearingAidUpdatesAfterUpdateFailed {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_HearingAidUpdatesAfterUpdateFailed", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_HearingAidUpdatesUpToDate {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_HearingAidUpdatesUpToDate", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_HearingAidUpdatesUpdateAvailable {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_HearingAidUpdatesUpdateAvailable", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_HiCharging {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_HiCharging", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_HiDisconnected {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_HiDisconnected", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_HiFullyCharged {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_HiFullyCharged", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_NoDataFromHearingAids {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_NoDataFromHearingAids", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_PairInstrumentsToSeeBattery {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_PairInstrumentsToSeeBattery", resourceCulture);
            }
        }
        
        public static string HearingAids_HearingAidsOverview_PairNewHearingAids {
            get {
                return ResourceManager.GetString("HearingAids_HearingAidsOverview_PairNewHearingAids", resourceCulture);
            }
        }
        
        public static string HearingAids_PairNewHearingAids_Button {
            get {
                return ResourceManager.GetString("HearingAids_PairNewHearingAids_Button", resourceCulture);
            }
        }
        
        public static string HearingAids_PairNewHearingAids_Instruction {
            get {
                return ResourceManager.GetString("HearingAids_PairNewHearingAids_Instruction", resourceCulture);
            }
        }
        
        public static string HearingAids_PairNewHearingAids_Title {
            get {
                return ResourceManager.GetString("HearingAids_PairNewHearingAids_Title", resourceCulture);
            }
        }
        
        public static string HearingAids_PhoneNotifications {
            get {
                return ResourceManager.GetString("HearingAids_PhoneNotifications", resourceCulture);
            }
        }
        
        public static string HearingAids_UnpairedHearingAidsBatteryNotification_Description {
            get {
                return ResourceManager.GetString("HearingAids_UnpairedHearingAidsBatteryNotification_Description", resourceCulture);
            }
        }
        
        public static string HearingAids_UnpairedHearingAids_Description {
            get {
                return ResourceManager.GetString("HearingAids_UnpairedHearingAids_Description", resourceCulture);
            }
        }
        
        public static string HearingAids_UnpairedHearingAids_GoToBluetoothSettings {
            get {
                return ResourceManager.GetString("HearingAids_UnpairedHearingAids_GoToBluetoothSettings", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_AprilAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_AprilAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_AugustAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_AugustAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_DecemberAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_DecemberAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_FebruaryAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_FebruaryAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_JanuaryAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_JanuaryAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_JulyAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_JulyAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_JuneAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_JuneAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_MarchAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_MarchAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_MayAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_MayAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_NovemberAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_NovemberAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_OctoberAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_OctoberAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Chart_SeptemberAbbreviation {
            get {
                return ResourceManager.GetString("HearingFitness_Chart_SeptemberAbbreviation", resourceCulture);
            }
        }
        
        public static string HearingFitness_Common_DataNotLinked {
            get {
                return ResourceManager.GetString("HearingFitness_Common_DataNotLinked", resourceCulture);
            }
        }
        
        public static string HearingFitness_Common_HearingFitnessTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Common_HearingFitnessTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Common_WearingTimeTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Common_WearingTimeTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_ConnectHis_Paragraph1 {
            get {
                return ResourceManager.GetString("HearingFitness_ConnectHis_Paragraph1", resourceCulture);
            }
        }
        
        public static string HearingFitness_ConnectHis_Title {
            get {
                return ResourceManager.GetString("HearingFitness_ConnectHis_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_ConversationActivityDisabled_Onboarding_HearingFitness_Description {
            get {
                return ResourceManager.GetString("HearingFitness_ConversationActivityDisabled_Onboarding_HearingFitness_Description", resourceCulture);
            }
        }
        
        public static string HearingFitness_DailyAverage {
            get {
                return ResourceManager.GetString("HearingFitness_DailyAverage", resourceCulture);
            }
        }
        
        public static string HearingFitness_DailyGoal_ChangeGoal {
            get {
                return ResourceManager.GetString("HearingFitness_DailyGoal_ChangeGoal", resourceCulture);
            }
        }
        
        public static string HearingFitness_DailyGoal_Notice {
            get {
                return ResourceManager.GetString("HearingFitness_DailyGoal_Notice", resourceCulture);
            }
        }
        
        public static string HearingFitness_DailyGoal_Paragraph {
            get {
                return ResourceManager.GetString("HearingFitness_DailyGoal_Paragraph", resourceCulture);
            }
        }
        
        public static string HearingFitness_DailyGoal_SetGoal {
            get {
                return ResourceManager.GetString("HearingFitness_DailyGoal_SetGoal", resourceCulture);
            }
        }
        
        public static string HearingFitness_DailyGoal_Title {
            get {
                return ResourceManager.GetString("HearingFitness_DailyGoal_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_DailyOverview {
            get {
                return ResourceManager.GetString("HearingFitness_DailyOverview", resourceCulture);
            }
        }
        
        public static string HearingFitness_Dashboard_WearingTimeInfo {
            get {
                return ResourceManager.GetString("HearingFitness_Dashboard_WearingTimeInfo", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_CheckingResults_Bullet1 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_CheckingResults_Bullet1", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_CheckingResults_Bullet2 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_CheckingResults_Bullet2", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_CheckingResults_Paragraph1 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_CheckingResults_Paragraph1", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_CheckingResults_Title {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_CheckingResults_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_CheckingResults_ToSeeUpdatedCharts {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_CheckingResults_ToSeeUpdatedCharts", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HearingFitness_Bullet1 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HearingFitness_Bullet1", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HearingFitness_Bullet2 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HearingFitness_Bullet2", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HearingFitness_Bullet4 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HearingFitness_Bullet4", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HearingFitness_Bullet5 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HearingFitness_Bullet5", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HearingFitness_Paragraph1 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HearingFitness_Paragraph1", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HearingFitness_Paragraph2 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HearingFitness_Paragraph2", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HearingFitness_Title {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HearingFitness_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HowItWorks_Bullet1 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HowItWorks_Bullet1", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HowItWorks_Bullet2 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HowItWorks_Bullet2", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HowItWorks_Paragraph2 {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HowItWorks_Paragraph2", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_HowItWorks_Title {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_HowItWorks_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_ReadingCharts_DailyGoal {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_ReadingCharts_DailyGoal", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_ReadingCharts_GoalAchieved {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_ReadingCharts_GoalAchieved", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_ReadingCharts_NoData {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_ReadingCharts_NoData", resourceCulture);
            }
        }
        
        public static string HearingFitness_LearnMore_ReadingCharts_Title {
            get {
                return ResourceManager.GetString("HearingFitness_LearnMore_ReadingCharts_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_Legend_DailyGoal {
            get {
                return ResourceManager.GetString("HearingFitness_Legend_DailyGoal", resourceCulture);
            }
        }
        
        public static string HearingFitness_Legend_GoalAchieved {
            get {
                return ResourceManager.GetString("HearingFitness_Legend_GoalAchieved", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notice_ValidData {
            get {
                return ResourceManager.GetString("HearingFitness_Notice_ValidData", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_DailyGoalNotAchieved3DaysMessage {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_DailyGoalNotAchieved3DaysMessage", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_DailyGoalNotAchieved3DaysTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_DailyGoalNotAchieved3DaysTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_DailyGoalNotAchieved6DaysMessage {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_DailyGoalNotAchieved6DaysMessage", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_DailyGoalNotAchieved6DaysTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_DailyGoalNotAchieved6DaysTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_GoalAchievedMessage {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_GoalAchievedMessage", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_GoalAchievedTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_GoalAchievedTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_InvitationMessage {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_InvitationMessage", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_InvitationTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_InvitationTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_MonthReportMessage {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_MonthReportMessage", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_MonthReportTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_MonthReportTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_ProgressFeedbackMessage {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_ProgressFeedbackMessage", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_ProgressFeedbackTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_ProgressFeedbackTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_ReminderToConnectMessage {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_ReminderToConnectMessage", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_ReminderToConnectTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_ReminderToConnectTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_WeekReportMessage {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_WeekReportMessage", resourceCulture);
            }
        }
        
        public static string HearingFitness_Notification_WeekReportTitle {
            get {
                return ResourceManager.GetString("HearingFitness_Notification_WeekReportTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_Onboarding_HearingHealth_Desc {
            get {
                return ResourceManager.GetString("HearingFitness_Onboarding_HearingHealth_Desc", resourceCulture);
            }
        }
        
        public static string HearingFitness_Onboarding_HearingHealth_Title {
            get {
                return ResourceManager.GetString("HearingFitness_Onboarding_HearingHealth_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_Onboarding_WearTime_Desc {
            get {
                return ResourceManager.GetString("HearingFitness_Onboarding_WearTime_Desc", resourceCulture);
            }
        }
        
        public static string HearingFitness_Onboarding_WearTime_Title {
            get {
                return ResourceManager.GetString("HearingFitness_Onboarding_WearTime_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_DailyProgressDecreased {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_DailyProgressDecreased", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_DailyProgressIncreased {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_DailyProgressIncreased", resourceCulture);
            }
        }
    }
}
