namespace Syrora.OneApp.Lib.UI.Translations {
    public partial class Strings {
        
        public static string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserDeviceExamples {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserDeviceExamples", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiAshaDarwinsFirstPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiAshaDarwinsFirstPartD" +
                        "escription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiAshaDarwinsFirstPartDescriptionNote {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiAshaDarwinsFirstPartD" +
                        "escriptionNote", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiNonAshaDarwinsFirstPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiNonAshaDarwinsFirstPa" +
                        "rtDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserSecondPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserSecondPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserThirdPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserThirdPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserTitle {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_ComfortPulseOffSupportedParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_ComfortPulseOffSupportedParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_ComfortPulseOffUnsupportedParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_ComfortPulseOffUnsupportedParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_ComfortPulseTitle {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_ComfortPulseTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_HowItWorksParagraph1 {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_HowItWorksParagraph1", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_HowItWorksParagraph2 {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_HowItWorksParagraph2", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_HowItWorksParagraph3 {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_HowItWorksParagraph3", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_HowItWorksTitle {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_HowItWorksTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_ModulationBustingDescription {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_ModulationBustingDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_ModulationMildDescription {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_ModulationMildDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_ModulationOffDescription {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_ModulationOffDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_ModulationSpiritedDescription {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_ModulationSpiritedDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_ModulationTranquilDescription {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_ModulationTranquilDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusLearnMore_TinnitusModulationDescription {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusLearnMore_TinnitusModulationDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Bustling {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Bustling", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Bustling_Desc {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Bustling_Desc", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Mild {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Mild", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Mild_Desc {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Mild_Desc", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Off {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Off", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Off_Desc {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Off_Desc", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Spirited {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Spirited", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Spirited_Desc {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Spirited_Desc", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Tranquil {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Tranquil", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulation_Tranquil_Desc {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulation_Tranquil_Desc", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulations_Loading {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulations_Loading", resourceCulture);
            }
        }
        
        public static string RemoteControl_TinnitusModulations_Title {
            get {
                return ResourceManager.GetString("RemoteControl_TinnitusModulations_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItemMute_StreamingType {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItemMute_StreamingType", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItemMute_SurroundingsType {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItemMute_SurroundingsType", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItemMute_TinnitusType {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItemMute_TinnitusType", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItem_MicEqualiser {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItem_MicEqualiser", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItem_Mute {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItem_Mute", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItem_RemoteMicrophone {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItem_RemoteMicrophone", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItem_SpeechBooster {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItem_SpeechBooster", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItem_StreamingDevices {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItem_StreamingDevices", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItem_StreamingEqualiser {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItem_StreamingEqualiser", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItem_TinnitusModulation {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItem_TinnitusModulation", resourceCulture);
            }
        }
        
        public static string RemoteControl_ToolboxItem_Unmerge {
            get {
                return ResourceManager.GetString("RemoteControl_ToolboxItem_Unmerge", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ConnectYourHearingAids_Connect {
            get {
                return ResourceManager.GetString("ReusableBlocks_ConnectYourHearingAids_Connect", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ConnectYourHearingAids_DisposableRestartInstruction {
            get {
                return ResourceManager.GetString("ReusableBlocks_ConnectYourHearingAids_DisposableRestartInstruction", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ConnectYourHearingAids_HeaderText {
            get {
                return ResourceManager.GetString("ReusableBlocks_ConnectYourHearingAids_HeaderText", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ConnectYourHearingAids_ReconnectInstruction {
            get {
                return ResourceManager.GetString("ReusableBlocks_ConnectYourHearingAids_ReconnectInstruction", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ConsumerSupport_EmailCopied {
            get {
                return ResourceManager.GetString("ReusableBlocks_ConsumerSupport_EmailCopied", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ConsumerSupport_EmailDescription {
            get {
                return ResourceManager.GetString("ReusableBlocks_ConsumerSupport_EmailDescription", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ConsumerSupport_EmailTitle {
            get {
                return ResourceManager.GetString("ReusableBlocks_ConsumerSupport_EmailTitle", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ConsumerSupport_NotificationUserInEmail {
            get {
                return ResourceManager.GetString("ReusableBlocks_ConsumerSupport_NotificationUserInEmail", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_IncompatibleUtlServices_Paragraph_1 {
            get {
                return ResourceManager.GetString("ReusableBlocks_IncompatibleUtlServices_Paragraph_1", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_IncompatibleUtlServices_Paragraph_2 {
            get {
                return ResourceManager.GetString("ReusableBlocks_IncompatibleUtlServices_Paragraph_2", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationEnable_Point1 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationEnable_Point1", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationEnable_Point2 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationEnable_Point2", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationEnable_Point3 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationEnable_Point3", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationEnable_PrimaryButton {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationEnable_PrimaryButton", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationEnable_Title {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationEnable_Title", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAlways_PopupDescription {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAlways_PopupDescription", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAlways_PopupTitle {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAlways_PopupTitle", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_Bullet1 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_Bullet1", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_Bullet2 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_Bullet2", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_FirstParagraph {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_FirstParagraph", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Basic {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Basic", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Precise {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Precise", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_FirstParagraph_WhileInUse {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_FirstParagraph_WhileInUse", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_LocationNeededTo {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_LocationNeededTo", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_Popup_Basic {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_Popup_Basic", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_Basic {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_Basic", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_Precise {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_Precise", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_WhileInUse {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_WhileInUse", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionInUse_PopupTitle {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionInUse_PopupTitle", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionIos_InstructionStep1 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionIos_InstructionStep1", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionIos_InstructionStep2 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionIos_InstructionStep2", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionIos_InstructionStep3 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionIos_InstructionStep3", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionIos_ParagraphFmha {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionIos_ParagraphFmha", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermissionIos_ParagraphPairing {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermissionIos_ParagraphPairing", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationPermission_Title {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationPermission_Title", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationRequired_Paragraph {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationRequired_Paragraph", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationServices_InstructionStep2 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationServices_InstructionStep2", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationServices_InstructionStep3 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationServices_InstructionStep3", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationServices_InstructionStep4 {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationServices_InstructionStep4", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationServices_ParagraphFmha {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationServices_ParagraphFmha", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationServices_ParagraphPairing {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationServices_ParagraphPairing", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_LocationServices_Title {
            get {
                return ResourceManager.GetString("ReusableBlocks_LocationServices_Title", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoBluetoothPermission_Android_Description {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoBluetoothPermission_Android_Description", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_1 {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_1", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_2 {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_2", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_3 {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_3", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoBluetoothPermission_Android_Tap_Allow {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoBluetoothPermission_Android_Tap_Allow", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoBluetoothPermission_IOS_DescriptionText {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoBluetoothPermission_IOS_DescriptionText", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoBluetoothPermission_IOS_InstructionStep_1 {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoBluetoothPermission_IOS_InstructionStep_1", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoInternet_Caption {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoInternet_Caption", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_NoInternet_Title {
            get {
                return ResourceManager.GetString("ReusableBlocks_NoInternet_Title", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ServiceUnavailable_Caption {
            get {
                return ResourceManager.GetString("ReusableBlocks_ServiceUnavailable_Caption", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_ServiceUnavailable_Title {
            get {
                return ResourceManager.GetString("ReusableBlocks_ServiceUnavailable_Title", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_SomethingWentWrong_Caption {
            get {
                return ResourceManager.GetString("ReusableBlocks_SomethingWentWrong_Caption", resourceCulture);
            }
        }
        
        public static string ReusableBlocks_UncompletedUpdate_Title {
            get {
                return ResourceManager.GetString("ReusableBlocks_UncompletedUpdate_Title", resourceCulture);
            }
        }
        
        public static string SegmentedControl_Masker {
            get {
                return ResourceManager.GetString("SegmentedControl_Masker", resourceCulture);
            }
        }
        
        public static string SegmentedControl_Streaming {
            get {
                return ResourceManager.GetString("SegmentedControl_Streaming", resourceCulture);
            }
        }
        
        public static string SegmentedControl_Surroundings {
            get {
                return ResourceManager.GetString("SegmentedControl_Surroundings", resourceCulture);
            }
        }
        
        public static string ShellPage_TabItem_More {
            get {
                return ResourceManager.GetString("ShellPage_TabItem_More", resourceCulture);
            }
        }
        
        public static string ShellPage_TabItem_Sound {
            get {
                return ResourceManager.GetString("ShellPage_TabItem_Sound", resourceCulture);
            }
        }

        public static string SoundBooster_BottomSheetVisibility_AskToNotShowAgain {
            get {
                return ResourceManager.GetString("SoundBooster_BottomSheetVisibility_AskToNotShowAgain", resourceCulture);
            }
        }
        
        public static string Startup_AppNoLongerAvailable_PrimaryButton {
            get {
                return ResourceManager.GetString("Startup_AppNoLongerAvailable_PrimaryButton", resourceCulture);
            }
        }
        
        public static string Startup_AppNoLongerAvailable_TapToGetNewApp {
            get {
                return ResourceManager.GetString("Startup_AppNoLongerAvailable_TapToGetNewApp", resourceCulture);
            }
        }
        
        public static string Startup_AppNoLongerAvailable_ThankYouForBeingWithUs {
            get {
                return ResourceManager.GetString("Startup_AppNoLongerAvailable_ThankYouForBeingWithUs", resourceCulture);
            }
        }
        
        public static string Startup_AppNoLongerAvailable_Title {
            get {
                return ResourceManager.GetString("Startup_AppNoLongerAvailable_Title", resourceCulture);
            }
        }
        
        public static string Startup_BeforeWeStart_AllowUsToCollectAnonymousData {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStart_AllowUsToCollectAnonymousData", resourceCulture);
            }
        }
        
        public static string Startup_BeforeWeStart_HelpUsGetBetter {
            get {
                return ResourceManager.GetString("Startup_BeforeWeStart_HelpUsGetBetter", resourceCulture);
            }
        }
        
        public static string StreamingPriorityOverlay_OnStreamingProgram {
            get {
                return ResourceManager.GetString("StreamingPriorityOverlay_OnStreamingProgram", resourceCulture);
            }
        }
        
        public static string ToggleConsent_AnonymousDataUsageContent {
            get {
                return ResourceManager.GetString("ToggleConsent_AnonymousDataUsageContent", resourceCulture);
            }
        }
        
        public static string ToggleConsent_AnonymousDataUsageTitle {
            get {
                return ResourceManager.GetString("ToggleConsent_AnonymousDataUsageTitle", resourceCulture);
            }
        }
        
        public static string ToggleConsent_AnonymousImportantNewsContent {
            get {
                return ResourceManager.GetString("ToggleConsent_AnonymousImportantNewsContent", resourceCulture);
            }
        }
        
        public static string ToggleConsent_AnonymousImportantNewsTitle {
            get {
                return ResourceManager.GetString("ToggleConsent_AnonymousImportantNewsTitle", resourceCulture);
            }
        }
        
        public static string ToggleConsent_FiftyPercentBatteryNotificationConsentTitle {
            get {
                return ResourceManager.GetString("ToggleConsent_FiftyPercentBatteryNotificationConsentTitle", resourceCulture);
            }
        }
        
        public static string ToggleConsent_LowBatteryNotificationConsentTitle {
            get {
                return ResourceManager.GetString("ToggleConsent_LowBatteryNotificationConsentTitle", resourceCulture);
            }
        }
        
        public static string ToggleConsent_TenPercentBatteryNotificationConsentTitle {
            get {
                return ResourceManager.GetString("ToggleConsent_TenPercentBatteryNotificationConsentTitle", resourceCulture);
            }
        }
        
        public static string ToggleConsent_ThirtyPercentBatteryNotificationConsentTitle {
            get {
                return ResourceManager.GetString("ToggleConsent_ThirtyPercentBatteryNotificationConsentTitle", resourceCulture);
            }
        }
        
        public static string ToggleConsent_TwentyPercentBatteryNotificationConsentTitle {
            get {
                return ResourceManager.GetString("ToggleConsent_TwentyPercentBatteryNotificationConsentTitle", resourceCulture);
            }
        }
        
        public static string Troubleshooting_1HearingAidDisconnectedFromTheApp {
            get {
                return ResourceManager.GetString("Troubleshooting_1HearingAidDisconnectedFromTheApp", resourceCulture);
            }
        }
        
        public static string Troubleshooting_1HearingAidNotStreaming {
            get {
                return ResourceManager.GetString("Troubleshooting_1HearingAidNotStreaming", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Badge_Recommended {
            get {
                return ResourceManager.GetString("Troubleshooting_Badge_Recommended", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToExtendLife_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToExtendLife_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToExtendLife_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToExtendLife_Step2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToExtendLife_Step3 {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToExtendLife_Step3", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToExtendLife_Step4 {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToExtendLife_Step4", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToExtendLife_Step5 {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToExtendLife_Step5", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToExtendLife_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToExtendLife_Title", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToHandleNew_Notice {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToHandleNew_Notice", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToHandleNew_StepAvoidWater {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToHandleNew_StepAvoidWater", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToHandleNew_StepKeepItClean {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToHandleNew_StepKeepItClean", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToHandleNew_StepLetItBreath {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToHandleNew_StepLetItBreath", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToHandleNew_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToHandleNew_Title", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToImproveReadings_Notice {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToImproveReadings_Notice", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_HowToImproveReadings_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_HowToImproveReadings_Title", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_StepOpenTheBatteryDrawer {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_StepOpenTheBatteryDrawer", resourceCulture);
            }
        }
        
        public static string Troubleshooting_Batteries_StepRestartHearingAids {
            get {
                return ResourceManager.GetString("Troubleshooting_Batteries_StepRestartHearingAids", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_Action {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_Action", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_Android_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_Android_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_Android_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_Android_Step2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_Android_Step3 {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_Android_Step3", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_Android_Step4 {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_Android_Step4", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_IOS_Step1 {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_IOS_Step1", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_IOS_Step2 {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_IOS_Step2", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_IOS_Step3 {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_IOS_Step3", resourceCulture);
            }
        }
        
        public static string Troubleshooting_CheckPhoneUpdates_IOS_Step4 {
            get {
                return ResourceManager.GetString("Troubleshooting_CheckPhoneUpdates_IOS_Step4", resourceCulture);
            }
        }
    }
}
