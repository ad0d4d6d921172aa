namespace Syrora.OneApp.Lib.UI.Translations {
    
    
    public partial class Strings {
        
        public static string RemoteAssistance_EndVisit_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_EndVisit_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_EuOffline_EndVisit {
            get {
                return ResourceManager.GetString("RemoteAssistance_EuOffline_EndVisit", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_EuOffline_Leave {
            get {
                return ResourceManager.GetString("RemoteAssistance_EuOffline_Leave", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_EuOffline_LostConnection {
            get {
                return ResourceManager.GetString("RemoteAssistance_EuOffline_LostConnection", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_EuOffline_Reconnecting {
            get {
                return ResourceManager.GetString("RemoteAssistance_EuOffline_Reconnecting", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_EuOffline_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_EuOffline_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_FirstParagraph_Fail {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_FirstParagraph_Fail", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_FirstParagraph_Success {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_FirstParagraph_Success", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_Notice {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_Notice", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_SecondParagraph_Fail {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_SecondParagraph_Fail", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_SecondParagraph_Success {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_SecondParagraph_Success", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_Subtitle_Fail {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_Subtitle_Fail", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_Subtitle_InProgress {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_Subtitle_InProgress", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_Subtitle_Success {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_Subtitle_Success", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_FittingRecovery_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_FittingRecovery_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_HcpOffline_EndVisit {
            get {
                return ResourceManager.GetString("RemoteAssistance_HcpOffline_EndVisit", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_HcpOffline_Reconnecting {
            get {
                return ResourceManager.GetString("RemoteAssistance_HcpOffline_Reconnecting", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_HcpOffline_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_HcpOffline_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_HcpView_HcpCameraDisabled {
            get {
                return ResourceManager.GetString("RemoteAssistance_HcpView_HcpCameraDisabled", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_InSituCorruptedHi_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_InSituCorruptedHi_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_InSitu_Description1 {
            get {
                return ResourceManager.GetString("RemoteAssistance_InSitu_Description1", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_InSitu_Description2 {
            get {
                return ResourceManager.GetString("RemoteAssistance_InSitu_Description2", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_InSitu_RestartHearingAids {
            get {
                return ResourceManager.GetString("RemoteAssistance_InSitu_RestartHearingAids", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_InSitu_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_InSitu_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_HowDoesRA {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_HowDoesRA", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkDescriptionParagraph_1 {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkDescriptionParagraph_1", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkDescriptionParagraph_2 {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkDescriptionParagraph_2", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkTitle {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkTitle", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatIsRA {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatIsRA", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatIsRemoteFittingDescription {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatIsRemoteFittingDescription", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatIsRemoteFittingNotice {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatIsRemoteFittingNotice", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatRALetsYouDo {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatRALetsYouDo", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_1 {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_1", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_2 {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_2", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_3 {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_3", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_4 {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_4", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_5 {
            get {
                return ResourceManager.GetString("RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_5", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_UpdateApp_ButtonUpdate {
            get {
                return ResourceManager.GetString("RemoteAssistance_UpdateApp_ButtonUpdate", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_UpdateApp_Caption {
            get {
                return ResourceManager.GetString("RemoteAssistance_UpdateApp_Caption", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_UpdateApp_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_UpdateApp_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_VisitNotification_ContentTitle {
            get {
                return ResourceManager.GetString("RemoteAssistance_VisitNotification_ContentTitle", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_VisitNotification_Mute {
            get {
                return ResourceManager.GetString("RemoteAssistance_VisitNotification_Mute", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_VisitNotification_SubText {
            get {
                return ResourceManager.GetString("RemoteAssistance_VisitNotification_SubText", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_VisitNotification_Unmute {
            get {
                return ResourceManager.GetString("RemoteAssistance_VisitNotification_Unmute", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_WaitingRoom_Notice {
            get {
                return ResourceManager.GetString("RemoteAssistance_WaitingRoom_Notice", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_WaitingRoom_Notice_IosBluetoothWarning {
            get {
                return ResourceManager.GetString("RemoteAssistance_WaitingRoom_Notice_IosBluetoothWarning", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_WaitingRoom_Subtitle {
            get {
                return ResourceManager.GetString("RemoteAssistance_WaitingRoom_Subtitle", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_WaitingRoom_Title {
            get {
                return ResourceManager.GetString("RemoteAssistance_WaitingRoom_Title", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Welcome_ButtonLearnMore {
            get {
                return ResourceManager.GetString("RemoteAssistance_Welcome_ButtonLearnMore", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Welcome_ButtonSignIn {
            get {
                return ResourceManager.GetString("RemoteAssistance_Welcome_ButtonSignIn", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Welcome_ButtonSignUp {
            get {
                return ResourceManager.GetString("RemoteAssistance_Welcome_ButtonSignUp", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Welcome_ButtonVisit {
            get {
                return ResourceManager.GetString("RemoteAssistance_Welcome_ButtonVisit", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Welcome_Description {
            get {
                return ResourceManager.GetString("RemoteAssistance_Welcome_Description", resourceCulture);
            }
        }
        
        public static string RemoteAssistance_Welcome_Info {
            get {
                return ResourceManager.GetString("RemoteAssistance_Welcome_Info", resourceCulture);
            }
        }
        
        public static string RemoteControl_ChangeDevice_Open {
            get {
                return ResourceManager.GetString("RemoteControl_ChangeDevice_Open", resourceCulture);
            }
        }
        
        public static string RemoteControl_ChangeDevice_Step1 {
            get {
                return ResourceManager.GetString("RemoteControl_ChangeDevice_Step1", resourceCulture);
            }
        }
        
        public static string RemoteControl_ChangeDevice_Step2 {
            get {
                return ResourceManager.GetString("RemoteControl_ChangeDevice_Step2", resourceCulture);
            }
        }
        
        public static string RemoteControl_ChangeDevice_Title {
            get {
                return ResourceManager.GetString("RemoteControl_ChangeDevice_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_Common_LearnMore {
            get {
                return ResourceManager.GetString("RemoteControl_Common_LearnMore", resourceCulture);
            }
        }
        
        public static string RemoteControl_Equaliser_Default {
            get {
                return ResourceManager.GetString("RemoteControl_Equaliser_Default", resourceCulture);
            }
        }
        
        public static string RemoteControl_Equaliser_Masker {
            get {
                return ResourceManager.GetString("RemoteControl_Equaliser_Masker", resourceCulture);
            }
        }
        
        public static string RemoteControl_Equaliser_Restore {
            get {
                return ResourceManager.GetString("RemoteControl_Equaliser_Restore", resourceCulture);
            }
        }
        
        public static string RemoteControl_Equaliser_Sound {
            get {
                return ResourceManager.GetString("RemoteControl_Equaliser_Sound", resourceCulture);
            }
        }
        
        public static string RemoteControl_Equaliser_Streaming {
            get {
                return ResourceManager.GetString("RemoteControl_Equaliser_Streaming", resourceCulture);
            }
        }
        
        public static string RemoteControl_HearingAidDesynchronizedBottomSheet_ContentFirstBullet {
            get {
                return ResourceManager.GetString("RemoteControl_HearingAidDesynchronizedBottomSheet_ContentFirstBullet", resourceCulture);
            }
        }
        
        public static string RemoteControl_HearingAidDesynchronizedBottomSheet_ContentParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_HearingAidDesynchronizedBottomSheet_ContentParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_HearingAidDesynchronizedBottomSheet_ContentSecondBullet {
            get {
                return ResourceManager.GetString("RemoteControl_HearingAidDesynchronizedBottomSheet_ContentSecondBullet", resourceCulture);
            }
        }
        
        public static string RemoteControl_HearingAidDesynchronizedBottomSheet_Title {
            get {
                return ResourceManager.GetString("RemoteControl_HearingAidDesynchronizedBottomSheet_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_HearingAidsSettings_HIVolumePersistencyDescription {
            get {
                return ResourceManager.GetString("RemoteControl_HearingAidsSettings_HIVolumePersistencyDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_HearingAidsSettings_HIVolumePersistencyTitle {
            get {
                return ResourceManager.GetString("RemoteControl_HearingAidsSettings_HIVolumePersistencyTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_ManageDeviceBottomSheet_AlreadyExistsValidationError {
            get {
                return ResourceManager.GetString("RemoteControl_ManageDeviceBottomSheet_AlreadyExistsValidationError", resourceCulture);
            }
        }
        
        public static string RemoteControl_ManageDeviceBottomSheet_DeviceName {
            get {
                return ResourceManager.GetString("RemoteControl_ManageDeviceBottomSheet_DeviceName", resourceCulture);
            }
        }
        
        public static string RemoteControl_ManageDeviceBottomSheet_DeviceNameHint {
            get {
                return ResourceManager.GetString("RemoteControl_ManageDeviceBottomSheet_DeviceNameHint", resourceCulture);
            }
        }
        
        public static string RemoteControl_ManageDeviceBottomSheet_EmptyValidationError {
            get {
                return ResourceManager.GetString("RemoteControl_ManageDeviceBottomSheet_EmptyValidationError", resourceCulture);
            }
        }
        
        public static string RemoteControl_ManageDeviceBottomSheet_MaxLengthValidationError {
            get {
                return ResourceManager.GetString("RemoteControl_ManageDeviceBottomSheet_MaxLengthValidationError", resourceCulture);
            }
        }
        
        public static string RemoteControl_ManageDeviceBottomSheet_Title {
            get {
                return ResourceManager.GetString("RemoteControl_ManageDeviceBottomSheet_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksFirstBulletDescription {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_HowItWorksFirstBulletDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksFirstPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_HowItWorksFirstPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksSecondBulletDescription {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_HowItWorksSecondBulletDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksSecondPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_HowItWorksSecondPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksThirdBulletDescription {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_HowItWorksThirdBulletDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksTitle {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_HowItWorksTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserFirstPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserFirstPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserSecondPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserSecondPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserThirdPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserThirdPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserTitle {
            get {
                return ResourceManager.GetString("RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_ProgramTitle {
            get {
                return ResourceManager.GetString("RemoteControl_ProgramTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_RecoveryState_LeftBodyContent {
            get {
                return ResourceManager.GetString("RemoteControl_RecoveryState_LeftBodyContent", resourceCulture);
            }
        }
        
        public static string RemoteControl_RecoveryState_LeftTitle {
            get {
                return ResourceManager.GetString("RemoteControl_RecoveryState_LeftTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_RecoveryState_RecoverButton {
            get {
                return ResourceManager.GetString("RemoteControl_RecoveryState_RecoverButton", resourceCulture);
            }
        }
        
        public static string RemoteControl_RecoveryState_RecoveryLaterButton {
            get {
                return ResourceManager.GetString("RemoteControl_RecoveryState_RecoveryLaterButton", resourceCulture);
            }
        }
        
        public static string RemoteControl_RecoveryState_RightBodyContent {
            get {
                return ResourceManager.GetString("RemoteControl_RecoveryState_RightBodyContent", resourceCulture);
            }
        }
        
        public static string RemoteControl_RecoveryState_RightTitle {
            get {
                return ResourceManager.GetString("RemoteControl_RecoveryState_RightTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_RecoveryState_SharedDescription {
            get {
                return ResourceManager.GetString("RemoteControl_RecoveryState_SharedDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicOff_Description {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicOff_Description", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicOff_Title {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicOff_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_HowItWorksFirstParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_HowItWorksFirstParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_HowItWorksSecondParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_HowItWorksSecondParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_HowItWorksTitle {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_HowItWorksTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneFirstParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneFirstParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneSecondParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneSecondParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneThirdParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneThirdParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneTitle {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_TroubleshootingFirstParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_TroubleshootingFirstParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_TroubleshootingSecondParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_TroubleshootingSecondParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophoneInstruction_TroubleshootingTitle {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophoneInstruction_TroubleshootingTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophone_Description {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophone_Description", resourceCulture);
            }
        }
        
        public static string RemoteControl_RemoteMicrophone_Title {
            get {
                return ResourceManager.GetString("RemoteControl_RemoteMicrophone_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_SingleDeviceInfoBottomSheet_Description {
            get {
                return ResourceManager.GetString("RemoteControl_SingleDeviceInfoBottomSheet_Description", resourceCulture);
            }
        }
        
        public static string RemoteControl_SingleDeviceInfoBottomSheet_Title {
            get {
                return ResourceManager.GetString("RemoteControl_SingleDeviceInfoBottomSheet_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_SingleHiConnectedInfo_Info {
            get {
                return ResourceManager.GetString("RemoteControl_SingleHiConnectedInfo_Info", resourceCulture);
            }
        }
        
        public static string RemoteControl_SingleHiConnectedInfo_Title {
            get {
                return ResourceManager.GetString("RemoteControl_SingleHiConnectedInfo_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundBoosterInstruction_HowItWorksFirstParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_SoundBoosterInstruction_HowItWorksFirstParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundBoosterInstruction_HowItWorksTitle {
            get {
                return ResourceManager.GetString("RemoteControl_SoundBoosterInstruction_HowItWorksTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundBoosterInstruction_SpeechBoosterFirstParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_SoundBoosterInstruction_SpeechBoosterFirstParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundBoosterInstruction_SpeechBoosterSecondParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_SoundBoosterInstruction_SpeechBoosterSecondParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundBoosterInstruction_SpeechBoosterThirdParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_SoundBoosterInstruction_SpeechBoosterThirdParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundBoosterInstruction_SpeechBoosterTitle {
            get {
                return ResourceManager.GetString("RemoteControl_SoundBoosterInstruction_SpeechBoosterTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundBooster_Description {
            get {
                return ResourceManager.GetString("RemoteControl_SoundBooster_Description", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundBooster_Title {
            get {
                return ResourceManager.GetString("RemoteControl_SoundBooster_Title", resourceCulture);
            }
        }
        
        public static string RemoteControl_SoundControl_TinnitusNotice {
            get {
                return ResourceManager.GetString("RemoteControl_SoundControl_TinnitusNotice", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_ListOfDevicesFirstParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_ListOfDevicesFirstParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_ListOfDevicesSecondParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_ListOfDevicesSecondParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_ListOfDevicesTitle {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_ListOfDevicesTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_SwitchingDevicesFirstParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_SwitchingDevicesFirstParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_SwitchingDevicesSecondParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_SwitchingDevicesSecondParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_SwitchingDevicesThirdParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_SwitchingDevicesThirdParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_SwitchingDevicesTitle {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_SwitchingDevicesTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_TroubleshootingFirstParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_TroubleshootingFirstParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_TroubleshootingSecondParagraph {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_TroubleshootingSecondParagraph", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesInstruction_TroubleshootingTitle {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesInstruction_TroubleshootingTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesList_InfoLabel {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesList_InfoLabel", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesList_ListOfDevices {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesList_ListOfDevices", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingDevicesList_LoadingList {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingDevicesList_LoadingList", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_FeatureAvailabilityDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_FeatureAvailabilityDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_FeatureAvailabilityTitle {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_FeatureAvailabilityTitle", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_HowItWorksFirstBulletDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_HowItWorksFirstBulletDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_HowItWorksFirstPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_HowItWorksFirstPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_HowItWorksSecondBulletDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_HowItWorksSecondBulletDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_HowItWorksSecondPartDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_HowItWorksSecondPartDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_HowItWorksThirdBulletDescription {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_HowItWorksThirdBulletDescription", resourceCulture);
            }
        }
        
        public static string RemoteControl_StreamingEqualiserInstruction_HowItWorksTitle {
            get {
                return ResourceManager.GetString("RemoteControl_StreamingEqualiserInstruction_HowItWorksTitle", resourceCulture);
            }
        }
    }
}
