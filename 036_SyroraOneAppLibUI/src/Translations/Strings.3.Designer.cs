namespace Syrora.OneApp.Lib.UI.Translations {
    public partial class Strings {
        
        public static string HearingFitness_WearTimeNotice_DailyProgressNone {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_DailyProgressNone", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_MonthlyProgressDecreased {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_MonthlyProgressDecreased", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_MonthlyProgressIncreased {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_MonthlyProgressIncreased", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_MonthlyProgressNone {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_MonthlyProgressNone", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_WeeklyProgressDecreased {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_WeeklyProgressDecreased", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_WeeklyProgressIncreased {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_WeeklyProgressIncreased", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_WeeklyProgressNone {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_WeeklyProgressNone", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_YearlyProgressDecreased {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_YearlyProgressDecreased", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_YearlyProgressIncreased {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_YearlyProgressIncreased", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTimeNotice_YearlyProgressNone {
            get {
                return ResourceManager.GetString("HearingFitness_WearTimeNotice_YearlyProgressNone", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTime_WearingTimeNoDataParagraph {
            get {
                return ResourceManager.GetString("HearingFitness_WearTime_WearingTimeNoDataParagraph", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearTime_WearingTimeNoDataTitle {
            get {
                return ResourceManager.GetString("HearingFitness_WearTime_WearingTimeNoDataTitle", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearingTimeLearnMore_HowWeCalculateData_Paragraph1 {
            get {
                return ResourceManager.GetString("HearingFitness_WearingTimeLearnMore_HowWeCalculateData_Paragraph1", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearingTimeLearnMore_HowWeCalculateData_Paragraph2 {
            get {
                return ResourceManager.GetString("HearingFitness_WearingTimeLearnMore_HowWeCalculateData_Paragraph2", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearingTimeLearnMore_HowWeCalculateData_Title {
            get {
                return ResourceManager.GetString("HearingFitness_WearingTimeLearnMore_HowWeCalculateData_Title", resourceCulture);
            }
        }
        
        public static string HearingFitness_WearingTime_TotalTime {
            get {
                return ResourceManager.GetString("HearingFitness_WearingTime_TotalTime", resourceCulture);
            }
        }
        
        public static string HelpAndSupport_InstructionsForUse {
            get {
                return ResourceManager.GetString("HelpAndSupport_InstructionsForUse", resourceCulture);
            }
        }
        
        public static string HelpAndSupport_Title {
            get {
                return ResourceManager.GetString("HelpAndSupport_Title", resourceCulture);
            }
        }
        
        public static string InAppNotifications_InAppNotifications_Today {
            get {
                return ResourceManager.GetString("InAppNotifications_InAppNotifications_Today", resourceCulture);
            }
        }
        
        public static string Language_Code {
            get {
                return ResourceManager.GetString("Language_Code", resourceCulture);
            }
        }
        
        public static string LearnMore {
            get {
                return ResourceManager.GetString("LearnMore", resourceCulture);
            }
        }
        
        public static string LocalNotifications_RepetetiveDisconnecion_Message {
            get {
                return ResourceManager.GetString("LocalNotifications_RepetetiveDisconnecion_Message", resourceCulture);
            }
        }
        
        public static string LocalNotifications_RepetetiveDisconnecion_Title {
            get {
                return ResourceManager.GetString("LocalNotifications_RepetetiveDisconnecion_Title", resourceCulture);
            }
        }
        
        public static string LocationAlwaysPermission_TitleText {
            get {
                return ResourceManager.GetString("LocationAlwaysPermission_TitleText", resourceCulture);
            }
        }
        
        public static string LocationWhenInUsePermission_TitleText {
            get {
                return ResourceManager.GetString("LocationWhenInUsePermission_TitleText", resourceCulture);
            }
        }
        
        public static string MenuMore_HearingFitness_Desc {
            get {
                return ResourceManager.GetString("MenuMore_HearingFitness_Desc", resourceCulture);
            }
        }
        
        public static string MenuMore_HelpSupport_Desc {
            get {
                return ResourceManager.GetString("MenuMore_HelpSupport_Desc", resourceCulture);
            }
        }
        
        public static string MenuMore_HelpSupport_Title {
            get {
                return ResourceManager.GetString("MenuMore_HelpSupport_Title", resourceCulture);
            }
        }
        
        public static string MenuMore_ImportantNews {
            get {
                return ResourceManager.GetString("MenuMore_ImportantNews", resourceCulture);
            }
        }
        
        public static string MenuMore_ImportantNews_BlankPageText {
            get {
                return ResourceManager.GetString("MenuMore_ImportantNews_BlankPageText", resourceCulture);
            }
        }
        
        public static string MenuMore_MyProfile {
            get {
                return ResourceManager.GetString("MenuMore_MyProfile", resourceCulture);
            }
        }
        
        public static string MenuMore_RemoteVisit_Desc {
            get {
                return ResourceManager.GetString("MenuMore_RemoteVisit_Desc", resourceCulture);
            }
        }
        
        public static string MenuMore_Title {
            get {
                return ResourceManager.GetString("MenuMore_Title", resourceCulture);
            }
        }
        
        public static string NotificationsPermissionDialog_MessageText {
            get {
                return ResourceManager.GetString("NotificationsPermissionDialog_MessageText", resourceCulture);
            }
        }
        
        public static string NotificationsPermissionDialog_TitleText {
            get {
                return ResourceManager.GetString("NotificationsPermissionDialog_TitleText", resourceCulture);
            }
        }
        
        public static string OpenSourceSoftware_UpdateInfo {
            get {
                return ResourceManager.GetString("OpenSourceSoftware_UpdateInfo", resourceCulture);
            }
        }
        
        public static string PairingFlow_CheckTheBatteriesView_ConfirmButtonText {
            get {
                return ResourceManager.GetString("PairingFlow_CheckTheBatteriesView_ConfirmButtonText", resourceCulture);
            }
        }
        
        public static string PairingFlow_CheckTheBatteriesView_HeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_CheckTheBatteriesView_HeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_CheckTheBatteriesView_MessageLabelText {
            get {
                return ResourceManager.GetString("PairingFlow_CheckTheBatteriesView_MessageLabelText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ClearBluetoothCache_Instruction1 {
            get {
                return ResourceManager.GetString("PairingFlow_ClearBluetoothCache_Instruction1", resourceCulture);
            }
        }
        
        public static string PairingFlow_ClearBluetoothCache_Instruction2 {
            get {
                return ResourceManager.GetString("PairingFlow_ClearBluetoothCache_Instruction2", resourceCulture);
            }
        }
        
        public static string PairingFlow_ClearBluetoothCache_Instruction3 {
            get {
                return ResourceManager.GetString("PairingFlow_ClearBluetoothCache_Instruction3", resourceCulture);
            }
        }
        
        public static string PairingFlow_Common_CheckTheBatteries {
            get {
                return ResourceManager.GetString("PairingFlow_Common_CheckTheBatteries", resourceCulture);
            }
        }
        
        public static string PairingFlow_Common_ClearBluetoothCache {
            get {
                return ResourceManager.GetString("PairingFlow_Common_ClearBluetoothCache", resourceCulture);
            }
        }
        
        public static string PairingFlow_Common_ConnectingToDeviceText {
            get {
                return ResourceManager.GetString("PairingFlow_Common_ConnectingToDeviceText", resourceCulture);
            }
        }
        
        public static string PairingFlow_Common_RestartTheApp {
            get {
                return ResourceManager.GetString("PairingFlow_Common_RestartTheApp", resourceCulture);
            }
        }
        
        public static string PairingFlow_Common_RestartYourHearingAids {
            get {
                return ResourceManager.GetString("PairingFlow_Common_RestartYourHearingAids", resourceCulture);
            }
        }
        
        public static string PairingFlow_Common_TurnBluetoothOffAndOnAgain {
            get {
                return ResourceManager.GetString("PairingFlow_Common_TurnBluetoothOffAndOnAgain", resourceCulture);
            }
        }
        
        public static string PairingFlow_Common_TurnOffBluetoothInAllNearbyDevices {
            get {
                return ResourceManager.GetString("PairingFlow_Common_TurnOffBluetoothInAllNearbyDevices", resourceCulture);
            }
        }
        
        public static string PairingFlow_Common_UnpairHearingAidsFromMobileDevice {
            get {
                return ResourceManager.GetString("PairingFlow_Common_UnpairHearingAidsFromMobileDevice", resourceCulture);
            }
        }
        
        public static string PairingFlow_CompanionNotFound_TitleLeft {
            get {
                return ResourceManager.GetString("PairingFlow_CompanionNotFound_TitleLeft", resourceCulture);
            }
        }
        
        public static string PairingFlow_CompanionNotFound_TitleRight {
            get {
                return ResourceManager.GetString("PairingFlow_CompanionNotFound_TitleRight", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConfirmHearingAids_HeaderMonoText {
            get {
                return ResourceManager.GetString("PairingFlow_ConfirmHearingAids_HeaderMonoText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConfirmHearingAids_HeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_ConfirmHearingAids_HeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConfirmHearingAids_HiDetectedStateLabel {
            get {
                return ResourceManager.GetString("PairingFlow_ConfirmHearingAids_HiDetectedStateLabel", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConfirmHearingAids_HiNotDetectedStateLabel {
            get {
                return ResourceManager.GetString("PairingFlow_ConfirmHearingAids_HiNotDetectedStateLabel", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConfirmHearingAids_LabelModelText {
            get {
                return ResourceManager.GetString("PairingFlow_ConfirmHearingAids_LabelModelText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConfirmHearingAids_LabelNameText {
            get {
                return ResourceManager.GetString("PairingFlow_ConfirmHearingAids_LabelNameText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_DescriptionText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_DescriptionText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_FullFailureDescriptionText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_FullFailureDescriptionText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_FullFailureScreenHeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_FullFailureScreenHeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_FullSuccessDescriptionText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_FullSuccessDescriptionText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_FullSuccessScreenHeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_FullSuccessScreenHeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_LeftSuccessDescriptionText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_LeftSuccessDescriptionText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_LeftSuccessScreenHeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_LeftSuccessScreenHeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_OnlyLeftSuccessScreenHeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_OnlyLeftSuccessScreenHeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_OnlyRightSuccessScreenHeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_OnlyRightSuccessScreenHeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_PartialSuccessDescriptionText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_PartialSuccessDescriptionText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_RightSuccessDescriptionText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_RightSuccessDescriptionText", resourceCulture);
            }
        }
        
        public static string PairingFlow_ConnectingToHearingAidsView_RightSuccessScreenHeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_ConnectingToHearingAidsView_RightSuccessScreenHeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_DetectingHearingAids_Description {
            get {
                return ResourceManager.GetString("PairingFlow_DetectingHearingAids_Description", resourceCulture);
            }
        }
        
        public static string PairingFlow_DetectingHearingAids_HeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_DetectingHearingAids_HeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_DetectingHearingAids_ProgressFailedText {
            get {
                return ResourceManager.GetString("PairingFlow_DetectingHearingAids_ProgressFailedText", resourceCulture);
            }
        }
        
        public static string PairingFlow_DetectingHearingAids_ProgressStep0Text {
            get {
                return ResourceManager.GetString("PairingFlow_DetectingHearingAids_ProgressStep0Text", resourceCulture);
            }
        }
        
        public static string PairingFlow_DetectingHearingAids_ProgressStep1Text {
            get {
                return ResourceManager.GetString("PairingFlow_DetectingHearingAids_ProgressStep1Text", resourceCulture);
            }
        }
        
        public static string PairingFlow_DetectingHearingAids_ProgressStep2Text {
            get {
                return ResourceManager.GetString("PairingFlow_DetectingHearingAids_ProgressStep2Text", resourceCulture);
            }
        }
        
        public static string PairingFlow_DetectingHearingAids_ProgressStep3Text {
            get {
                return ResourceManager.GetString("PairingFlow_DetectingHearingAids_ProgressStep3Text", resourceCulture);
            }
        }
        
        public static string PairingFlow_DetectingHearingAids_ProgressStep4Text {
            get {
                return ResourceManager.GetString("PairingFlow_DetectingHearingAids_ProgressStep4Text", resourceCulture);
            }
        }
        
        public static string PairingFlow_HearingAidsUnsupported_DescriptionText1 {
            get {
                return ResourceManager.GetString("PairingFlow_HearingAidsUnsupported_DescriptionText1", resourceCulture);
            }
        }
        
        public static string PairingFlow_HearingAidsUnsupported_DescriptionText2 {
            get {
                return ResourceManager.GetString("PairingFlow_HearingAidsUnsupported_DescriptionText2", resourceCulture);
            }
        }
        
        public static string PairingFlow_HearingAidsUnsupported_PrimaryButtonText {
            get {
                return ResourceManager.GetString("PairingFlow_HearingAidsUnsupported_PrimaryButtonText", resourceCulture);
            }
        }
        
        public static string PairingFlow_HearingAidsUnsupported_ScreenHeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_HearingAidsUnsupported_ScreenHeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_PairWithHearingAidsPage_FirstCaption {
            get {
                return ResourceManager.GetString("PairingFlow_PairWithHearingAidsPage_FirstCaption", resourceCulture);
            }
        }
        
        public static string PairingFlow_PairWithHearingAidsPage_Header {
            get {
                return ResourceManager.GetString("PairingFlow_PairWithHearingAidsPage_Header", resourceCulture);
            }
        }
        
        public static string PairingFlow_PairWithHearingAidsPage_PrimaryButton {
            get {
                return ResourceManager.GetString("PairingFlow_PairWithHearingAidsPage_PrimaryButton", resourceCulture);
            }
        }
        
        public static string PairingFlow_PairWithHearingAidsPage_Title {
            get {
                return ResourceManager.GetString("PairingFlow_PairWithHearingAidsPage_Title", resourceCulture);
            }
        }
        
        public static string PairingFlow_PairingInstructions_Title {
            get {
                return ResourceManager.GetString("PairingFlow_PairingInstructions_Title", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartApp_IOS_InstructionStep1_WithHomeButton {
            get {
                return ResourceManager.GetString("PairingFlow_RestartApp_IOS_InstructionStep1_WithHomeButton", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartApp_IOS_InstructionStep1_WithoutHomeButton {
            get {
                return ResourceManager.GetString("PairingFlow_RestartApp_IOS_InstructionStep1_WithoutHomeButton", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartApp_IOS_InstructionStep2 {
            get {
                return ResourceManager.GetString("PairingFlow_RestartApp_IOS_InstructionStep2", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartApp_IOS_InstructionStep3 {
            get {
                return ResourceManager.GetString("PairingFlow_RestartApp_IOS_InstructionStep3", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartPhone_Android_Step1 {
            get {
                return ResourceManager.GetString("PairingFlow_RestartPhone_Android_Step1", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartPhone_Android_Step2 {
            get {
                return ResourceManager.GetString("PairingFlow_RestartPhone_Android_Step2", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartPhone_IOS_Step1 {
            get {
                return ResourceManager.GetString("PairingFlow_RestartPhone_IOS_Step1", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartPhone_IOS_Step2 {
            get {
                return ResourceManager.GetString("PairingFlow_RestartPhone_IOS_Step2", resourceCulture);
            }
        }
        
        public static string PairingFlow_RestartPhone_IOS_Step3 {
            get {
                return ResourceManager.GetString("PairingFlow_RestartPhone_IOS_Step3", resourceCulture);
            }
        }
        
        public static string PairingFlow_SelectHearingAids_DescriptionBoldedText {
            get {
                return ResourceManager.GetString("PairingFlow_SelectHearingAids_DescriptionBoldedText", resourceCulture);
            }
        }
        
        public static string PairingFlow_SelectHearingAids_DescriptionNormalText {
            get {
                return ResourceManager.GetString("PairingFlow_SelectHearingAids_DescriptionNormalText", resourceCulture);
            }
        }
        
        public static string PairingFlow_SelectHearingAids_HeaderText {
            get {
                return ResourceManager.GetString("PairingFlow_SelectHearingAids_HeaderText", resourceCulture);
            }
        }
        
        public static string PairingFlow_SelectHearingAids_PrimaryButtonText {
            get {
                return ResourceManager.GetString("PairingFlow_SelectHearingAids_PrimaryButtonText", resourceCulture);
            }
        }
        
        public static string PairingFlow_SelectHearingAids_TertiaryButtonText {
            get {
                return ResourceManager.GetString("PairingFlow_SelectHearingAids_TertiaryButtonText", resourceCulture);
            }
        }
        
        public static string PairingFlow_TroubleshootingCheckTheBatteries_Label {
            get {
                return ResourceManager.GetString("PairingFlow_TroubleshootingCheckTheBatteries_Label", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_Follow3rules_Step1 {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_Follow3rules_Step1", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_Follow3rules_Step2 {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_Follow3rules_Step2", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_Follow3rules_Step3 {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_Follow3rules_Step3", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_HideOtherSolutions {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_HideOtherSolutions", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_IfSolutionsAboveDontHelp {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_IfSolutionsAboveDontHelp", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_IfThatDoesntHelp {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_IfThatDoesntHelp", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_MostLikelySolutionsTitle {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_MostLikelySolutionsTitle", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_RestartYourMobileDevice {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_RestartYourMobileDevice", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_ShowOtherSolutions {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_ShowOtherSolutions", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_TurnOffAllOtherBluetoothDevices {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_TurnOffAllOtherBluetoothDevices", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_TurnOffNearbyDevices_Information {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_TurnOffNearbyDevices_Information", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_TurnOffNearbyDevices_Instruction {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_TurnOffNearbyDevices_Instruction", resourceCulture);
            }
        }
        
        public static string PairingFlow_Troubleshooting_TurnOffNearbyDevices_Title {
            get {
                return ResourceManager.GetString("PairingFlow_Troubleshooting_TurnOffNearbyDevices_Title", resourceCulture);
            }
        }
        
        public static string PairingFlow_UnpairHearingAids_Button {
            get {
                return ResourceManager.GetString("PairingFlow_UnpairHearingAids_Button", resourceCulture);
            }
        }
        
        public static string PairingFlow_UnpairHearingAids_Instructions_1 {
            get {
                return ResourceManager.GetString("PairingFlow_UnpairHearingAids_Instructions_1", resourceCulture);
            }
        }
        
        public static string PairingFlow_UnpairHearingAids_Instructions_2 {
            get {
                return ResourceManager.GetString("PairingFlow_UnpairHearingAids_Instructions_2", resourceCulture);
            }
        }
        
        public static string PairingFlow_UnpairHearingAids_Title {
            get {
                return ResourceManager.GetString("PairingFlow_UnpairHearingAids_Title", resourceCulture);
            }
        }
        
        public static string PairingFlow_UnpairedHearingAids_PairNowButtonTitle {
            get {
                return ResourceManager.GetString("PairingFlow_UnpairedHearingAids_PairNowButtonTitle", resourceCulture);
            }
        }
        
        public static string ParingFlow_SelectHearingAids_WaitingForPartner {
            get {
                return ResourceManager.GetString("ParingFlow_SelectHearingAids_WaitingForPartner", resourceCulture);
            }
        }
        
        public static string ParingFlow_TurnBluetoothOffAndOn_FirstInstructionStepLabel_iOS_HomeButton {
            get {
                return ResourceManager.GetString("ParingFlow_TurnBluetoothOffAndOn_FirstInstructionStepLabel_iOS_HomeButton", resourceCulture);
            }
        }
        
        public static string ParingFlow_TurnBluetoothOffAndOn_FirstInstructionStepLabel_iOS_Notch {
            get {
                return ResourceManager.GetString("ParingFlow_TurnBluetoothOffAndOn_FirstInstructionStepLabel_iOS_Notch", resourceCulture);
            }
        }
        
        public static string ParingFlow_TurnBluetoothOffAndOn_SecondInstructionStepLabel {
            get {
                return ResourceManager.GetString("ParingFlow_TurnBluetoothOffAndOn_SecondInstructionStepLabel", resourceCulture);
            }
        }
        
        public static string ParingInstructions_HeaderText {
            get {
                return ResourceManager.GetString("ParingInstructions_HeaderText", resourceCulture);
            }
        }
        
        public static string Permission_CameraDialog_DescriptionSettings {
            get {
                return ResourceManager.GetString("Permission_CameraDialog_DescriptionSettings", resourceCulture);
            }
        }
        
        public static string Permissions_CameraDialog_Description {
            get {
                return ResourceManager.GetString("Permissions_CameraDialog_Description", resourceCulture);
            }
        }
        
        public static string Permissions_CameraDialog_Header {
            get {
                return ResourceManager.GetString("Permissions_CameraDialog_Header", resourceCulture);
            }
        }
        
        public static string Permissions_LocalNetworkUsage_Description {
            get {
                return ResourceManager.GetString("Permissions_LocalNetworkUsage_Description", resourceCulture);
            }
        }
        
        public static string Permissions_MicrophoneDialog_Description {
            get {
                return ResourceManager.GetString("Permissions_MicrophoneDialog_Description", resourceCulture);
            }
        }
        
        public static string Permissions_MicrophoneDialog_DescriptionSettings {
            get {
                return ResourceManager.GetString("Permissions_MicrophoneDialog_DescriptionSettings", resourceCulture);
            }
        }
        
        public static string Permissions_MicrophoneDialog_Header {
            get {
                return ResourceManager.GetString("Permissions_MicrophoneDialog_Header", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_BatteryCheck_ChangeDisposable {
            get {
                return ResourceManager.GetString("RemoteAssistance_BatteryCheck_ChangeDisposable", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_BatteryCheck_ChangeDisposableInstruction {
            get {
                return ResourceManager.GetString("RemoteAssistance_BatteryCheck_ChangeDisposableInstruction", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_BatteryCheck_ChargeMobile {
            get {
                return ResourceManager.GetString("RemoteAssistance_BatteryCheck_ChargeMobile", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_BatteryCheck_ChargeMobileInstruction {
            get {
                return ResourceManager.GetString("RemoteAssistance_BatteryCheck_ChargeMobileInstruction", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_BatteryCheck_ChargeRechargeable {
            get {
                return ResourceManager.GetString("RemoteAssistance_BatteryCheck_ChargeRechargeable", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_BatteryCheck_ChargeRechargeableInstruction {
            get {
                return ResourceManager.GetString("RemoteAssistance_BatteryCheck_ChargeRechargeableInstruction", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_BatteryCheck_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_BatteryCheck_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_ChatMessages_OnHold {
            get {
                return ResourceManager.GetString("RemoteAssistance_ChatMessages_OnHold", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Chat_MessageInputPlaceholder {
            get {
                return ResourceManager.GetString("RemoteAssistance_Chat_MessageInputPlaceholder", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_ConnectHearingAids_Description {
            get {
                return ResourceManager.GetString("RemoteAssistance_ConnectHearingAids_Description", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_ConnectHearingAids_DiscardButtonText {
            get {
                return ResourceManager.GetString("RemoteAssistance_ConnectHearingAids_DiscardButtonText", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_ConsentToggle_Description {
            get {
                return ResourceManager.GetString("RemoteAssistance_ConsentToggle_Description", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_ConsentToggle_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_ConsentToggle_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Consent_DisagreeButton {
            get {
                return ResourceManager.GetString("RemoteAssistance_Consent_DisagreeButton", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Consent_Paragraph_1 {
            get {
                return ResourceManager.GetString("RemoteAssistance_Consent_Paragraph_1", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Consent_Paragraph_2 {
            get {
                return ResourceManager.GetString("RemoteAssistance_Consent_Paragraph_2", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Consent_Paragraph_3 {
            get {
                return ResourceManager.GetString("RemoteAssistance_Consent_Paragraph_3", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Consent_Paragraph_4 {
            get {
                return ResourceManager.GetString("RemoteAssistance_Consent_Paragraph_4", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Consent_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_Consent_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_EndVisit_Description {
            get {
                return ResourceManager.GetString("RemoteAssistance_EndVisit_Description", resourceCulture);
            }
        }
    }
}
