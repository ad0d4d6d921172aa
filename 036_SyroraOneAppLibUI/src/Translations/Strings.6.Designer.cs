namespace Syrora.OneApp.Lib.UI.Translations {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Strings {

        /// <summary>Looks up a localized string similar to &quot;Use 1 hearing aid?&quot;.</summary>
        public static string Troubleshooting_Use1HearingAid_Title {
            get {
                return ResourceManager.GetString("Troubleshooting_Use1HearingAid_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to &quot;Ways to connect accessories&quot;.</summary>
        public static string Troubleshooting_WaysToConnect {
            get {
                return ResourceManager.GetString("Troubleshooting_WaysToConnect", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to Check your Bluetooth settings.
        ///Tap on the Settings button..</summary>
        public static string TurnBluetoothOnView_BulletedListFirstRowSafeAreaText {
            get {
                return ResourceManager.GetString("TurnBluetoothOnView_BulletedListFirstRowSafeAreaText", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to You should have the time and your hearing aid with you.</summary>
        public static string WFU_BeforeYouStartPage_Header {
            get {
                return ResourceManager.GetString("WFU_BeforeYouStartPage_Header", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Start the update when ready.</summary>
        public static string WFU_BeforeYouStartPage_StartTheUpdate {
            get {
                return ResourceManager.GetString("WFU_BeforeYouStartPage_StartTheUpdate", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Keep your smartphone close.</summary>
        public static string WFU_BeforeYouStartPage_Step1 {
            get {
                return ResourceManager.GetString("WFU_BeforeYouStartPage_Step1", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Do not disturb your hearing aid colleague.</summary>
        public static string WFU_BeforeYouStartPage_Step2 {
            get {
                return ResourceManager.GetString("WFU_BeforeYouStartPage_Step2", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Keep your phone and hearing aid in a safe place during the update.</summary>
        public static string WFU_BeforeYouStartPage_Step3 {
            get {
                return ResourceManager.GetString("WFU_BeforeYouStartPage_Step3", resourceCulture);
            }
        }

        /// <summary>Looks up a localized string similar to To make the update successful, make sure that..</summary>
        public static string WFU_BeforeYouStartPage_SubTitle {
            get {
                return ResourceManager.GetString("WFU_BeforeYouStartPage_SubTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to I understand.</summary>
        public static string WFU_BetaWarning_Agree {
            get {
                return ResourceManager.GetString("WFU_BetaWarning_Agree", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Will give you the latest features.</summary>
        public static string WFU_BetaWarning_Step1 {
            get {
                return ResourceManager.GetString("WFU_BetaWarning_Step1", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to But the Updates with the most up-to-date features may be unstable.</summary>
        public static string WFU_BetaWarning_Step2 {
            get {
                return ResourceManager.GetString("WFU_BetaWarning_Step2", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to You decide to receive the updates.</summary>
        public static string WFU_BetaWarning_Step3 {
            get {
                return ResourceManager.GetString("WFU_BetaWarning_Step3", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to You can always take the Update off the Beta program later..</summary>
        public static string WFU_BetaWarning_Step4 {
            get {
                return ResourceManager.GetString("WFU_BetaWarning_Step4", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to This is a beta hearing aid software update..</summary>
        public static string WFU_BetaWarning_Subtitle {
            get {
                return ResourceManager.GetString("WFU_BetaWarning_Subtitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Allow access to use Bluetooth and connect to hearing aids.</summary>
        public static string WFU_BluetoothPermissionBottomSheet_Description {
            get {
                return ResourceManager.GetString("WFU_BluetoothPermissionBottomSheet_Description", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Turn on your Bluetooth.</summary>
        public static string WFU_Bluetooth_TurnBluetoothOn_Caption {
            get {
                return ResourceManager.GetString("WFU_Bluetooth_TurnBluetoothOn_Caption", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Go back to update.</summary>
        public static string WFU_Common_GoBack {
            get {
                return ResourceManager.GetString("WFU_Common_GoBack", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Leave the update.</summary>
        public static string WFU_Common_LeaveTheUpdate {
            get {
                return ResourceManager.GetString("WFU_Common_LeaveTheUpdate", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to The hearing aid must be connected to the app in order to update its hearing software..</summary>
        public static string WFU_ConnectHisBottomSheet_Description {
            get {
                return ResourceManager.GetString("WFU_ConnectHisBottomSheet_Description", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Please connect your hearing aids to confirm that they should receive a software update..</summary>
        public static string WFU_ConsentBottomSheet_Description {
            get {
                return ResourceManager.GetString("WFU_ConsentBottomSheet_Description", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to The hearing aids must be connected to the app in order to continue..</summary>
        public static string WFU_ConsentBottomSheet_SerialNumberRequired {
            get {
                return ResourceManager.GetString("WFU_ConsentBottomSheet_SerialNumberRequired", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Confirm that the hearing aids receive the software update.</summary>
        public static string WFU_ConsentToggle_Title {
            get {
                return ResourceManager.GetString("WFU_ConsentToggle_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Tap if you are ready to start the update..</summary>
        public static string WFU_Consent_ConsentToggleDescription {
            get {
                return ResourceManager.GetString("WFU_Consent_ConsentToggleDescription", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to The update will take 15-20 minutes..</summary>
        public static string WFU_Consent_Description {
            get {
                return ResourceManager.GetString("WFU_Consent_Description", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to This page must remain open during the update..</summary>
        public static string WFU_Consent_Description_Second {
            get {
                return ResourceManager.GetString("WFU_Consent_Description_Second", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Please read the privacy notice before you continue..</summary>
        public static string WFU_Consent_PrivacyNotice {
            get {
                return ResourceManager.GetString("WFU_Consent_PrivacyNotice", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Try again..</summary>
        public static string WFU_HIMutedWarning_Caption {
            get {
                return ResourceManager.GetString("WFU_HIMutedWarning_Caption", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Both hearing aids needs to be removed from your ears and unmuted.</summary>
        public static string WFU_HIMutedWarning_Header_BothFailed {
            get {
                return ResourceManager.GetString("WFU_HIMutedWarning_Header_BothFailed", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Your left hearing aid needs to be removed from your ear and unmuted.</summary>
        public static string WFU_HIMutedWarning_Header_LeftFailed {
            get {
                return ResourceManager.GetString("WFU_HIMutedWarning_Header_LeftFailed", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Your right hearing aid needs to be removed from your ear and unmuted.</summary>
        public static string WFU_HIMutedWarning_Header_RightFailed {
            get {
                return ResourceManager.GetString("WFU_HIMutedWarning_Header_RightFailed", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Software update.</summary>
        public static string WFU_Notification_Title {
            get {
                return ResourceManager.GetString("WFU_Notification_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Only use single-use (disposable) hearing aids during the update..</summary>
        public static string WFU_Preconditions_Disposable_Description {
            get {
                return ResourceManager.GetString("WFU_Preconditions_Disposable_Description", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Disposable (non-rechargeable) hearing aids.</summary>
        public static string WFU_Preconditions_Disposable_Title {
            get {
                return ResourceManager.GetString("WFU_Preconditions_Disposable_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to To be sure the update works best, you must have this items with you and in front of you during the update.</summary>
        public static string WFU_Preconditions_Header {
            get {
                return ResourceManager.GetString("WFU_Preconditions_Header", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to The phone on which the app is installed..</summary>
        public static string WFU_Preconditions_MobileDevice_Description {
            get {
                return ResourceManager.GetString("WFU_Preconditions_MobileDevice_Description", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Your phone.</summary>
        public static string WFU_Preconditions_MobileDevice_Title {
            get {
                return ResourceManager.GetString("WFU_Preconditions_MobileDevice_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Only use rechargeable produkts during the update..</summary>
        public static string WFU_Preconditions_Rechargeable_Description {
            get {
                return ResourceManager.GetString("WFU_Preconditions_Rechargeable_Description", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Rechargeable hearing aids.</summary>
        public static string WFU_Preconditions_Rechargeable_Title {
            get {
                return ResourceManager.GetString("WFU_Preconditions_Rechargeable_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Full Update Notes.</summary>
        public static string WFU_ReleaseNotes_Header {
            get {
                return ResourceManager.GetString("WFU_ReleaseNotes_Header", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to New software update available.</summary>
        public static string WFU_UpdateAvailablePage_Header {
            get {
                return ResourceManager.GetString("WFU_UpdateAvailablePage_Header", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Please start the update when you are ready..</summary>
        public static string WFU_UpdateAvailablePage_NoticeUpdateText {
            get {
                return ResourceManager.GetString("WFU_UpdateAvailablePage_NoticeUpdateText", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to New hearing aid software version: {0}.</summary>
        public static string WFU_UpdateAvailablePage_VersionInfo {
            get {
                return ResourceManager.GetString("WFU_UpdateAvailablePage_VersionInfo", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to You should start it over..</summary>
        public static string WFU_UpdateFailed_BeforeApplyText {
            get {
                return ResourceManager.GetString("WFU_UpdateFailed_BeforeApplyText", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Your left hearing aid was not updated..</summary>
        public static string WFU_UpdateFailed_LeftHearingAidNotUpdated {
            get {
                return ResourceManager.GetString("WFU_UpdateFailed_LeftHearingAidNotUpdated", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Your left hearing aid has been updated successfully..</summary>
        public static string WFU_UpdateFailed_LeftHiUpdated {
            get {
                return ResourceManager.GetString("WFU_UpdateFailed_LeftHiUpdated", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to If one hearing aid has not completed the update, you can attempt the update again..</summary>
        public static string WFU_UpdateFailed_Paragraph {
            get {
                return ResourceManager.GetString("WFU_UpdateFailed_Paragraph", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Your right hearing aid was not updated..</summary>
        public static string WFU_UpdateFailed_RightHearingAidNotUpdated {
            get {
                return ResourceManager.GetString("WFU_UpdateFailed_RightHearingAidNotUpdated", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Your right hearing aid has been updated successfully..</summary>
        public static string WFU_UpdateFailed_RightHiUpdated {
            get {
                return ResourceManager.GetString("WFU_UpdateFailed_RightHiUpdated", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Software update complete.</summary>
        public static string WFU_UpdateFailed_Title {
            get {
                return ResourceManager.GetString("WFU_UpdateFailed_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Please follow this flow until the update completes:.</summary>
        public static string WFU_UpdateInProgressPage_DuringTheUpdateHeader {
            get {
                return ResourceManager.GetString("WFU_UpdateInProgressPage_DuringTheUpdateHeader", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Do not disturb the hearing aids during the update.</summary>
        public static string WFU_UpdateInProgressPage_Header {
            get {
                return ResourceManager.GetString("WFU_UpdateInProgressPage_Header", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Updating left hearing aid.</summary>
        public static string WFU_UpdateInProgressPage_LeftHiProgressTitle {
            get {
                return ResourceManager.GetString("WFU_UpdateInProgressPage_LeftHiProgressTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Keep the app and the update page open at all times.</summary>
        public static string WFU_UpdateInProgressPage_Point1 {
            get {
                return ResourceManager.GetString("WFU_UpdateInProgressPage_Point1", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to You may use both hearing aids or only one.</summary>
        public static string WFU_UpdateInProgressPage_Point2 {
            get {
                return ResourceManager.GetString("WFU_UpdateInProgressPage_Point2", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Phone calls, music or other sounds may affect the firmware update..</summary>
        public static string WFU_UpdateInProgressPage_Point3 {
            get {
                return ResourceManager.GetString("WFU_UpdateInProgressPage_Point3", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Estimated remaining time.</summary>
        public static string WFU_UpdateInProgressPage_RemainingTime {
            get {
                return ResourceManager.GetString("WFU_UpdateInProgressPage_RemainingTime", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Updating right hearing aid.</summary>
        public static string WFU_UpdateInProgressPage_RightHiProgressTitle {
            get {
                return ResourceManager.GetString("WFU_UpdateInProgressPage_RightHiProgressTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Congratulations, you are already using the most up-to-date software for your hearing aid..</summary>
        public static string WFU_UpdateNotAvailable_Content {
            get {
                return ResourceManager.GetString("WFU_UpdateNotAvailable_Content", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to No New Software Update Available.</summary>
        public static string WFU_UpdateNotAvailable_Header {
            get {
                return ResourceManager.GetString("WFU_UpdateNotAvailable_Header", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Software update.</summary>
        public static string WFU_UpdateNotAvailable_Title {
            get {
                return ResourceManager.GetString("WFU_UpdateNotAvailable_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to New software update available.</summary>
        public static string WFU_UpdateNotAvailable_Version {
            get {
                return ResourceManager.GetString("WFU_UpdateNotAvailable_Version", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to To find out if a new software update is available, connect your hearing aids..</summary>
        public static string WFU_UpdateNotPossible_Paragraph_1 {
            get {
                return ResourceManager.GetString("WFU_UpdateNotPossible_Paragraph_1", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to New software updates are available once a month.
        ///We continuously improve your hearing devices..</summary>
        public static string WFU_UpdateNotPossible_Paragraph_2 {
            get {
                return ResourceManager.GetString("WFU_UpdateNotPossible_Paragraph_2", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Software Update Not Possible.</summary>
        public static string WFU_UpdateNotPossible_Title {
            get {
                return ResourceManager.GetString("WFU_UpdateNotPossible_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Software update failed with error {0}.</summary>
        public static string WFU_UpdatePreparationFailed_Message {
            get {
                return ResourceManager.GetString("WFU_UpdatePreparationFailed_Message", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Software updates for your hearing aid.</summary>
        public static string WFU_UpdatePreparation_Caption {
            get {
                return ResourceManager.GetString("WFU_UpdatePreparation_Caption", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Pairs and reads hearing aids, only takes a moment..</summary>
        public static string WFU_UpdatePreparation_SubTitle {
            get {
                return ResourceManager.GetString("WFU_UpdatePreparation_SubTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Software update complete.</summary>
        public static string WFU_UpdateSuccess_Header {
            get {
                return ResourceManager.GetString("WFU_UpdateSuccess_Header", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Software updates for your hearing aid.</summary>
        public static string WFU_UpdateSuccess_Title {
            get {
                return ResourceManager.GetString("WFU_UpdateSuccess_Title", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to MySyrora.</summary>
        public static string WatchIntegration_AppName {
            get {
                return ResourceManager.GetString("WatchIntegration_AppName", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Left Battery.</summary>
        public static string WatchIntegration_BatteryStatusLeftIndicator {
            get {
                return ResourceManager.GetString("WatchIntegration_BatteryStatusLeftIndicator", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Right Battery.</summary>
        public static string WatchIntegration_BatteryStatusRightIndicator {
            get {
                return ResourceManager.GetString("WatchIntegration_BatteryStatusRightIndicator", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Battery Status.</summary>
        public static string WatchIntegration_BatteryStatusScreenName {
            get {
                return ResourceManager.GetString("WatchIntegration_BatteryStatusScreenName", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Both hearing aids fully charged.</summary>
        public static string WatchIntegration_BothCharged {
            get {
                return ResourceManager.GetString("WatchIntegration_BothCharged", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Both hearing aids charging.</summary>
        public static string WatchIntegration_BothCharging {
            get {
                return ResourceManager.GetString("WatchIntegration_BothCharging", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Fully Charged.</summary>
        public static string WatchIntegration_Charged {
            get {
                return ResourceManager.GetString("WatchIntegration_Charged", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Charging.</summary>
        public static string WatchIntegration_Charging {
            get {
                return ResourceManager.GetString("WatchIntegration_Charging", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Battery.</summary>
        public static string WatchIntegration_ComplicationBatteryLevelDisplayName {
            get {
                return ResourceManager.GetString("WatchIntegration_ComplicationBatteryLevelDisplayName", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Battery level.</summary>
        public static string WatchIntegration_ComplicationBatteryLevelHeader {
            get {
                return ResourceManager.GetString("WatchIntegration_ComplicationBatteryLevelHeader", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to L.</summary>
        public static string WatchIntegration_ComplicationBatteryLevelLeftLongIndicator {
            get {
                return ResourceManager.GetString("WatchIntegration_ComplicationBatteryLevelLeftLongIndicator", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to L.</summary>
        public static string WatchIntegration_ComplicationBatteryLevelLeftShortIndicator {
            get {
                return ResourceManager.GetString("WatchIntegration_ComplicationBatteryLevelLeftShortIndicator", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to R.</summary>
        public static string WatchIntegration_ComplicationBatteryLevelRightLongIndicator {
            get {
                return ResourceManager.GetString("WatchIntegration_ComplicationBatteryLevelRightLongIndicator", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to R.</summary>
        public static string WatchIntegration_ComplicationBatteryLevelRightShortIndicator {
            get {
                return ResourceManager.GetString("WatchIntegration_ComplicationBatteryLevelRightShortIndicator", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to DropIn (OneLocal only).</summary>
        public static string WatchIntegration_ComplicationCurrentProgramDisplayName {
            get {
                return ResourceManager.GetString("WatchIntegration_ComplicationCurrentProgramDisplayName", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Left hearing aid fully charged.</summary>
        public static string WatchIntegration_LeftCharged {
            get {
                return ResourceManager.GetString("WatchIntegration_LeftCharged", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Left hearing aid charging.</summary>
        public static string WatchIntegration_LeftCharging {
            get {
                return ResourceManager.GetString("WatchIntegration_LeftCharging", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Hearing program.</summary>
        public static string WatchIntegration_ProgramPickerProgramTitle {
            get {
                return ResourceManager.GetString("WatchIntegration_ProgramPickerProgramTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Program.</summary>
        public static string WatchIntegration_ProgramPickerScreenName {
            get {
                return ResourceManager.GetString("WatchIntegration_ProgramPickerScreenName", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Right hearing aid fully charged.</summary>
        public static string WatchIntegration_RightCharged {
            get {
                return ResourceManager.GetString("WatchIntegration_RightCharged", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Right hearing aid charging.</summary>
        public static string WatchIntegration_RightCharging {
            get {
                return ResourceManager.GetString("WatchIntegration_RightCharging", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Connecting ...
        ///Direct connection needed between your Apple Watch and your smartphone..</summary>
        public static string WatchIntegration_StatusConnecting {
            get {
                return ResourceManager.GetString("WatchIntegration_StatusConnecting", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Smartphone is disconnected.</summary>
        public static string WatchIntegration_StatusDeviceDisconnected {
            get {
                return ResourceManager.GetString("WatchIntegration_StatusDeviceDisconnected", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Hearing aids disconnected.</summary>
        public static string WatchIntegration_StatusHiDisconnected {
            get {
                return ResourceManager.GetString("WatchIntegration_StatusHiDisconnected", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Improves speech understanding by wirelessly connecting to the microphone of your smartphone.</summary>
        public static string WatchIntegration_ToolboxRemoteMicExplanation {
            get {
                return ResourceManager.GetString("WatchIntegration_ToolboxRemoteMicExplanation", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Remote Mic.</summary>
        public static string WatchIntegration_ToolboxRemoteMicTitle {
            get {
                return ResourceManager.GetString("WatchIntegration_ToolboxRemoteMicTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Toolbox.</summary>
        public static string WatchIntegration_ToolboxScreenName {
            get {
                return ResourceManager.GetString("WatchIntegration_ToolboxScreenName", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Sound Booster.</summary>
        public static string WatchIntegration_ToolboxSoundBoosterTitle {
            get {
                return ResourceManager.GetString("WatchIntegration_ToolboxSoundBoosterTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Streaming not interrupted.</summary>
        public static string WatchIntegration_VolumeControlStreamingInterruptionExplanation {
            get {
                return ResourceManager.GetString("WatchIntegration_VolumeControlStreamingInterruptionExplanation", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Streaming Volume.</summary>
        public static string WatchIntegration_VolumeControlStreamingVolumeTitle {
            get {
                return ResourceManager.GetString("WatchIntegration_VolumeControlStreamingVolumeTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Surroundings Volume.</summary>
        public static string WatchIntegration_VolumeControlSurroundingsVolumeTitle {
            get {
                return ResourceManager.GetString("WatchIntegration_VolumeControlSurroundingsVolumeTitle", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Streaming temporarily interrupted to play tinnitus masking signal.</summary>
        public static string WatchIntegration_VolumeControlTinnitusInterruptionExplanation {
            get {
                return ResourceManager.GetString("WatchIntegration_VolumeControlTinnitusInterruptionExplanation", resourceCulture);
            }
        }
        
        /// <summary>Looks up a localized string similar to Tinnitus Volume.</summary>
        public static string WatchIntegration_VolumeControlTinnitusVolumeTitle {
            get {
                return ResourceManager.GetString("WatchIntegration_VolumeControlTinnitusVolumeTitle", resourceCulture);
            }
        }
    }
}
