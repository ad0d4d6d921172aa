namespace Syrora.OneApp.Lib.UI.Translations.Contracts;

public class StringsKeys
{
    public const string AboutTheAppView_OpenSourceSoftware = "AboutTheAppView_OpenSourceSoftware";
    
    public const string AboutTheApp_AppInfoView_AppInfoBuildColumn = "AboutTheApp_AppInfoView_AppInfoBuildColumn";
    
    public const string AboutTheApp_AppInfoView_AppInfoGtinColumn = "AboutTheApp_AppInfoView_AppInfoGtinColumn";
    
    public const string AboutTheApp_AppInfoView_AppInfoHeader = "AboutTheApp_AppInfoView_AppInfoHeader";
    
    public const string AboutTheApp_AppInfoView_AppInfoHeadquarters = "AboutTheApp_AppInfoView_AppInfoHeadquarters";
    
    public const string AboutTheApp_AppInfoView_AppInfoName = "AboutTheApp_AppInfoView_AppInfoName";
    
    public const string AboutTheApp_AppInfoView_AppInfoVersion = "AboutTheApp_AppInfoView_AppInfoVersion";
    
    public const string AboutTheApp_AppInfoView_AppInfoVersionPrefix = "AboutTheApp_AppInfoView_AppInfoVersionPrefix";
    
    public const string AboutTheApp_AppInfoView_Chrep_AddressLine1 = "AboutTheApp_AppInfoView_Chrep_AddressLine1";
    
    public const string AboutTheApp_AppInfoView_Chrep_AddressLine2 = "AboutTheApp_AppInfoView_Chrep_AddressLine2";
    
    public const string AboutTheApp_AppInfoView_Chrep_AddressLine3 = "AboutTheApp_AppInfoView_Chrep_AddressLine3";
    
    public const string AboutTheApp_AppInfoView_Chrep_Label = "AboutTheApp_AppInfoView_Chrep_Label";
    
    public const string AboutTheApp_AppInfoView_Chrep_Text = "AboutTheApp_AppInfoView_Chrep_Text";
    
    public const string AboutTheApp_AppInfoView_HelpAndSupport = "AboutTheApp_AppInfoView_HelpAndSupport";
    
    public const string AboutTheApp_AppInfoView_MadeInPl = "AboutTheApp_AppInfoView_MadeInPl";
    
    public const string AboutTheApp_NotificationManagement_BatteryAndHearingAids_Title = "AboutTheApp_NotificationManagement_BatteryAndHearingAids_Title";
    
    public const string AboutTheApp_NotificationManagement_ConnectionReminder = "AboutTheApp_NotificationManagement_ConnectionReminder";
    
    public const string AboutTheApp_NotificationManagement_ConnectionReminder_Description = "AboutTheApp_NotificationManagement_ConnectionReminder_Description";
    
    public const string AboutTheApp_NotificationManagement_GoalAchieved = "AboutTheApp_NotificationManagement_GoalAchieved";
    
    public const string AboutTheApp_NotificationManagement_GoalAchieved_Description = "AboutTheApp_NotificationManagement_GoalAchieved_Description";
    
    public const string AboutTheApp_NotificationManagement_ProgressSummary = "AboutTheApp_NotificationManagement_ProgressSummary";
    
    public const string AboutTheApp_NotificationManagement_ProgressSummary_Description = "AboutTheApp_NotificationManagement_ProgressSummary_Description";
    
    public const string Agreement_BetaMail = "Agreement_BetaMail";
    
    public const string AlertBar_BluetoothOff = "AlertBar_BluetoothOff";
    
    public const string AlertBar_HIsCharged = "AlertBar_HIsCharged";
    
    public const string AlertBar_HIsCharging = "AlertBar_HIsCharging";
    
    public const string AlertBar_HIsConnected = "AlertBar_HIsConnected";
    
    public const string AlertBar_HIsConnecting = "AlertBar_HIsConnecting";
    
    public const string AlertBar_HIsDetecting = "AlertBar_HIsDetecting";
    
    public const string AlertBar_HIsDetectingSlow = "AlertBar_HIsDetectingSlow";
    
    public const string AlertBar_HIsDisconnectedShowTips = "AlertBar_HIsDisconnectedShowTips";
    
    public const string AlertBar_HIsFittingRecovery = "AlertBar_HIsFittingRecovery";
    
    public const string AlertBar_HIsUnpaired = "AlertBar_HIsUnpaired";
    
    public const string AlertBar_LeftHICharged = "AlertBar_LeftHICharged";
    
    public const string AlertBar_LeftHICharging = "AlertBar_LeftHICharging";
    
    public const string AlertBar_LeftHIConnected = "AlertBar_LeftHIConnected";
    
    public const string AlertBar_LeftHIConnecting = "AlertBar_LeftHIConnecting";
    
    public const string AlertBar_LeftHIDisconnected = "AlertBar_LeftHIDisconnected";
    
    public const string AlertBar_LeftHIFittingRecovery = "AlertBar_LeftHIFittingRecovery";
    
    public const string AlertBar_LeftHIUpdateRecovery = "AlertBar_LeftHIUpdateRecovery";
    
    public const string AlertBar_RightHICharged = "AlertBar_RightHICharged";
    
    public const string AlertBar_RightHICharging = "AlertBar_RightHICharging";
    
    public const string AlertBar_RightHIConnected = "AlertBar_RightHIConnected";
    
    public const string AlertBar_RightHIConnecting = "AlertBar_RightHIConnecting";
    
    public const string AlertBar_RightHIDisconnected = "AlertBar_RightHIDisconnected";
    
    public const string AlertBar_RightHIFittingRecovery = "AlertBar_RightHIFittingRecovery";
    
    public const string AlertBar_RightHIUpdateRecovery = "AlertBar_RightHIUpdateRecovery";
    
    public const string AlertBar_TurnInternetAccessOn = "AlertBar_TurnInternetAccessOn";
    
    public const string AndroidForegroundMicrophoneService_Notification_Subtext = "AndroidForegroundMicrophoneService_Notification_Subtext";
    
    public const string AndroidForegroundService_Notification_BluetoothOff = "AndroidForegroundService_Notification_BluetoothOff";
    
    public const string AndroidForegroundService_Notification_Charged = "AndroidForegroundService_Notification_Charged";
    
    public const string AndroidForegroundService_Notification_Charging = "AndroidForegroundService_Notification_Charging";
    
    public const string AndroidForegroundService_Notification_Connected = "AndroidForegroundService_Notification_Connected";
    
    public const string AndroidForegroundService_Notification_Disconnected = "AndroidForegroundService_Notification_Disconnected";
    
    public const string AndroidForegroundService_Notification_FwUpdateUnfinished = "AndroidForegroundService_Notification_FwUpdateUnfinished";
    
    public const string AndroidForegroundService_Notification_HIsCharged = "AndroidForegroundService_Notification_HIsCharged";
    
    public const string AndroidForegroundService_Notification_HIsCharging = "AndroidForegroundService_Notification_HIsCharging";
    
    public const string AndroidForegroundService_Notification_HIsDisconnected = "AndroidForegroundService_Notification_HIsDisconnected";
    
    public const string AndroidForegroundService_Notification_Left_Disconnected = "AndroidForegroundService_Notification_Left_Disconnected";
    
    public const string AndroidForegroundService_Notification_Right_Disconnected = "AndroidForegroundService_Notification_Right_Disconnected";
    
    public const string AppInfoView_AppInfoGtinValue_Android = "AppInfoView_AppInfoGtinValue_Android";
    
    public const string AppInfoView_AppInfoGtinValue_iOS = "AppInfoView_AppInfoGtinValue_iOS";
    
    public const string AppInfoView_AppInfoHeadquartersAddressLine1 = "AppInfoView_AppInfoHeadquartersAddressLine1";
    
    public const string AppInfoView_AppInfoHeadquartersAddressLine2 = "AppInfoView_AppInfoHeadquartersAddressLine2";
    
    public const string AppInfoView_AppInfoHeadquartersAddressLine3 = "AppInfoView_AppInfoHeadquartersAddressLine3";
    
    public const string AppInfoView_AppInfoHeadquartersAddressLine4 = "AppInfoView_AppInfoHeadquartersAddressLine4";
    
    public const string AppInfoView_AppInfoLink = "AppInfoView_AppInfoLink";
    
    public const string AppInfoView_AppInfoManufacturerAddressLine1 = "AppInfoView_AppInfoManufacturerAddressLine1";
    
    public const string AppInfoView_AppInfoManufacturerAddressLine2 = "AppInfoView_AppInfoManufacturerAddressLine2";
    
    public const string AppInfoView_AppInfoManufacturerAddressLine3 = "AppInfoView_AppInfoManufacturerAddressLine3";
    
    public const string AppInfoView_AppInfoManufacturerAddressLine4 = "AppInfoView_AppInfoManufacturerAddressLine4";
    
    public const string AppInfoView_CopyrightNotice = "AppInfoView_CopyrightNotice";
    
    public const string AppSettings_KeepAlive_Description = "AppSettings_KeepAlive_Description";
    
    public const string AppSettings_KeepAlive_Title = "AppSettings_KeepAlive_Title";
    
    public const string AppStore_Uri = "AppStore_Uri";
    
    public const string Authentication_ChangeDataLocationFailed_Hint = "Authentication_ChangeDataLocationFailed_Hint";
    
    public const string Authentication_ChangeDataLocationFailed_Title = "Authentication_ChangeDataLocationFailed_Title";
    
    public const string Authentication_ChangeDataLocationInProgress_Title = "Authentication_ChangeDataLocationInProgress_Title";
    
    public const string Authentication_ChangeDataLocationNotFinishedYet_Body = "Authentication_ChangeDataLocationNotFinishedYet_Body";
    
    public const string Authentication_ChangeDataLocationSucceed_Hint = "Authentication_ChangeDataLocationSucceed_Hint";
    
    public const string Authentication_ChangeDataLocationSucceed_Title = "Authentication_ChangeDataLocationSucceed_Title";
    
    public const string Authentication_ChangeDataLocation_Body = "Authentication_ChangeDataLocation_Body";
    
    public const string Authentication_ChangeDataLocation_Hint = "Authentication_ChangeDataLocation_Hint";
    
    public const string Authentication_ChangeDataLocation_Title = "Authentication_ChangeDataLocation_Title";
    
    public const string Authentication_CheckEmail_ActivationEmailSent = "Authentication_CheckEmail_ActivationEmailSent";
    
    public const string Authentication_CheckEmail_AlreadyRegistered = "Authentication_CheckEmail_AlreadyRegistered";
    
    public const string Authentication_CheckEmail_CheckSpamFolder = "Authentication_CheckEmail_CheckSpamFolder";
    
    public const string Authentication_CheckEmail_ClickActivationLink = "Authentication_CheckEmail_ClickActivationLink";
    
    public const string Authentication_CheckEmail_ResetEmailSent = "Authentication_CheckEmail_ResetEmailSent";
    
    public const string Authentication_CheckEmail_SendAgain = "Authentication_CheckEmail_SendAgain";
    
    public const string Authentication_CheckEmail_Title = "Authentication_CheckEmail_Title";
    
    public const string Authentication_Common_MyProfileTitle = "Authentication_Common_MyProfileTitle";
    
    public const string Authentication_Common_SignIn = "Authentication_Common_SignIn";
    
    public const string Authentication_Common_SignOut = "Authentication_Common_SignOut";
    
    public const string Authentication_CreateAccount_AccountExistMessage = "Authentication_CreateAccount_AccountExistMessage";
    
    public const string Authentication_CreateAccount_ContinueWithApple = "Authentication_CreateAccount_ContinueWithApple";
    
    public const string Authentication_CreateAccount_ContinueWithFacebook = "Authentication_CreateAccount_ContinueWithFacebook";
    
    public const string Authentication_CreateAccount_ContinueWithGoogle = "Authentication_CreateAccount_ContinueWithGoogle";
    
    public const string Authentication_CreateAccount_Email = "Authentication_CreateAccount_Email";
    
    public const string Authentication_CreateAccount_NotValidEmailMessage = "Authentication_CreateAccount_NotValidEmailMessage";
    
    public const string Authentication_CreateAccount_Process_Your_Personal_Data = "Authentication_CreateAccount_Process_Your_Personal_Data";
    
    public const string Authentication_CreateAccount_Separator = "Authentication_CreateAccount_Separator";
    
    public const string Authentication_CreateAccount_Title = "Authentication_CreateAccount_Title";
    
    public const string Authentication_DataLocation_Description = "Authentication_DataLocation_Description";
    
    public const string Authentication_DataLocation_NoResults = "Authentication_DataLocation_NoResults";
    
    public const string Authentication_DataLocation_PageTitle = "Authentication_DataLocation_PageTitle";
    
    public const string Authentication_DataLocation_SearchPlaceholder = "Authentication_DataLocation_SearchPlaceholder";
    
    public const string Authentication_DataTransferInProgress_Caption_1 = "Authentication_DataTransferInProgress_Caption_1";
    
    public const string Authentication_DataTransferInProgress_Caption_2 = "Authentication_DataTransferInProgress_Caption_2";
    
    public const string Authentication_DataTransferInProgress_Title = "Authentication_DataTransferInProgress_Title";
    
    public const string Authentication_DeleteAccountConfirmation_Delete = "Authentication_DeleteAccountConfirmation_Delete";
    
    public const string Authentication_DeleteAccountConfirmation_Hint = "Authentication_DeleteAccountConfirmation_Hint";
    
    public const string Authentication_DeleteAccountConfirmation_Title = "Authentication_DeleteAccountConfirmation_Title";
    
    public const string Authentication_DeleteAccountSuccess_Hint = "Authentication_DeleteAccountSuccess_Hint";
    
    public const string Authentication_DeleteAccountSuccess_Title = "Authentication_DeleteAccountSuccess_Title";
    
    public const string Authentication_MyProfileSignedIn_DataLocation = "Authentication_MyProfileSignedIn_DataLocation";
    
    public const string Authentication_MyProfileSignedIn_DeleteAccount = "Authentication_MyProfileSignedIn_DeleteAccount";
    
    public const string Authentication_MyProfileSignedIn_Paragraph = "Authentication_MyProfileSignedIn_Paragraph";
    
    public const string Authentication_MyProfile_CreateAccount = "Authentication_MyProfile_CreateAccount";
    
    public const string Authentication_MyProfile_OtherCredentialSource1 = "Authentication_MyProfile_OtherCredentialSource1";
    
    public const string Authentication_MyProfile_OtherCredentialSource2 = "Authentication_MyProfile_OtherCredentialSource2";
    
    public const string Authentication_MyProfile_OtherCredentialSource3 = "Authentication_MyProfile_OtherCredentialSource3";
    
    public const string Authentication_MyProfile_OtherCredentials = "Authentication_MyProfile_OtherCredentials";
    
    public const string Authentication_MyProfile_OtherCredentials_OneMoreSource = "Authentication_MyProfile_OtherCredentials_OneMoreSource";
    
    public const string Authentication_MyProfile_Paragraph = "Authentication_MyProfile_Paragraph";
    
    public const string Authentication_MyProfile_ThemeSelectionTitle = "Authentication_MyProfile_ThemeSelectionTitle";
    
    public const string Authentication_MyProfile_ThemeSelection_DarkOption = "Authentication_MyProfile_ThemeSelection_DarkOption";
    
    public const string Authentication_MyProfile_ThemeSelection_LightOption = "Authentication_MyProfile_ThemeSelection_LightOption";
    
    public const string Authentication_MyProfile_ThemeSelection_SystemOption = "Authentication_MyProfile_ThemeSelection_SystemOption";
    
    public const string Authentication_ResetPassword_Body = "Authentication_ResetPassword_Body";
    
    public const string Authentication_ResetPassword_Title = "Authentication_ResetPassword_Title";
    
    public const string BatteryCommon_LowBatteryDescription = "BatteryCommon_LowBatteryDescription";
    
    public const string BatteryNotification_FiftyPercentLeftInLeftHi = "BatteryNotification_FiftyPercentLeftInLeftHi";
    
    public const string BatteryNotification_FiftyPercentLeftInLeftHiDescription = "BatteryNotification_FiftyPercentLeftInLeftHiDescription";
    
    public const string BatteryNotification_FiftyPercentLeftInRightHi = "BatteryNotification_FiftyPercentLeftInRightHi";
    
    public const string BatteryNotification_FiftyPercentLeftInRightHiDescription = "BatteryNotification_FiftyPercentLeftInRightHiDescription";
    
    public const string BatteryNotification_LowBatteryDisposableDescription = "BatteryNotification_LowBatteryDisposableDescription";
    
    public const string BatteryNotification_LowBatteryInLeftHiHeader = "BatteryNotification_LowBatteryInLeftHiHeader";
    
    public const string BatteryNotification_LowBatteryInRightHiHeader = "BatteryNotification_LowBatteryInRightHiHeader";
    
    public const string BatteryNotification_LowBatteryRechargeableDescription = "BatteryNotification_LowBatteryRechargeableDescription";
    
    public const string BatteryNotification_TenPercentLeftInLeftHi = "BatteryNotification_TenPercentLeftInLeftHi";
    
    public const string BatteryNotification_TenPercentLeftInRightHi = "BatteryNotification_TenPercentLeftInRightHi";
    
    public const string BatteryNotification_ThirtyPercentLeftInLeftHi = "BatteryNotification_ThirtyPercentLeftInLeftHi";
    
    public const string BatteryNotification_ThirtyPercentLeftInLeftHiDescription = "BatteryNotification_ThirtyPercentLeftInLeftHiDescription";
    
    public const string BatteryNotification_ThirtyPercentLeftInRightHi = "BatteryNotification_ThirtyPercentLeftInRightHi";
    
    public const string BatteryNotification_ThirtyPercentLeftInRightHiDescription = "BatteryNotification_ThirtyPercentLeftInRightHiDescription";
    
    public const string BatteryNotification_TwentyPercentLeftInLeftHi = "BatteryNotification_TwentyPercentLeftInLeftHi";
    
    public const string BatteryNotification_TwentyPercentLeftInLeftHiDescription = "BatteryNotification_TwentyPercentLeftInLeftHiDescription";
    
    public const string BatteryNotification_TwentyPercentLeftInRightHi = "BatteryNotification_TwentyPercentLeftInRightHi";
    
    public const string BatteryNotification_TwentyPercentLeftInRightHiDescription = "BatteryNotification_TwentyPercentLeftInRightHiDescription";
    
    public const string BeforeWeStart_PageTitle = "BeforeWeStart_PageTitle";
    
    public const string BluetoothPermissionDialog_MessageText = "BluetoothPermissionDialog_MessageText";
    
    public const string Common_AboutTheApp = "Common_AboutTheApp";
    
    public const string Common_Agree = "Common_Agree";
    
    public const string Common_Allow = "Common_Allow";
    
    public const string Common_AllowBluetoothUse = "Common_AllowBluetoothUse";
    
    public const string Common_Back = "Common_Back";
    
    public const string Common_Cancel = "Common_Cancel";
    
    public const string Common_CompleteTheUpdate = "Common_CompleteTheUpdate";
    
    public const string Common_ConnectYourHearingAids = "Common_ConnectYourHearingAids";
    
    public const string Common_ContactSupport = "Common_ContactSupport";
    
    public const string Common_Continue = "Common_Continue";
    
    public const string Common_DayAbbrev = "Common_DayAbbrev";
    
    public const string Common_FittingRecovery_DescriptionTextFirst = "Common_FittingRecovery_DescriptionTextFirst";
    
    public const string Common_FittingRecovery_DescriptionTextSecond = "Common_FittingRecovery_DescriptionTextSecond";
    
    public const string Common_FittingRecovery_PrimaryButtonText = "Common_FittingRecovery_PrimaryButtonText";
    
    public const string Common_FittingRecovery_Title = "Common_FittingRecovery_Title";
    
    public const string Common_FridayShortestAbbrev = "Common_FridayShortestAbbrev";
    
    public const string Common_GoToSettings = "Common_GoToSettings";
    
    public const string Common_HIsDisconnected = "Common_HIsDisconnected";
    
    public const string Common_HearingAidUpdates = "Common_HearingAidUpdates";
    
    public const string Common_HoursAbbrev = "Common_HoursAbbrev";
    
    public const string Common_Leave = "Common_Leave";
    
    public const string Common_LeaveTheApp = "Common_LeaveTheApp";
    
    public const string Common_Left = "Common_Left";
    
    public const string Common_LeftHearingAidMark = "Common_LeftHearingAidMark";
    
    public const string Common_Minutes = "Common_Minutes";
    
    public const string Common_MondayShortestAbbrev = "Common_MondayShortestAbbrev";
    
    public const string Common_MonthAbbrev = "Common_MonthAbbrev";
    
    public const string Common_Next = "Common_Next";
    
    public const string Common_No = "Common_No";
    
    public const string Common_NotFound = "Common_NotFound";
    
    public const string Common_NotNow = "Common_NotNow";
    
    public const string Common_Notifications = "Common_Notifications";
    
    public const string Common_Ok = "Common_Ok";
    
    public const string Common_OpenSettings = "Common_OpenSettings";
    
    public const string Common_Or = "Common_Or";
    
    public const string Common_Pair = "Common_Pair";
    
    public const string Common_PairLater = "Common_PairLater";
    
    public const string Common_PairYourHearingAids = "Common_PairYourHearingAids";
    
    public const string Common_PairingInstruction_GoToAccessibilitySection = "Common_PairingInstruction_GoToAccessibilitySection";
    
    public const string Common_PairingInstruction_ReturnToApp = "Common_PairingInstruction_ReturnToApp";
    
    public const string Common_PairingInstruction_SelectHearingAids = "Common_PairingInstruction_SelectHearingAids";
    
    public const string Common_PairingInstruction_TapHearingDevicesSection = "Common_PairingInstruction_TapHearingDevicesSection";
    
    public const string Common_PairingInstruction_TapOpenSettings = "Common_PairingInstruction_TapOpenSettings";
    
    public const string Common_PairingInstruction_TapPair = "Common_PairingInstruction_TapPair";
    
    public const string Common_PrivacyNotice = "Common_PrivacyNotice";
    
    public const string Common_RemoteAssistance = "Common_RemoteAssistance";
    
    public const string Common_ReturnToTheApp = "Common_ReturnToTheApp";
    
    public const string Common_Right = "Common_Right";
    
    public const string Common_RightHearingAidMark = "Common_RightHearingAidMark";
    
    public const string Common_SaturdayShortestAbbrev = "Common_SaturdayShortestAbbrev";
    
    public const string Common_Save = "Common_Save";
    
    public const string Common_Select = "Common_Select";
    
    public const string Common_Skip = "Common_Skip";
    
    public const string Common_SomethingWentWrong = "Common_SomethingWentWrong";
    
    public const string Common_StartHere = "Common_StartHere";
    
    public const string Common_SundayShortestAbbrev = "Common_SundayShortestAbbrev";
    
    public const string Common_ThursdayShortestAbbrev = "Common_ThursdayShortestAbbrev";
    
    public const string Common_Troubleshooting = "Common_Troubleshooting";
    
    public const string Common_TryAgain = "Common_TryAgain";
    
    public const string Common_TuesdayShortestAbbrev = "Common_TuesdayShortestAbbrev";
    
    public const string Common_TurnBluetoothOnView_BulletedListFirstRowNoSafeAreaText = "Common_TurnBluetoothOnView_BulletedListFirstRowNoSafeAreaText";
    
    public const string Common_TurnBluetoothOnView_BulletedListSecondRowText = "Common_TurnBluetoothOnView_BulletedListSecondRowText";
    
    public const string Common_TurnBluetoothOn_DescriptionText = "Common_TurnBluetoothOn_DescriptionText";
    
    public const string Common_TurnBluetoothOn_PrimaryButtonText = "Common_TurnBluetoothOn_PrimaryButtonText";
    
    public const string Common_TurnBluetoothOn_ScreenHeaderText = "Common_TurnBluetoothOn_ScreenHeaderText";
    
    public const string Common_UpdateApp = "Common_UpdateApp";
    
    public const string Common_UpdateFailed_AllFailedDuringApply = "Common_UpdateFailed_AllFailedDuringApply";
    
    public const string Common_UpdateFailed_LeftHiFailed = "Common_UpdateFailed_LeftHiFailed";
    
    public const string Common_UpdateFailed_Paragraph = "Common_UpdateFailed_Paragraph";
    
    public const string Common_UpdateFailed_RightHiFailed = "Common_UpdateFailed_RightHiFailed";
    
    public const string Common_UpdateYourApp = "Common_UpdateYourApp";
    
    public const string Common_WednesdayShortestAbbrev = "Common_WednesdayShortestAbbrev";
    
    public const string Common_WeekAbbrev = "Common_WeekAbbrev";
    
    public const string Common_Yes = "Common_Yes";
    
    public const string ContactSupport_BetaMail_Point1_Title = "ContactSupport_BetaMail_Point1_Title";
    
    public const string ContactSupport_BetaMail_Point2_Title = "ContactSupport_BetaMail_Point2_Title";
    
    public const string ContactSupport_BetaMail_Point3_Title = "ContactSupport_BetaMail_Point3_Title";
    
    public const string ContactSupport_BetaMail_Point4_Title = "ContactSupport_BetaMail_Point4_Title";
    
    public const string ContactSupport_BetaMail_Title = "ContactSupport_BetaMail_Title";
    
    public const string Details_BetaMail = "Details_BetaMail";
    
    public const string Equaliser_High = "Equaliser_High";
    
    public const string Equaliser_Low = "Equaliser_Low";
    
    public const string Equaliser_Mid = "Equaliser_Mid";
    
    public const string Equaliser_ValueFormat = "Equaliser_ValueFormat";
    
    public const string ForegroundService_Notification_Name = "ForegroundService_Notification_Name";
    
    public const string HearingAids_ChooseWhenYouWantToGetBatteryNotifications = "HearingAids_ChooseWhenYouWantToGetBatteryNotifications";
    
    public const string HearingAids_Common_BatteryNotificationSettings = "HearingAids_Common_BatteryNotificationSettings";
    
    public const string HearingAids_Common_FindMyHearingAids = "HearingAids_Common_FindMyHearingAids";
    
    public const string HearingAids_Common_HearingAidDetails = "HearingAids_Common_HearingAidDetails";
    
    public const string HearingAids_Common_HearingAidSettings = "HearingAids_Common_HearingAidSettings";
    
    public const string HearingAids_Common_HearingAidsTitle = "HearingAids_Common_HearingAidsTitle";
    
    public const string HearingAids_FindMyHearingAidsUnpairedHi_Description = "HearingAids_FindMyHearingAidsUnpairedHi_Description";
    
    public const string HearingAids_FindMyHearingAids_Disconnected = "HearingAids_FindMyHearingAids_Disconnected";
    
    public const string HearingAids_FindMyHearingAids_Far = "HearingAids_FindMyHearingAids_Far";
    
    public const string HearingAids_FindMyHearingAids_LastSeen = "HearingAids_FindMyHearingAids_LastSeen";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_FirstSection_Body = "HearingAids_FindMyHearingAids_LearnMore_FirstSection_Body";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_FirstSection_BulletPoint_1 = "HearingAids_FindMyHearingAids_LearnMore_FirstSection_BulletPoint_1";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_FirstSection_BulletPoint_2 = "HearingAids_FindMyHearingAids_LearnMore_FirstSection_BulletPoint_2";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_FirstSection_Title = "HearingAids_FindMyHearingAids_LearnMore_FirstSection_Title";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_SecondSection_Body = "HearingAids_FindMyHearingAids_LearnMore_SecondSection_Body";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_SecondSection_BulletPoint_1 = "HearingAids_FindMyHearingAids_LearnMore_SecondSection_BulletPoint_1";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_SecondSection_BulletPoint_2 = "HearingAids_FindMyHearingAids_LearnMore_SecondSection_BulletPoint_2";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_SecondSection_Precise = "HearingAids_FindMyHearingAids_LearnMore_SecondSection_Precise";
    
    public const string HearingAids_FindMyHearingAids_LearnMore_SecondSection_Title = "HearingAids_FindMyHearingAids_LearnMore_SecondSection_Title";
    
    public const string HearingAids_FindMyHearingAids_Near = "HearingAids_FindMyHearingAids_Near";
    
    public const string HearingAids_FindMyHearingAids_NowLabel = "HearingAids_FindMyHearingAids_NowLabel";
    
    public const string HearingAids_FindMyHearingAids_VeryNear = "HearingAids_FindMyHearingAids_VeryNear";
    
    public const string HearingAids_HearingAidsDetails_HiFirmwareLabel = "HearingAids_HearingAidsDetails_HiFirmwareLabel";
    
    public const string HearingAids_HearingAidsDetails_HiModelLabel = "HearingAids_HearingAidsDetails_HiModelLabel";
    
    public const string HearingAids_HearingAidsDetails_HiSerialNumberLabel = "HearingAids_HearingAidsDetails_HiSerialNumberLabel";
    
    public const string HearingAids_HearingAidsInfoView_TimeRemaining = "HearingAids_HearingAidsInfoView_TimeRemaining";
    
    public const string HearingAids_HearingAidsOverview_BatteryLevel = "HearingAids_HearingAidsOverview_BatteryLevel";
    
    public const string HearingAids_HearingAidsOverview_FindMyHearingAidsDescription = "HearingAids_HearingAidsOverview_FindMyHearingAidsDescription";
    
    public const string HearingAids_HearingAidsOverview_HearingAidUpdatesAfterUpdateFailed = "HearingAids_HearingAidsOverview_HearingAidUpdatesAfterUpdateFailed";
    
    public const string HearingAids_HearingAidsOverview_HearingAidUpdatesUpToDate = "HearingAids_HearingAidsOverview_HearingAidUpdatesUpToDate";
    
    public const string HearingAids_HearingAidsOverview_HearingAidUpdatesUpdateAvailable = "HearingAids_HearingAidsOverview_HearingAidUpdatesUpdateAvailable";
    
    public const string HearingAids_HearingAidsOverview_HiCharging = "HearingAids_HearingAidsOverview_HiCharging";
    
    public const string HearingAids_HearingAidsOverview_HiDisconnected = "HearingAids_HearingAidsOverview_HiDisconnected";
    
    public const string HearingAids_HearingAidsOverview_HiFullyCharged = "HearingAids_HearingAidsOverview_HiFullyCharged";
    
    public const string HearingAids_HearingAidsOverview_NoDataFromHearingAids = "HearingAids_HearingAidsOverview_NoDataFromHearingAids";
    
    public const string HearingAids_HearingAidsOverview_PairInstrumentsToSeeBattery = "HearingAids_HearingAidsOverview_PairInstrumentsToSeeBattery";
    
    public const string HearingAids_HearingAidsOverview_PairNewHearingAids = "HearingAids_HearingAidsOverview_PairNewHearingAids";
    
    public const string HearingAids_PairNewHearingAids_Button = "HearingAids_PairNewHearingAids_Button";
    
    public const string HearingAids_PairNewHearingAids_Instruction = "HearingAids_PairNewHearingAids_Instruction";
    
    public const string HearingAids_PairNewHearingAids_Title = "HearingAids_PairNewHearingAids_Title";
    
    public const string HearingAids_PhoneNotifications = "HearingAids_PhoneNotifications";
    
    public const string HearingAids_TapControl_AcceptCall = "HearingAids_TapControl_AcceptCall";
    
    public const string HearingAids_TapControl_AdjustReliefSoundsVolume = "HearingAids_TapControl_AdjustReliefSoundsVolume";
    
    public const string HearingAids_TapControl_AuracastBroadcast = "HearingAids_TapControl_AuracastBroadcast";
    
    public const string HearingAids_TapControl_ConsultYourHCP = "HearingAids_TapControl_ConsultYourHCP";
    
    public const string HearingAids_TapControl_DeclineCall = "HearingAids_TapControl_DeclineCall";
    
    public const string HearingAids_TapControl_DoubleTapToggleDescription = "HearingAids_TapControl_DoubleTapToggleDescription";
    
    public const string HearingAids_TapControl_DoubleTapToggleTitle = "HearingAids_TapControl_DoubleTapToggleTitle";
    
    public const string HearingAids_TapControl_EndBroadcast = "HearingAids_TapControl_EndBroadcast";
    
    public const string HearingAids_TapControl_EndCall = "HearingAids_TapControl_EndCall";
    
    public const string HearingAids_TapControl_FlightMode = "HearingAids_TapControl_FlightMode";
    
    public const string HearingAids_TapControl_HandlingCalls = "HearingAids_TapControl_HandlingCalls";
    
    public const string HearingAids_TapControl_HandlingCallsPickOrEndCalls = "HearingAids_TapControl_HandlingCallsPickOrEndCalls";
    
    public const string HearingAids_TapControl_HearingAidsTapControlDoubleTapText = "HearingAids_TapControl_HearingAidsTapControlDoubleTapText";
    
    public const string HearingAids_TapControl_IncomingCalls = "HearingAids_TapControl_IncomingCalls";
    
    public const string HearingAids_TapControl_LeftHiDisconnected = "HearingAids_TapControl_LeftHiDisconnected";
    
    public const string HearingAids_TapControl_MainFunction = "HearingAids_TapControl_MainFunction";
    
    public const string HearingAids_TapControl_MuteSurroundings = "HearingAids_TapControl_MuteSurroundings";
    
    public const string HearingAids_TapControl_None = "HearingAids_TapControl_None";
    
    public const string HearingAids_TapControl_OngoingCalls = "HearingAids_TapControl_OngoingCalls";
    
    public const string HearingAids_TapControl_PlayingSound = "HearingAids_TapControl_PlayingSound";
    
    public const string HearingAids_TapControl_ProgramDown = "HearingAids_TapControl_ProgramDown";
    
    public const string HearingAids_TapControl_ProgramUp = "HearingAids_TapControl_ProgramUp";
    
    public const string HearingAids_TapControl_RightHiDisconnected = "HearingAids_TapControl_RightHiDisconnected";
    
    public const string HearingAids_TapControl_Shutdown = "HearingAids_TapControl_Shutdown";
    
    public const string HearingAids_TapControl_TapTwice = "HearingAids_TapControl_TapTwice";
    
    public const string HearingAids_TapControl_TinnitusProgram = "HearingAids_TapControl_TinnitusProgram";
    
    public const string HearingAids_TapControl_Title = "HearingAids_TapControl_Title";
    
    public const string HearingAids_TapControl_TurnDownReliefSounds = "HearingAids_TapControl_TurnDownReliefSounds";
    
    public const string HearingAids_TapControl_TurnDownSurroundingsVolume = "HearingAids_TapControl_TurnDownSurroundingsVolume";
    
    public const string HearingAids_TapControl_TurnDownVolume = "HearingAids_TapControl_TurnDownVolume";
    
    public const string HearingAids_TapControl_TurnUpReliefSounds = "HearingAids_TapControl_TurnUpReliefSounds";
    
    public const string HearingAids_TapControl_TurnUpSurroundingsVolume = "HearingAids_TapControl_TurnUpSurroundingsVolume";
    
    public const string HearingAids_TapControl_TurnUpVolume = "HearingAids_TapControl_TurnUpVolume";
    
    public const string HearingAids_UnpairedHearingAidsBatteryNotification_Description = "HearingAids_UnpairedHearingAidsBatteryNotification_Description";
    
    public const string HearingAids_UnpairedHearingAids_Description = "HearingAids_UnpairedHearingAids_Description";
    
    public const string HearingAids_UnpairedHearingAids_GoToBluetoothSettings = "HearingAids_UnpairedHearingAids_GoToBluetoothSettings";
    
    public const string HearingFitness_Chart_AprilAbbreviation = "HearingFitness_Chart_AprilAbbreviation";
    
    public const string HearingFitness_Chart_AugustAbbreviation = "HearingFitness_Chart_AugustAbbreviation";
    
    public const string HearingFitness_Chart_DecemberAbbreviation = "HearingFitness_Chart_DecemberAbbreviation";
    
    public const string HearingFitness_Chart_FebruaryAbbreviation = "HearingFitness_Chart_FebruaryAbbreviation";
    
    public const string HearingFitness_Chart_JanuaryAbbreviation = "HearingFitness_Chart_JanuaryAbbreviation";
    
    public const string HearingFitness_Chart_JulyAbbreviation = "HearingFitness_Chart_JulyAbbreviation";
    
    public const string HearingFitness_Chart_JuneAbbreviation = "HearingFitness_Chart_JuneAbbreviation";
    
    public const string HearingFitness_Chart_MarchAbbreviation = "HearingFitness_Chart_MarchAbbreviation";
    
    public const string HearingFitness_Chart_MayAbbreviation = "HearingFitness_Chart_MayAbbreviation";
    
    public const string HearingFitness_Chart_NovemberAbbreviation = "HearingFitness_Chart_NovemberAbbreviation";
    
    public const string HearingFitness_Chart_OctoberAbbreviation = "HearingFitness_Chart_OctoberAbbreviation";
    
    public const string HearingFitness_Chart_SeptemberAbbreviation = "HearingFitness_Chart_SeptemberAbbreviation";
    
    public const string HearingFitness_Common_HearingFitnessTitle = "HearingFitness_Common_HearingFitnessTitle";
    
    public const string HearingFitness_Common_WearingTimeTitle = "HearingFitness_Common_WearingTimeTitle";
    
    public const string HearingFitness_DailyGoal_ChangeGoal = "HearingFitness_DailyGoal_ChangeGoal";
    
    public const string HearingFitness_DailyGoal_Notice = "HearingFitness_DailyGoal_Notice";
    
    public const string HearingFitness_DailyGoal_Paragraph = "HearingFitness_DailyGoal_Paragraph";
    
    public const string HearingFitness_DailyGoal_SetGoal = "HearingFitness_DailyGoal_SetGoal";
    
    public const string HearingFitness_DailyGoal_Title = "HearingFitness_DailyGoal_Title";
    
    public const string HearingFitness_DailyOverview = "HearingFitness_DailyOverview";
    
    public const string HearingFitness_DailyOverview_NoData = "HearingFitness_DailyOverview_NoData";
    
    public const string HearingFitness_Dashboard_WearingTimeInfo = "HearingFitness_Dashboard_WearingTimeInfo";
    
    public const string HearingFitness_LearnMore_HearingFitnessSection_Paragraph1 = "HearingFitness_LearnMore_HearingFitnessSection_Paragraph1";
    
    public const string HearingFitness_LearnMore_HearingFitnessSection_Paragraph2 = "HearingFitness_LearnMore_HearingFitnessSection_Paragraph2";
    
    public const string HearingFitness_LearnMore_HearingFitness_Title = "HearingFitness_LearnMore_HearingFitness_Title";
    
    public const string HearingFitness_Legend_ApproximateWearingTime = "HearingFitness_Legend_ApproximateWearingTime";
    
    public const string HearingFitness_Legend_AverageDailyWearingTime = "HearingFitness_Legend_AverageDailyWearingTime";
    
    public const string HearingFitness_Legend_DailyGoal = "HearingFitness_Legend_DailyGoal";
    
    public const string HearingFitness_Legend_DailyGoalAchieved = "HearingFitness_Legend_DailyGoalAchieved";
    
    public const string HearingFitness_Legend_DailyGoalNotAchieved = "HearingFitness_Legend_DailyGoalNotAchieved";
    
    public const string HearingFitness_Legend_GoalAchieved = "HearingFitness_Legend_GoalAchieved";
    
    public const string HearingFitness_Legend_GoalNotAchieved = "HearingFitness_Legend_GoalNotAchieved";
    
    public const string HearingFitness_Legend_TimeRange = "HearingFitness_Legend_TimeRange";
    
    public const string HearingFitness_Notification_DailyGoalNotAchieved3DaysMessage = "HearingFitness_Notification_DailyGoalNotAchieved3DaysMessage";
    
    public const string HearingFitness_Notification_DailyGoalNotAchieved3DaysTitle = "HearingFitness_Notification_DailyGoalNotAchieved3DaysTitle";
    
    public const string HearingFitness_Notification_DailyGoalNotAchieved6DaysMessage = "HearingFitness_Notification_DailyGoalNotAchieved6DaysMessage";
    
    public const string HearingFitness_Notification_DailyGoalNotAchieved6DaysTitle = "HearingFitness_Notification_DailyGoalNotAchieved6DaysTitle";
    
    public const string HearingFitness_Notification_GoalAchievedMessage = "HearingFitness_Notification_GoalAchievedMessage";
    
    public const string HearingFitness_Notification_GoalAchievedTitle = "HearingFitness_Notification_GoalAchievedTitle";
    
    public const string HearingFitness_Notification_InvitationMessage = "HearingFitness_Notification_InvitationMessage";
    
    public const string HearingFitness_Notification_InvitationTitle = "HearingFitness_Notification_InvitationTitle";
    
    public const string HearingFitness_Notification_MonthReportMessage = "HearingFitness_Notification_MonthReportMessage";
    
    public const string HearingFitness_Notification_MonthReportTitle = "HearingFitness_Notification_MonthReportTitle";
    
    public const string HearingFitness_Notification_ProgressFeedbackMessage = "HearingFitness_Notification_ProgressFeedbackMessage";
    
    public const string HearingFitness_Notification_ProgressFeedbackTitle = "HearingFitness_Notification_ProgressFeedbackTitle";
    
    public const string HearingFitness_Notification_ReminderToConnectMessage = "HearingFitness_Notification_ReminderToConnectMessage";
    
    public const string HearingFitness_Notification_ReminderToConnectTitle = "HearingFitness_Notification_ReminderToConnectTitle";
    
    public const string HearingFitness_Notification_WeekReportMessage = "HearingFitness_Notification_WeekReportMessage";
    
    public const string HearingFitness_Notification_WeekReportTitle = "HearingFitness_Notification_WeekReportTitle";
    
    public const string HearingFitness_Onboarding_HearingFitness_Description = "HearingFitness_Onboarding_HearingFitness_Description";
    
    public const string HearingFitness_Onboarding_HearingHealth_Title = "HearingFitness_Onboarding_HearingHealth_Title";
    
    public const string HearingFitness_Onboarding_WearTime_Desc = "HearingFitness_Onboarding_WearTime_Desc";
    
    public const string HearingFitness_Onboarding_WearTime_Title = "HearingFitness_Onboarding_WearTime_Title";
    
    public const string HearingFitness_WearTimeNotice_ConfidenceBandInfo = "HearingFitness_WearTimeNotice_ConfidenceBandInfo";
    
    public const string HearingFitness_WearTimeNotice_DailyGoalAchieved = "HearingFitness_WearTimeNotice_DailyGoalAchieved";
    
    public const string HearingFitness_WearTimeNotice_DailyNoData = "HearingFitness_WearTimeNotice_DailyNoData";
    
    public const string HearingFitness_WearTimeNotice_InaccurateData = "HearingFitness_WearTimeNotice_InaccurateData";
    
    public const string HearingFitness_WearTimeNotice_WeeklyNeutral = "HearingFitness_WearTimeNotice_WeeklyNeutral";
    
    public const string HearingFitness_WearTimeNotice_WeeklyNoData = "HearingFitness_WearTimeNotice_WeeklyNoData";
    
    public const string HearingFitness_WearingTimeLearnMore_HowWeCalculateDataSection_Paragraph1 = "HearingFitness_WearingTimeLearnMore_HowWeCalculateDataSection_Paragraph1";
    
    public const string HearingFitness_WearingTimeLearnMore_HowWeCalculateDataSection_Paragraph2 = "HearingFitness_WearingTimeLearnMore_HowWeCalculateDataSection_Paragraph2";
    
    public const string HearingFitness_WearingTimeLearnMore_HowWeCalculateDataSection_Paragraph3 = "HearingFitness_WearingTimeLearnMore_HowWeCalculateDataSection_Paragraph3";
    
    public const string HearingFitness_WearingTimeLearnMore_HowWeCalculateData_Title = "HearingFitness_WearingTimeLearnMore_HowWeCalculateData_Title";
    
    public const string HearingFitness_WearingTimeLearnMore_TypesOfCharts_BarChart = "HearingFitness_WearingTimeLearnMore_TypesOfCharts_BarChart";
    
    public const string HearingFitness_WearingTimeLearnMore_TypesOfCharts_ConfidenceBand = "HearingFitness_WearingTimeLearnMore_TypesOfCharts_ConfidenceBand";
    
    public const string HearingFitness_WearingTimeLearnMore_TypesOfCharts_Title = "HearingFitness_WearingTimeLearnMore_TypesOfCharts_Title";
    
    public const string HearingFitness_WearingTime_TotalTime = "HearingFitness_WearingTime_TotalTime";
    
    public const string HelpAndSupport_InstructionsForUse = "HelpAndSupport_InstructionsForUse";
    
    public const string HelpAndSupport_Title = "HelpAndSupport_Title";
    
    public const string HelpAndSupport_VideoTutorial = "HelpAndSupport_VideoTutorial";
    
    public const string InAppNotifications_InAppNotifications_Today = "InAppNotifications_InAppNotifications_Today";
    
    public const string Language_Code = "Language_Code";
    
    public const string LearnMore = "LearnMore";
    
    public const string LocalNotifications_RepetetiveDisconnecion_Message = "LocalNotifications_RepetetiveDisconnecion_Message";
    
    public const string LocalNotifications_RepetetiveDisconnecion_Title = "LocalNotifications_RepetetiveDisconnecion_Title";
    
    public const string LocationAlwaysPermission_TitleText = "LocationAlwaysPermission_TitleText";
    
    public const string LocationWhenInUsePermission_TitleText = "LocationWhenInUsePermission_TitleText";
    
    public const string MenuMore_HearingFitness_Desc = "MenuMore_HearingFitness_Desc";
    
    public const string MenuMore_HelpSupport_Desc = "MenuMore_HelpSupport_Desc";
    
    public const string MenuMore_HelpSupport_Title = "MenuMore_HelpSupport_Title";
    
    public const string MenuMore_ImportantNews = "MenuMore_ImportantNews";
    
    public const string MenuMore_ImportantNews_BlankPageText = "MenuMore_ImportantNews_BlankPageText";
    
    public const string MenuMore_MyProfile = "MenuMore_MyProfile";
    
    public const string MenuMore_RemoteVisit_Desc = "MenuMore_RemoteVisit_Desc";
    
    public const string MenuMore_Title = "MenuMore_Title";
    
    public const string NotificationsPermissionDialog_MessageText = "NotificationsPermissionDialog_MessageText";
    
    public const string NotificationsPermissionDialog_TitleText = "NotificationsPermissionDialog_TitleText";
    
    public const string OpenSourceSoftware_UpdateInfo = "OpenSourceSoftware_UpdateInfo";
    
    public const string PairingFlow_CheckTheBatteriesView_ConfirmButtonText = "PairingFlow_CheckTheBatteriesView_ConfirmButtonText";
    
    public const string PairingFlow_CheckTheBatteriesView_HeaderText = "PairingFlow_CheckTheBatteriesView_HeaderText";
    
    public const string PairingFlow_CheckTheBatteriesView_MessageLabelText = "PairingFlow_CheckTheBatteriesView_MessageLabelText";
    
    public const string PairingFlow_ClearBluetoothCache_Instruction1 = "PairingFlow_ClearBluetoothCache_Instruction1";
    
    public const string PairingFlow_ClearBluetoothCache_Instruction2 = "PairingFlow_ClearBluetoothCache_Instruction2";
    
    public const string PairingFlow_ClearBluetoothCache_Instruction3 = "PairingFlow_ClearBluetoothCache_Instruction3";
    
    public const string PairingFlow_Common_CheckTheBatteries = "PairingFlow_Common_CheckTheBatteries";
    
    public const string PairingFlow_Common_ClearBluetoothCache = "PairingFlow_Common_ClearBluetoothCache";
    
    public const string PairingFlow_Common_ConnectingToDeviceText = "PairingFlow_Common_ConnectingToDeviceText";
    
    public const string PairingFlow_Common_RestartTheApp = "PairingFlow_Common_RestartTheApp";
    
    public const string PairingFlow_Common_RestartYourHearingAids = "PairingFlow_Common_RestartYourHearingAids";
    
    public const string PairingFlow_Common_TurnBluetoothOffAndOnAgain = "PairingFlow_Common_TurnBluetoothOffAndOnAgain";
    
    public const string PairingFlow_Common_TurnOffBluetoothInAllNearbyDevices = "PairingFlow_Common_TurnOffBluetoothInAllNearbyDevices";
    
    public const string PairingFlow_Common_UnpairHearingAidsFromMobileDevice = "PairingFlow_Common_UnpairHearingAidsFromMobileDevice";
    
    public const string PairingFlow_CompanionNotFound_TitleLeft = "PairingFlow_CompanionNotFound_TitleLeft";
    
    public const string PairingFlow_CompanionNotFound_TitleRight = "PairingFlow_CompanionNotFound_TitleRight";
    
    public const string PairingFlow_ConfirmHearingAids_HeaderMonoText = "PairingFlow_ConfirmHearingAids_HeaderMonoText";
    
    public const string PairingFlow_ConfirmHearingAids_HeaderText = "PairingFlow_ConfirmHearingAids_HeaderText";
    
    public const string PairingFlow_ConfirmHearingAids_HiDetectedStateLabel = "PairingFlow_ConfirmHearingAids_HiDetectedStateLabel";
    
    public const string PairingFlow_ConfirmHearingAids_HiNotDetectedStateLabel = "PairingFlow_ConfirmHearingAids_HiNotDetectedStateLabel";
    
    public const string PairingFlow_ConfirmHearingAids_LabelModelText = "PairingFlow_ConfirmHearingAids_LabelModelText";
    
    public const string PairingFlow_ConfirmHearingAids_LabelNameText = "PairingFlow_ConfirmHearingAids_LabelNameText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_DescriptionText = "PairingFlow_ConnectingToHearingAidsView_DescriptionText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_FullFailureDescriptionText = "PairingFlow_ConnectingToHearingAidsView_FullFailureDescriptionText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_FullFailureScreenHeaderText = "PairingFlow_ConnectingToHearingAidsView_FullFailureScreenHeaderText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_FullSuccessDescriptionText = "PairingFlow_ConnectingToHearingAidsView_FullSuccessDescriptionText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_FullSuccessScreenHeaderText = "PairingFlow_ConnectingToHearingAidsView_FullSuccessScreenHeaderText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_LeftSuccessDescriptionText = "PairingFlow_ConnectingToHearingAidsView_LeftSuccessDescriptionText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_LeftSuccessScreenHeaderText = "PairingFlow_ConnectingToHearingAidsView_LeftSuccessScreenHeaderText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_OnlyLeftSuccessScreenHeaderText = "PairingFlow_ConnectingToHearingAidsView_OnlyLeftSuccessScreenHeaderText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_OnlyRightSuccessScreenHeaderText = "PairingFlow_ConnectingToHearingAidsView_OnlyRightSuccessScreenHeaderText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_PartialSuccessDescriptionText = "PairingFlow_ConnectingToHearingAidsView_PartialSuccessDescriptionText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_RightSuccessDescriptionText = "PairingFlow_ConnectingToHearingAidsView_RightSuccessDescriptionText";
    
    public const string PairingFlow_ConnectingToHearingAidsView_RightSuccessScreenHeaderText = "PairingFlow_ConnectingToHearingAidsView_RightSuccessScreenHeaderText";
    
    public const string PairingFlow_DetectingHearingAids_Description = "PairingFlow_DetectingHearingAids_Description";
    
    public const string PairingFlow_DetectingHearingAids_HeaderText = "PairingFlow_DetectingHearingAids_HeaderText";
    
    public const string PairingFlow_DetectingHearingAids_ProgressFailedText = "PairingFlow_DetectingHearingAids_ProgressFailedText";
    
    public const string PairingFlow_DetectingHearingAids_ProgressStep0Text = "PairingFlow_DetectingHearingAids_ProgressStep0Text";
    
    public const string PairingFlow_DetectingHearingAids_ProgressStep1Text = "PairingFlow_DetectingHearingAids_ProgressStep1Text";
    
    public const string PairingFlow_DetectingHearingAids_ProgressStep2Text = "PairingFlow_DetectingHearingAids_ProgressStep2Text";
    
    public const string PairingFlow_DetectingHearingAids_ProgressStep3Text = "PairingFlow_DetectingHearingAids_ProgressStep3Text";
    
    public const string PairingFlow_DetectingHearingAids_ProgressStep4Text = "PairingFlow_DetectingHearingAids_ProgressStep4Text";
    
    public const string PairingFlow_HearingAidsUnsupported_DescriptionText1 = "PairingFlow_HearingAidsUnsupported_DescriptionText1";
    
    public const string PairingFlow_HearingAidsUnsupported_DescriptionText2 = "PairingFlow_HearingAidsUnsupported_DescriptionText2";
    
    public const string PairingFlow_HearingAidsUnsupported_PrimaryButtonText = "PairingFlow_HearingAidsUnsupported_PrimaryButtonText";
    
    public const string PairingFlow_HearingAidsUnsupported_ScreenHeaderText = "PairingFlow_HearingAidsUnsupported_ScreenHeaderText";
    
    public const string PairingFlow_PairWithHearingAidsPage_FirstCaption = "PairingFlow_PairWithHearingAidsPage_FirstCaption";
    
    public const string PairingFlow_PairWithHearingAidsPage_Header = "PairingFlow_PairWithHearingAidsPage_Header";
    
    public const string PairingFlow_PairWithHearingAidsPage_PrimaryButton = "PairingFlow_PairWithHearingAidsPage_PrimaryButton";
    
    public const string PairingFlow_PairWithHearingAidsPage_Title = "PairingFlow_PairWithHearingAidsPage_Title";
    
    public const string PairingFlow_PairingInstructions_Title = "PairingFlow_PairingInstructions_Title";
    
    public const string PairingFlow_RestartApp_IOS_InstructionStep1_WithHomeButton = "PairingFlow_RestartApp_IOS_InstructionStep1_WithHomeButton";
    
    public const string PairingFlow_RestartApp_IOS_InstructionStep1_WithoutHomeButton = "PairingFlow_RestartApp_IOS_InstructionStep1_WithoutHomeButton";
    
    public const string PairingFlow_RestartApp_IOS_InstructionStep2 = "PairingFlow_RestartApp_IOS_InstructionStep2";
    
    public const string PairingFlow_RestartApp_IOS_InstructionStep3 = "PairingFlow_RestartApp_IOS_InstructionStep3";
    
    public const string PairingFlow_RestartPhone_Android_Step1 = "PairingFlow_RestartPhone_Android_Step1";
    
    public const string PairingFlow_RestartPhone_Android_Step2 = "PairingFlow_RestartPhone_Android_Step2";
    
    public const string PairingFlow_RestartPhone_IOS_Step1 = "PairingFlow_RestartPhone_IOS_Step1";
    
    public const string PairingFlow_RestartPhone_IOS_Step2 = "PairingFlow_RestartPhone_IOS_Step2";
    
    public const string PairingFlow_RestartPhone_IOS_Step3 = "PairingFlow_RestartPhone_IOS_Step3";
    
    public const string PairingFlow_SelectHearingAids_DescriptionBoldedText = "PairingFlow_SelectHearingAids_DescriptionBoldedText";
    
    public const string PairingFlow_SelectHearingAids_DescriptionNormalText = "PairingFlow_SelectHearingAids_DescriptionNormalText";
    
    public const string PairingFlow_SelectHearingAids_HeaderText = "PairingFlow_SelectHearingAids_HeaderText";
    
    public const string PairingFlow_SelectHearingAids_PrimaryButtonText = "PairingFlow_SelectHearingAids_PrimaryButtonText";
    
    public const string PairingFlow_SelectHearingAids_TertiaryButtonText = "PairingFlow_SelectHearingAids_TertiaryButtonText";
    
    public const string PairingFlow_TroubleshootingCheckTheBatteries_Label = "PairingFlow_TroubleshootingCheckTheBatteries_Label";
    
    public const string PairingFlow_Troubleshooting_Follow3rules_Step1 = "PairingFlow_Troubleshooting_Follow3rules_Step1";
    
    public const string PairingFlow_Troubleshooting_Follow3rules_Step2 = "PairingFlow_Troubleshooting_Follow3rules_Step2";
    
    public const string PairingFlow_Troubleshooting_Follow3rules_Step3 = "PairingFlow_Troubleshooting_Follow3rules_Step3";
    
    public const string PairingFlow_Troubleshooting_HideOtherSolutions = "PairingFlow_Troubleshooting_HideOtherSolutions";
    
    public const string PairingFlow_Troubleshooting_IfSolutionsAboveDontHelp = "PairingFlow_Troubleshooting_IfSolutionsAboveDontHelp";
    
    public const string PairingFlow_Troubleshooting_IfThatDoesntHelp = "PairingFlow_Troubleshooting_IfThatDoesntHelp";
    
    public const string PairingFlow_Troubleshooting_MostLikelySolutionsTitle = "PairingFlow_Troubleshooting_MostLikelySolutionsTitle";
    
    public const string PairingFlow_Troubleshooting_RestartYourMobileDevice = "PairingFlow_Troubleshooting_RestartYourMobileDevice";
    
    public const string PairingFlow_Troubleshooting_ShowOtherSolutions = "PairingFlow_Troubleshooting_ShowOtherSolutions";
    
    public const string PairingFlow_Troubleshooting_TurnOffAllOtherBluetoothDevices = "PairingFlow_Troubleshooting_TurnOffAllOtherBluetoothDevices";
    
    public const string PairingFlow_Troubleshooting_TurnOffNearbyDevices_Information = "PairingFlow_Troubleshooting_TurnOffNearbyDevices_Information";
    
    public const string PairingFlow_Troubleshooting_TurnOffNearbyDevices_Instruction = "PairingFlow_Troubleshooting_TurnOffNearbyDevices_Instruction";
    
    public const string PairingFlow_Troubleshooting_TurnOffNearbyDevices_Title = "PairingFlow_Troubleshooting_TurnOffNearbyDevices_Title";
    
    public const string PairingFlow_UnpairHearingAids_Button = "PairingFlow_UnpairHearingAids_Button";
    
    public const string PairingFlow_UnpairHearingAids_Instructions_1 = "PairingFlow_UnpairHearingAids_Instructions_1";
    
    public const string PairingFlow_UnpairHearingAids_Instructions_2 = "PairingFlow_UnpairHearingAids_Instructions_2";
    
    public const string PairingFlow_UnpairHearingAids_Title = "PairingFlow_UnpairHearingAids_Title";
    
    public const string PairingFlow_UnpairedHearingAids_PairNowButtonTitle = "PairingFlow_UnpairedHearingAids_PairNowButtonTitle";
    
    public const string ParingFlow_SelectHearingAids_WaitingForPartner = "ParingFlow_SelectHearingAids_WaitingForPartner";
    
    public const string ParingFlow_TurnBluetoothOffAndOn_FirstInstructionStepLabel_iOS_HomeButton = "ParingFlow_TurnBluetoothOffAndOn_FirstInstructionStepLabel_iOS_HomeButton";
    
    public const string ParingFlow_TurnBluetoothOffAndOn_FirstInstructionStepLabel_iOS_Notch = "ParingFlow_TurnBluetoothOffAndOn_FirstInstructionStepLabel_iOS_Notch";
    
    public const string ParingFlow_TurnBluetoothOffAndOn_SecondInstructionStepLabel = "ParingFlow_TurnBluetoothOffAndOn_SecondInstructionStepLabel";
    
    public const string ParingInstructions_HeaderText = "ParingInstructions_HeaderText";
    
    public const string Permission_CameraDialog_DescriptionSettings = "Permission_CameraDialog_DescriptionSettings";
    
    public const string Permissions_CameraDialog_Description = "Permissions_CameraDialog_Description";
    
    public const string Permissions_CameraDialog_Header = "Permissions_CameraDialog_Header";
    
    public const string Permissions_IgnoreBatteryOptimizationsDialog_Header = "Permissions_IgnoreBatteryOptimizationsDialog_Header";
    
    public const string Permissions_IgnoreBatteryOptimizations_DescriptionSettings = "Permissions_IgnoreBatteryOptimizations_DescriptionSettings";
    
    public const string Permissions_LocalNetworkUsage_Description = "Permissions_LocalNetworkUsage_Description";
    
    public const string Permissions_MicrophoneDialog_Description = "Permissions_MicrophoneDialog_Description";
    
    public const string Permissions_MicrophoneDialog_DescriptionSettings = "Permissions_MicrophoneDialog_DescriptionSettings";
    
    public const string Permissions_MicrophoneDialog_Header = "Permissions_MicrophoneDialog_Header";
    
    public const string RemoteAssistance_BatteryCheck_ChangeDisposable = "RemoteAssistance_BatteryCheck_ChangeDisposable";
    
    public const string RemoteAssistance_BatteryCheck_ChangeDisposableInstruction = "RemoteAssistance_BatteryCheck_ChangeDisposableInstruction";
    
    public const string RemoteAssistance_BatteryCheck_ChargeMobile = "RemoteAssistance_BatteryCheck_ChargeMobile";
    
    public const string RemoteAssistance_BatteryCheck_ChargeMobileInstruction = "RemoteAssistance_BatteryCheck_ChargeMobileInstruction";
    
    public const string RemoteAssistance_BatteryCheck_ChargeRechargeable = "RemoteAssistance_BatteryCheck_ChargeRechargeable";
    
    public const string RemoteAssistance_BatteryCheck_ChargeRechargeableInstruction = "RemoteAssistance_BatteryCheck_ChargeRechargeableInstruction";
    
    public const string RemoteAssistance_BatteryCheck_Title = "RemoteAssistance_BatteryCheck_Title";
    
    public const string RemoteAssistance_ChatMessages_OnHold = "RemoteAssistance_ChatMessages_OnHold";
    
    public const string RemoteAssistance_Chat_MessageInputPlaceholder = "RemoteAssistance_Chat_MessageInputPlaceholder";
    
    public const string RemoteAssistance_ConnectHearingAids_Description = "RemoteAssistance_ConnectHearingAids_Description";
    
    public const string RemoteAssistance_ConnectHearingAids_DiscardButtonText = "RemoteAssistance_ConnectHearingAids_DiscardButtonText";
    
    public const string RemoteAssistance_ConsentToggle_Description = "RemoteAssistance_ConsentToggle_Description";
    
    public const string RemoteAssistance_ConsentToggle_Title = "RemoteAssistance_ConsentToggle_Title";
    
    public const string RemoteAssistance_Consent_Bullet_1 = "RemoteAssistance_Consent_Bullet_1";
    
    public const string RemoteAssistance_Consent_Bullet_2 = "RemoteAssistance_Consent_Bullet_2";
    
    public const string RemoteAssistance_Consent_Bullet_3 = "RemoteAssistance_Consent_Bullet_3";
    
    public const string RemoteAssistance_Consent_DisagreeButton = "RemoteAssistance_Consent_DisagreeButton";
    
    public const string RemoteAssistance_Consent_Find_Our_Contact = "RemoteAssistance_Consent_Find_Our_Contact";
    
    public const string RemoteAssistance_Consent_Paragraph_First = "RemoteAssistance_Consent_Paragraph_First";
    
    public const string RemoteAssistance_Consent_Paragraph_Second = "RemoteAssistance_Consent_Paragraph_Second";
    
    public const string RemoteAssistance_Consent_Title = "RemoteAssistance_Consent_Title";
    
    public const string RemoteAssistance_Consent_Withdraw_Your_Consent = "RemoteAssistance_Consent_Withdraw_Your_Consent";
    
    public const string RemoteAssistance_EndVisit_Description = "RemoteAssistance_EndVisit_Description";
    
    public const string RemoteAssistance_EndVisit_Title = "RemoteAssistance_EndVisit_Title";
    
    public const string RemoteAssistance_EuOffline_EndVisit = "RemoteAssistance_EuOffline_EndVisit";
    
    public const string RemoteAssistance_EuOffline_Leave = "RemoteAssistance_EuOffline_Leave";
    
    public const string RemoteAssistance_EuOffline_LostConnection = "RemoteAssistance_EuOffline_LostConnection";
    
    public const string RemoteAssistance_EuOffline_Reconnecting = "RemoteAssistance_EuOffline_Reconnecting";
    
    public const string RemoteAssistance_EuOffline_Title = "RemoteAssistance_EuOffline_Title";
    
    public const string RemoteAssistance_FittingRecovery_FirstParagraph_Fail = "RemoteAssistance_FittingRecovery_FirstParagraph_Fail";
    
    public const string RemoteAssistance_FittingRecovery_FirstParagraph_Success = "RemoteAssistance_FittingRecovery_FirstParagraph_Success";
    
    public const string RemoteAssistance_FittingRecovery_Notice = "RemoteAssistance_FittingRecovery_Notice";
    
    public const string RemoteAssistance_FittingRecovery_SecondParagraph_Fail = "RemoteAssistance_FittingRecovery_SecondParagraph_Fail";
    
    public const string RemoteAssistance_FittingRecovery_SecondParagraph_Success = "RemoteAssistance_FittingRecovery_SecondParagraph_Success";
    
    public const string RemoteAssistance_FittingRecovery_Subtitle_Fail = "RemoteAssistance_FittingRecovery_Subtitle_Fail";
    
    public const string RemoteAssistance_FittingRecovery_Subtitle_InProgress = "RemoteAssistance_FittingRecovery_Subtitle_InProgress";
    
    public const string RemoteAssistance_FittingRecovery_Subtitle_Success = "RemoteAssistance_FittingRecovery_Subtitle_Success";
    
    public const string RemoteAssistance_FittingRecovery_Title = "RemoteAssistance_FittingRecovery_Title";
    
    public const string RemoteAssistance_HcpOffline_EndVisit = "RemoteAssistance_HcpOffline_EndVisit";
    
    public const string RemoteAssistance_HcpOffline_Reconnecting = "RemoteAssistance_HcpOffline_Reconnecting";
    
    public const string RemoteAssistance_HcpOffline_Title = "RemoteAssistance_HcpOffline_Title";
    
    public const string RemoteAssistance_HcpView_HcpCameraDisabled = "RemoteAssistance_HcpView_HcpCameraDisabled";
    
    public const string RemoteAssistance_InSituCorruptedHi_Title = "RemoteAssistance_InSituCorruptedHi_Title";
    
    public const string RemoteAssistance_InSitu_Description1 = "RemoteAssistance_InSitu_Description1";
    
    public const string RemoteAssistance_InSitu_Description2 = "RemoteAssistance_InSitu_Description2";
    
    public const string RemoteAssistance_InSitu_RestartHearingAids = "RemoteAssistance_InSitu_RestartHearingAids";
    
    public const string RemoteAssistance_InSitu_Title = "RemoteAssistance_InSitu_Title";
    
    public const string RemoteAssistance_LearnMore_HowDoesRA = "RemoteAssistance_LearnMore_HowDoesRA";
    
    public const string RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkDescriptionParagraph_1 = "RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkDescriptionParagraph_1";
    
    public const string RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkDescriptionParagraph_2 = "RemoteAssistance_LearnMore_HowDoesRemoteFittingWorkDescriptionParagraph_2";
    
    public const string RemoteAssistance_LearnMore_WhatIsRA = "RemoteAssistance_LearnMore_WhatIsRA";
    
    public const string RemoteAssistance_LearnMore_WhatIsRemoteFittingDescription = "RemoteAssistance_LearnMore_WhatIsRemoteFittingDescription";
    
    public const string RemoteAssistance_LearnMore_WhatIsRemoteFittingNotice = "RemoteAssistance_LearnMore_WhatIsRemoteFittingNotice";
    
    public const string RemoteAssistance_LearnMore_WhatRALetsYouDo = "RemoteAssistance_LearnMore_WhatRALetsYouDo";
    
    public const string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_1 = "RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_1";
    
    public const string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_2 = "RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_2";
    
    public const string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_3 = "RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_3";
    
    public const string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_4 = "RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_4";
    
    public const string RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_5 = "RemoteAssistance_LearnMore_WhatRemoteFittingLetsYouDoBullet_5";
    
    public const string RemoteAssistance_UpdateApp_ButtonUpdate = "RemoteAssistance_UpdateApp_ButtonUpdate";
    
    public const string RemoteAssistance_UpdateApp_Caption = "RemoteAssistance_UpdateApp_Caption";
    
    public const string RemoteAssistance_UpdateApp_Title = "RemoteAssistance_UpdateApp_Title";
    
    public const string RemoteAssistance_VisitNotification_ContentTitle = "RemoteAssistance_VisitNotification_ContentTitle";
    
    public const string RemoteAssistance_VisitNotification_SubText = "RemoteAssistance_VisitNotification_SubText";
    
    public const string RemoteAssistance_WaitingRoom_Notice = "RemoteAssistance_WaitingRoom_Notice";
    
    public const string RemoteAssistance_WaitingRoom_Notice_IosBluetoothWarning = "RemoteAssistance_WaitingRoom_Notice_IosBluetoothWarning";
    
    public const string RemoteAssistance_WaitingRoom_Subtitle = "RemoteAssistance_WaitingRoom_Subtitle";
    
    public const string RemoteAssistance_WaitingRoom_Title = "RemoteAssistance_WaitingRoom_Title";
    
    public const string RemoteAssistance_Welcome_ButtonLearnMore = "RemoteAssistance_Welcome_ButtonLearnMore";
    
    public const string RemoteAssistance_Welcome_ButtonSignIn = "RemoteAssistance_Welcome_ButtonSignIn";
    
    public const string RemoteAssistance_Welcome_ButtonSignUp = "RemoteAssistance_Welcome_ButtonSignUp";
    
    public const string RemoteAssistance_Welcome_ButtonVisit = "RemoteAssistance_Welcome_ButtonVisit";
    
    public const string RemoteAssistance_Welcome_Description = "RemoteAssistance_Welcome_Description";
    
    public const string RemoteAssistance_Welcome_Info = "RemoteAssistance_Welcome_Info";
    
    public const string RemoteControl_AuracastCouldntJoinEncrypted_Body = "RemoteControl_AuracastCouldntJoinEncrypted_Body";
    
    public const string RemoteControl_AuracastCouldntJoin_Body = "RemoteControl_AuracastCouldntJoin_Body";
    
    public const string RemoteControl_AuracastCouldntJoin_Subtitle = "RemoteControl_AuracastCouldntJoin_Subtitle";
    
    public const string RemoteControl_AuracastCouldntReconnect_Body1 = "RemoteControl_AuracastCouldntReconnect_Body1";
    
    public const string RemoteControl_AuracastDisconnect_Broadcast = "RemoteControl_AuracastDisconnect_Broadcast";
    
    public const string RemoteControl_AuracastDisconnect_Disconnect = "RemoteControl_AuracastDisconnect_Disconnect";
    
    public const string RemoteControl_AuracastInvalidCode_Description = "RemoteControl_AuracastInvalidCode_Description";
    
    public const string RemoteControl_AuracastInvalidCode_Title = "RemoteControl_AuracastInvalidCode_Title";
    
    public const string RemoteControl_AuracastJoin_Broadcast = "RemoteControl_AuracastJoin_Broadcast";
    
    public const string RemoteControl_AuracastJoin_Join = "RemoteControl_AuracastJoin_Join";
    
    public const string RemoteControl_AuracastJoin_JoinBroadcast = "RemoteControl_AuracastJoin_JoinBroadcast";
    
    public const string RemoteControl_AuracastQrScan_ScanQRCodeInstructions = "RemoteControl_AuracastQrScan_ScanQRCodeInstructions";
    
    public const string RemoteControl_AuracastQrScan_ScanQRCodeTitle = "RemoteControl_AuracastQrScan_ScanQRCodeTitle";
    
    public const string RemoteControl_AuracastTurnOffSounds_Description = "RemoteControl_AuracastTurnOffSounds_Description";
    
    public const string RemoteControl_AuracastTurnOffSounds_Step1 = "RemoteControl_AuracastTurnOffSounds_Step1";
    
    public const string RemoteControl_AuracastTurnOffSounds_Step2 = "RemoteControl_AuracastTurnOffSounds_Step2";
    
    public const string RemoteControl_AuracastTurnOffSounds_Title = "RemoteControl_AuracastTurnOffSounds_Title";
    
    public const string RemoteControl_Auracast_AuracastPageTitle = "RemoteControl_Auracast_AuracastPageTitle";
    
    public const string RemoteControl_Auracast_ContainerTitle = "RemoteControl_Auracast_ContainerTitle";
    
    public const string RemoteControl_Auracast_EncryptedBroadcastPrompt_Message = "RemoteControl_Auracast_EncryptedBroadcastPrompt_Message";
    
    public const string RemoteControl_Auracast_EncryptedBroadcastPrompt_Message_Retry = "RemoteControl_Auracast_EncryptedBroadcastPrompt_Message_Retry";
    
    public const string RemoteControl_Auracast_EncryptedBroadcastPrompt_Placeholder = "RemoteControl_Auracast_EncryptedBroadcastPrompt_Placeholder";
    
    public const string RemoteControl_Auracast_EncryptedBroadcastPrompt_Title = "RemoteControl_Auracast_EncryptedBroadcastPrompt_Title";
    
    public const string RemoteControl_Auracast_EncryptedBroadcastPrompt_Title_Retry = "RemoteControl_Auracast_EncryptedBroadcastPrompt_Title_Retry";
    
    public const string RemoteControl_Auracast_HighPriorityStreamText = "RemoteControl_Auracast_HighPriorityStreamText";
    
    public const string RemoteControl_Auracast_JoiningBroadcastSubtitle = "RemoteControl_Auracast_JoiningBroadcastSubtitle";
    
    public const string RemoteControl_Auracast_JoiningBroadcastText = "RemoteControl_Auracast_JoiningBroadcastText";
    
    public const string RemoteControl_Auracast_NearbyBroadcasts = "RemoteControl_Auracast_NearbyBroadcasts";
    
    public const string RemoteControl_Auracast_NoBroadcastsFound = "RemoteControl_Auracast_NoBroadcastsFound";
    
    public const string RemoteControl_Auracast_OtherStreamingOngoingNoticeDescription = "RemoteControl_Auracast_OtherStreamingOngoingNoticeDescription";
    
    public const string RemoteControl_Auracast_ReconnectingText = "RemoteControl_Auracast_ReconnectingText";
    
    public const string RemoteControl_Auracast_UseGuide = "RemoteControl_Auracast_UseGuide";
    
    public const string RemoteControl_Auracast_Volume = "RemoteControl_Auracast_Volume";
    
    public const string RemoteControl_ChangeDevice_Open = "RemoteControl_ChangeDevice_Open";
    
    public const string RemoteControl_ChangeDevice_Step1 = "RemoteControl_ChangeDevice_Step1";
    
    public const string RemoteControl_ChangeDevice_Step2 = "RemoteControl_ChangeDevice_Step2";
    
    public const string RemoteControl_ChangeDevice_Title = "RemoteControl_ChangeDevice_Title";
    
    public const string RemoteControl_Common_LearnMore = "RemoteControl_Common_LearnMore";
    
    public const string RemoteControl_Equaliser_Default = "RemoteControl_Equaliser_Default";
    
    public const string RemoteControl_Equaliser_Masker = "RemoteControl_Equaliser_Masker";
    
    public const string RemoteControl_Equaliser_Restore = "RemoteControl_Equaliser_Restore";
    
    public const string RemoteControl_Equaliser_Sound = "RemoteControl_Equaliser_Sound";
    
    public const string RemoteControl_Equaliser_Streaming = "RemoteControl_Equaliser_Streaming";
    
    public const string RemoteControl_HearingAidDesynchronizedBottomSheet_ContentFirstBullet = "RemoteControl_HearingAidDesynchronizedBottomSheet_ContentFirstBullet";
    
    public const string RemoteControl_HearingAidDesynchronizedBottomSheet_ContentParagraph = "RemoteControl_HearingAidDesynchronizedBottomSheet_ContentParagraph";
    
    public const string RemoteControl_HearingAidDesynchronizedBottomSheet_ContentSecondBullet = "RemoteControl_HearingAidDesynchronizedBottomSheet_ContentSecondBullet";
    
    public const string RemoteControl_HearingAidDesynchronizedBottomSheet_Title = "RemoteControl_HearingAidDesynchronizedBottomSheet_Title";
    
    public const string RemoteControl_HearingAidsSettings_HIVolumePersistencyDescription = "RemoteControl_HearingAidsSettings_HIVolumePersistencyDescription";
    
    public const string RemoteControl_HearingAidsSettings_HIVolumePersistencyTitle = "RemoteControl_HearingAidsSettings_HIVolumePersistencyTitle";
    
    public const string RemoteControl_ManageDeviceBottomSheet_AlreadyExistsValidationError = "RemoteControl_ManageDeviceBottomSheet_AlreadyExistsValidationError";
    
    public const string RemoteControl_ManageDeviceBottomSheet_CannotForgetDeviceAcceptButtonText = "RemoteControl_ManageDeviceBottomSheet_CannotForgetDeviceAcceptButtonText";
    
    public const string RemoteControl_ManageDeviceBottomSheet_CannotForgetDeviceHeader = "RemoteControl_ManageDeviceBottomSheet_CannotForgetDeviceHeader";
    
    public const string RemoteControl_ManageDeviceBottomSheet_CannotForgetDeviceText = "RemoteControl_ManageDeviceBottomSheet_CannotForgetDeviceText";
    
    public const string RemoteControl_ManageDeviceBottomSheet_ConfirmForgetDeviceButtonText = "RemoteControl_ManageDeviceBottomSheet_ConfirmForgetDeviceButtonText";
    
    public const string RemoteControl_ManageDeviceBottomSheet_DeviceName = "RemoteControl_ManageDeviceBottomSheet_DeviceName";
    
    public const string RemoteControl_ManageDeviceBottomSheet_DeviceNameHint = "RemoteControl_ManageDeviceBottomSheet_DeviceNameHint";
    
    public const string RemoteControl_ManageDeviceBottomSheet_EmptyValidationError = "RemoteControl_ManageDeviceBottomSheet_EmptyValidationError";
    
    public const string RemoteControl_ManageDeviceBottomSheet_ForgetDeviceButtonText = "RemoteControl_ManageDeviceBottomSheet_ForgetDeviceButtonText";
    
    public const string RemoteControl_ManageDeviceBottomSheet_ForgetDeviceHeader = "RemoteControl_ManageDeviceBottomSheet_ForgetDeviceHeader";
    
    public const string RemoteControl_ManageDeviceBottomSheet_MaxLengthValidationError = "RemoteControl_ManageDeviceBottomSheet_MaxLengthValidationError";
    
    public const string RemoteControl_ManageDeviceBottomSheet_Title = "RemoteControl_ManageDeviceBottomSheet_Title";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksFirstBulletDescription = "RemoteControl_MicrophoneEqualiserInstruction_HowItWorksFirstBulletDescription";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksFirstPartDescription = "RemoteControl_MicrophoneEqualiserInstruction_HowItWorksFirstPartDescription";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksSecondBulletDescription = "RemoteControl_MicrophoneEqualiserInstruction_HowItWorksSecondBulletDescription";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksSecondPartDescription = "RemoteControl_MicrophoneEqualiserInstruction_HowItWorksSecondPartDescription";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksThirdBulletDescription = "RemoteControl_MicrophoneEqualiserInstruction_HowItWorksThirdBulletDescription";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_HowItWorksTitle = "RemoteControl_MicrophoneEqualiserInstruction_HowItWorksTitle";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserFirstPartDescription = "RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserFirstPartDescription";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserSecondPartDescription = "RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserSecondPartDescription";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserThirdPartDescription = "RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserThirdPartDescription";
    
    public const string RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserTitle = "RemoteControl_MicrophoneEqualiserInstruction_StreamingEqualiserTitle";
    
    public const string RemoteControl_RecoveryState_LeftBodyContent = "RemoteControl_RecoveryState_LeftBodyContent";
    
    public const string RemoteControl_RecoveryState_LeftTitle = "RemoteControl_RecoveryState_LeftTitle";
    
    public const string RemoteControl_RecoveryState_RecoverButton = "RemoteControl_RecoveryState_RecoverButton";
    
    public const string RemoteControl_RecoveryState_RecoveryLaterButton = "RemoteControl_RecoveryState_RecoveryLaterButton";
    
    public const string RemoteControl_RecoveryState_RightBodyContent = "RemoteControl_RecoveryState_RightBodyContent";
    
    public const string RemoteControl_RecoveryState_RightTitle = "RemoteControl_RecoveryState_RightTitle";
    
    public const string RemoteControl_RecoveryState_SharedDescription = "RemoteControl_RecoveryState_SharedDescription";
    
    public const string RemoteControl_RemoteMicOff_Description = "RemoteControl_RemoteMicOff_Description";
    
    public const string RemoteControl_RemoteMicOff_Title = "RemoteControl_RemoteMicOff_Title";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_HowItWorksFirstParagraph = "RemoteControl_RemoteMicrophoneInstruction_HowItWorksFirstParagraph";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_HowItWorksSecondParagraph = "RemoteControl_RemoteMicrophoneInstruction_HowItWorksSecondParagraph";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_HowItWorksTitle = "RemoteControl_RemoteMicrophoneInstruction_HowItWorksTitle";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneFirstParagraph = "RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneFirstParagraph";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneSecondParagraph = "RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneSecondParagraph";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneThirdParagraph = "RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneThirdParagraph";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneTitle = "RemoteControl_RemoteMicrophoneInstruction_RemoteMicrophoneTitle";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_TroubleshootingFirstParagraph = "RemoteControl_RemoteMicrophoneInstruction_TroubleshootingFirstParagraph";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_TroubleshootingSecondParagraph = "RemoteControl_RemoteMicrophoneInstruction_TroubleshootingSecondParagraph";
    
    public const string RemoteControl_RemoteMicrophoneInstruction_TroubleshootingTitle = "RemoteControl_RemoteMicrophoneInstruction_TroubleshootingTitle";
    
    public const string RemoteControl_RemoteMicrophone_Description = "RemoteControl_RemoteMicrophone_Description";
    
    public const string RemoteControl_RemoteMicrophone_Title = "RemoteControl_RemoteMicrophone_Title";
    
    public const string RemoteControl_SingleDeviceInfoBottomSheet_Description = "RemoteControl_SingleDeviceInfoBottomSheet_Description";
    
    public const string RemoteControl_SingleDeviceInfoBottomSheet_Title = "RemoteControl_SingleDeviceInfoBottomSheet_Title";
    
    public const string RemoteControl_SingleHiConnectedInfo_Info = "RemoteControl_SingleHiConnectedInfo_Info";
    
    public const string RemoteControl_SingleHiConnectedInfo_Title = "RemoteControl_SingleHiConnectedInfo_Title";
    
    public const string RemoteControl_SoundBoosterInstruction_HowItWorksFirstParagraph = "RemoteControl_SoundBoosterInstruction_HowItWorksFirstParagraph";
    
    public const string RemoteControl_SoundBoosterInstruction_HowItWorksTitle = "RemoteControl_SoundBoosterInstruction_HowItWorksTitle";
    
    public const string RemoteControl_SoundBoosterInstruction_SpeechBoosterFirstParagraph = "RemoteControl_SoundBoosterInstruction_SpeechBoosterFirstParagraph";
    
    public const string RemoteControl_SoundBoosterInstruction_SpeechBoosterSecondParagraph = "RemoteControl_SoundBoosterInstruction_SpeechBoosterSecondParagraph";
    
    public const string RemoteControl_SoundBoosterInstruction_SpeechBoosterThirdParagraph = "RemoteControl_SoundBoosterInstruction_SpeechBoosterThirdParagraph";
    
    public const string RemoteControl_SoundBoosterInstruction_SpeechBoosterTitle = "RemoteControl_SoundBoosterInstruction_SpeechBoosterTitle";
    
    public const string RemoteControl_SoundBooster_Description = "RemoteControl_SoundBooster_Description";
    
    public const string RemoteControl_SoundBooster_Title = "RemoteControl_SoundBooster_Title";
    
    public const string RemoteControl_SoundControl_TinnitusNotice = "RemoteControl_SoundControl_TinnitusNotice";
    
    public const string RemoteControl_StreamingDevicesInstruction_ListOfDevicesFirstParagraph = "RemoteControl_StreamingDevicesInstruction_ListOfDevicesFirstParagraph";
    
    public const string RemoteControl_StreamingDevicesInstruction_ListOfDevicesSecondParagraph = "RemoteControl_StreamingDevicesInstruction_ListOfDevicesSecondParagraph";
    
    public const string RemoteControl_StreamingDevicesInstruction_ListOfDevicesTitle = "RemoteControl_StreamingDevicesInstruction_ListOfDevicesTitle";
    
    public const string RemoteControl_StreamingDevicesInstruction_SwitchingDevicesFirstParagraph = "RemoteControl_StreamingDevicesInstruction_SwitchingDevicesFirstParagraph";
    
    public const string RemoteControl_StreamingDevicesInstruction_SwitchingDevicesSecondParagraph = "RemoteControl_StreamingDevicesInstruction_SwitchingDevicesSecondParagraph";
    
    public const string RemoteControl_StreamingDevicesInstruction_SwitchingDevicesThirdParagraph = "RemoteControl_StreamingDevicesInstruction_SwitchingDevicesThirdParagraph";
    
    public const string RemoteControl_StreamingDevicesInstruction_SwitchingDevicesTitle = "RemoteControl_StreamingDevicesInstruction_SwitchingDevicesTitle";
    
    public const string RemoteControl_StreamingDevicesInstruction_TroubleshootingFirstParagraph = "RemoteControl_StreamingDevicesInstruction_TroubleshootingFirstParagraph";
    
    public const string RemoteControl_StreamingDevicesInstruction_TroubleshootingSecondParagraph = "RemoteControl_StreamingDevicesInstruction_TroubleshootingSecondParagraph";
    
    public const string RemoteControl_StreamingDevicesInstruction_TroubleshootingTitle = "RemoteControl_StreamingDevicesInstruction_TroubleshootingTitle";
    
    public const string RemoteControl_StreamingDevicesList_InfoLabel = "RemoteControl_StreamingDevicesList_InfoLabel";
    
    public const string RemoteControl_StreamingDevicesList_ListOfDevices = "RemoteControl_StreamingDevicesList_ListOfDevices";
    
    public const string RemoteControl_StreamingDevicesList_LoadingList = "RemoteControl_StreamingDevicesList_LoadingList";
    
    public const string RemoteControl_StreamingEqualiserInstruction_FeatureAvailabilityDescription = "RemoteControl_StreamingEqualiserInstruction_FeatureAvailabilityDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_FeatureAvailabilityTitle = "RemoteControl_StreamingEqualiserInstruction_FeatureAvailabilityTitle";
    
    public const string RemoteControl_StreamingEqualiserInstruction_HowItWorksFirstBulletDescription = "RemoteControl_StreamingEqualiserInstruction_HowItWorksFirstBulletDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_HowItWorksFirstPartDescription = "RemoteControl_StreamingEqualiserInstruction_HowItWorksFirstPartDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_HowItWorksSecondBulletDescription = "RemoteControl_StreamingEqualiserInstruction_HowItWorksSecondBulletDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_HowItWorksSecondPartDescription = "RemoteControl_StreamingEqualiserInstruction_HowItWorksSecondPartDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_HowItWorksThirdBulletDescription = "RemoteControl_StreamingEqualiserInstruction_HowItWorksThirdBulletDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_HowItWorksTitle = "RemoteControl_StreamingEqualiserInstruction_HowItWorksTitle";
    
    public const string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserDeviceExamples = "RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserDeviceExamples";
    
    public const string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiAshaDarwinsFirstPartDescription = "RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiAshaDarwinsFirstPartDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiAshaDarwinsFirstPartDescriptionNote = "RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiAshaDarwinsFirstPartDescriptionNote";
    
    public const string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiNonAshaDarwinsFirstPartDescription = "RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserMfiNonAshaDarwinsFirstPartDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserSecondPartDescription = "RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserSecondPartDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserThirdPartDescription = "RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserThirdPartDescription";
    
    public const string RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserTitle = "RemoteControl_StreamingEqualiserInstruction_StreamingEqualiserTitle";
    
    public const string RemoteControl_TinnitusLearnMore_ComfortPulseOffSupportedParagraph = "RemoteControl_TinnitusLearnMore_ComfortPulseOffSupportedParagraph";
    
    public const string RemoteControl_TinnitusLearnMore_ComfortPulseOffUnsupportedParagraph = "RemoteControl_TinnitusLearnMore_ComfortPulseOffUnsupportedParagraph";
    
    public const string RemoteControl_TinnitusLearnMore_ComfortPulseTitle = "RemoteControl_TinnitusLearnMore_ComfortPulseTitle";
    
    public const string RemoteControl_TinnitusLearnMore_HowItWorksParagraph1 = "RemoteControl_TinnitusLearnMore_HowItWorksParagraph1";
    
    public const string RemoteControl_TinnitusLearnMore_HowItWorksParagraph2 = "RemoteControl_TinnitusLearnMore_HowItWorksParagraph2";
    
    public const string RemoteControl_TinnitusLearnMore_HowItWorksParagraph3 = "RemoteControl_TinnitusLearnMore_HowItWorksParagraph3";
    
    public const string RemoteControl_TinnitusLearnMore_HowItWorksTitle = "RemoteControl_TinnitusLearnMore_HowItWorksTitle";
    
    public const string RemoteControl_TinnitusLearnMore_ModulationBustingDescription = "RemoteControl_TinnitusLearnMore_ModulationBustingDescription";
    
    public const string RemoteControl_TinnitusLearnMore_ModulationMildDescription = "RemoteControl_TinnitusLearnMore_ModulationMildDescription";
    
    public const string RemoteControl_TinnitusLearnMore_ModulationOffDescription = "RemoteControl_TinnitusLearnMore_ModulationOffDescription";
    
    public const string RemoteControl_TinnitusLearnMore_ModulationSpiritedDescription = "RemoteControl_TinnitusLearnMore_ModulationSpiritedDescription";
    
    public const string RemoteControl_TinnitusLearnMore_ModulationTranquilDescription = "RemoteControl_TinnitusLearnMore_ModulationTranquilDescription";
    
    public const string RemoteControl_TinnitusLearnMore_TinnitusModulationDescription = "RemoteControl_TinnitusLearnMore_TinnitusModulationDescription";

    public const string RemoteControl_TinnitusModulation_Bustling = "RemoteControl_TinnitusModulation_Bustling";
    
    public const string RemoteControl_TinnitusModulation_Bustling_Desc = "RemoteControl_TinnitusModulation_Bustling_Desc";
    
    public const string RemoteControl_TinnitusModulation_Mild = "RemoteControl_TinnitusModulation_Mild";
    
    public const string RemoteControl_TinnitusModulation_Mild_Desc = "RemoteControl_TinnitusModulation_Mild_Desc";
    
    public const string RemoteControl_TinnitusModulation_Off = "RemoteControl_TinnitusModulation_Off";
    
    public const string RemoteControl_TinnitusModulation_Off_Desc = "RemoteControl_TinnitusModulation_Off_Desc";
    
    public const string RemoteControl_TinnitusModulation_Spirited = "RemoteControl_TinnitusModulation_Spirited";
    
    public const string RemoteControl_TinnitusModulation_Spirited_Desc = "RemoteControl_TinnitusModulation_Spirited_Desc";
    
    public const string RemoteControl_TinnitusModulation_Tranquil = "RemoteControl_TinnitusModulation_Tranquil";
    
    public const string RemoteControl_TinnitusModulation_Tranquil_Desc = "RemoteControl_TinnitusModulation_Tranquil_Desc";
    
    public const string RemoteControl_TinnitusModulations_Loading = "RemoteControl_TinnitusModulations_Loading";
    
    public const string RemoteControl_TinnitusModulations_Title = "RemoteControl_TinnitusModulations_Title";
    
    public const string RemoteControl_ToolboxItemMute_StreamingType = "RemoteControl_ToolboxItemMute_StreamingType";
    
    public const string RemoteControl_ToolboxItemMute_SurroundingsType = "RemoteControl_ToolboxItemMute_SurroundingsType";
    
    public const string RemoteControl_ToolboxItemMute_TinnitusType = "RemoteControl_ToolboxItemMute_TinnitusType";
    
    public const string RemoteControl_ToolboxItem_Auracast = "RemoteControl_ToolboxItem_Auracast";
    
    public const string RemoteControl_ToolboxItem_MicEqualiser = "RemoteControl_ToolboxItem_MicEqualiser";
    
    public const string RemoteControl_ToolboxItem_Mute = "RemoteControl_ToolboxItem_Mute";
    
    public const string RemoteControl_ToolboxItem_RemoteMicrophone = "RemoteControl_ToolboxItem_RemoteMicrophone";
    
    public const string RemoteControl_ToolboxItem_SpeechBooster = "RemoteControl_ToolboxItem_SpeechBooster";
    
    public const string RemoteControl_ToolboxItem_StreamingDevices = "RemoteControl_ToolboxItem_StreamingDevices";
    
    public const string RemoteControl_ToolboxItem_StreamingEqualiser = "RemoteControl_ToolboxItem_StreamingEqualiser";
    
    public const string RemoteControl_ToolboxItem_TinnitusModulation = "RemoteControl_ToolboxItem_TinnitusModulation";
    
    public const string RemoteControl_ToolboxItem_Unmerge = "RemoteControl_ToolboxItem_Unmerge";
    
    public const string RemoteControl_ToolboxMore_PreconnectionSoundSourceAuracast = "RemoteControl_ToolboxMore_PreconnectionSoundSourceAuracast";
    
    public const string RemoteControl_ToolboxMore_SoundFrom = "RemoteControl_ToolboxMore_SoundFrom";
    
    public const string RemoteControl_ToolboxMore_SoundPlaying = "RemoteControl_ToolboxMore_SoundPlaying";
    
    public const string RemoteControl_ToolboxMore_SoundSourceActiveStreaming = "RemoteControl_ToolboxMore_SoundSourceActiveStreaming";
    
    public const string RemoteControl_ToolboxMore_SoundSourceAuracast = "RemoteControl_ToolboxMore_SoundSourceAuracast";
    
    public const string RemoteControl_ToolboxMore_SoundSourceConnectClip = "RemoteControl_ToolboxMore_SoundSourceConnectClip";
    
    public const string RemoteControl_ToolboxMore_SoundSourceRemoteMic = "RemoteControl_ToolboxMore_SoundSourceRemoteMic";
    
    public const string RemoteControl_ToolboxMore_SoundSourceTinnitus = "RemoteControl_ToolboxMore_SoundSourceTinnitus";
    
    public const string RemoteControl_ToolboxMore_SoundSourceTvaEduMic = "RemoteControl_ToolboxMore_SoundSourceTvaEduMic";
    
    public const string ReusableBlocks_ConnectYourHearingAids_Connect = "ReusableBlocks_ConnectYourHearingAids_Connect";
    
    public const string ReusableBlocks_ConnectYourHearingAids_DisposableRestartInstruction = "ReusableBlocks_ConnectYourHearingAids_DisposableRestartInstruction";
    
    public const string ReusableBlocks_ConnectYourHearingAids_HeaderText = "ReusableBlocks_ConnectYourHearingAids_HeaderText";
    
    public const string ReusableBlocks_ConnectYourHearingAids_ReconnectInstruction = "ReusableBlocks_ConnectYourHearingAids_ReconnectInstruction";
    
    public const string ReusableBlocks_ConsumerSupport_EmailCopied = "ReusableBlocks_ConsumerSupport_EmailCopied";
    
    public const string ReusableBlocks_ConsumerSupport_EmailDescription = "ReusableBlocks_ConsumerSupport_EmailDescription";
    
    public const string ReusableBlocks_ConsumerSupport_EmailTitle = "ReusableBlocks_ConsumerSupport_EmailTitle";
    
    public const string ReusableBlocks_ConsumerSupport_NotificationUserViaEmail = "ReusableBlocks_ConsumerSupport_NotificationUserViaEmail";
    
    public const string ReusableBlocks_IncompatibleUtlServices_Paragraph_1 = "ReusableBlocks_IncompatibleUtlServices_Paragraph_1";
    
    public const string ReusableBlocks_IncompatibleUtlServices_Paragraph_2 = "ReusableBlocks_IncompatibleUtlServices_Paragraph_2";
    
    public const string ReusableBlocks_LocationEnable_Point1 = "ReusableBlocks_LocationEnable_Point1";
    
    public const string ReusableBlocks_LocationEnable_Point2 = "ReusableBlocks_LocationEnable_Point2";
    
    public const string ReusableBlocks_LocationEnable_Point3 = "ReusableBlocks_LocationEnable_Point3";
    
    public const string ReusableBlocks_LocationEnable_PrimaryButton = "ReusableBlocks_LocationEnable_PrimaryButton";
    
    public const string ReusableBlocks_LocationEnable_Title = "ReusableBlocks_LocationEnable_Title";
    
    public const string ReusableBlocks_LocationPermissionAlways_PopupDescription = "ReusableBlocks_LocationPermissionAlways_PopupDescription";
    
    public const string ReusableBlocks_LocationPermissionAlways_PopupTitle = "ReusableBlocks_LocationPermissionAlways_PopupTitle";
    
    public const string ReusableBlocks_LocationPermissionAndroid_Bullet1 = "ReusableBlocks_LocationPermissionAndroid_Bullet1";
    
    public const string ReusableBlocks_LocationPermissionAndroid_Bullet2 = "ReusableBlocks_LocationPermissionAndroid_Bullet2";
    
    public const string ReusableBlocks_LocationPermissionAndroid_FirstParagraph = "ReusableBlocks_LocationPermissionAndroid_FirstParagraph";
    
    public const string ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Basic = "ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Basic";
    
    public const string ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Precise = "ReusableBlocks_LocationPermissionAndroid_FirstParagraph_Precise";
    
    public const string ReusableBlocks_LocationPermissionAndroid_FirstParagraph_WhileInUse = "ReusableBlocks_LocationPermissionAndroid_FirstParagraph_WhileInUse";
    
    public const string ReusableBlocks_LocationPermissionAndroid_LocationNeededTo = "ReusableBlocks_LocationPermissionAndroid_LocationNeededTo";
    
    public const string ReusableBlocks_LocationPermissionAndroid_Popup_Basic = "ReusableBlocks_LocationPermissionAndroid_Popup_Basic";
    
    public const string ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_Basic = "ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_Basic";
    
    public const string ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_Precise = "ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_Precise";
    
    public const string ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_WhileInUse = "ReusableBlocks_LocationPermissionAndroid_ThirdParagraph_WhileInUse";
    
    public const string ReusableBlocks_LocationPermissionInUse_PopupTitle = "ReusableBlocks_LocationPermissionInUse_PopupTitle";
    
    public const string ReusableBlocks_LocationPermissionIos_InstructionStep1 = "ReusableBlocks_LocationPermissionIos_InstructionStep1";
    
    public const string ReusableBlocks_LocationPermissionIos_InstructionStep2 = "ReusableBlocks_LocationPermissionIos_InstructionStep2";
    
    public const string ReusableBlocks_LocationPermissionIos_InstructionStep3 = "ReusableBlocks_LocationPermissionIos_InstructionStep3";
    
    public const string ReusableBlocks_LocationPermissionIos_ParagraphFmha = "ReusableBlocks_LocationPermissionIos_ParagraphFmha";
    
    public const string ReusableBlocks_LocationPermissionIos_ParagraphPairing = "ReusableBlocks_LocationPermissionIos_ParagraphPairing";
    
    public const string ReusableBlocks_LocationPermission_Title = "ReusableBlocks_LocationPermission_Title";
    
    public const string ReusableBlocks_LocationRequired_Paragraph = "ReusableBlocks_LocationRequired_Paragraph";
    
    public const string ReusableBlocks_LocationServices_InstructionStep2 = "ReusableBlocks_LocationServices_InstructionStep2";
    
    public const string ReusableBlocks_LocationServices_InstructionStep3 = "ReusableBlocks_LocationServices_InstructionStep3";
    
    public const string ReusableBlocks_LocationServices_InstructionStep4 = "ReusableBlocks_LocationServices_InstructionStep4";
    
    public const string ReusableBlocks_LocationServices_ParagraphFmha = "ReusableBlocks_LocationServices_ParagraphFmha";
    
    public const string ReusableBlocks_LocationServices_ParagraphPairing = "ReusableBlocks_LocationServices_ParagraphPairing";
    
    public const string ReusableBlocks_LocationServices_Title = "ReusableBlocks_LocationServices_Title";
    
    public const string ReusableBlocks_NoBluetoothPermission_Android_Description = "ReusableBlocks_NoBluetoothPermission_Android_Description";
    
    public const string ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_1 = "ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_1";
    
    public const string ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_2 = "ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_2";
    
    public const string ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_3 = "ReusableBlocks_NoBluetoothPermission_Android_InstructionStep_3";
    
    public const string ReusableBlocks_NoBluetoothPermission_Android_Tap_Allow = "ReusableBlocks_NoBluetoothPermission_Android_Tap_Allow";
    
    public const string ReusableBlocks_NoBluetoothPermission_IOS_DescriptionText = "ReusableBlocks_NoBluetoothPermission_IOS_DescriptionText";
    
    public const string ReusableBlocks_NoBluetoothPermission_IOS_InstructionStep_1 = "ReusableBlocks_NoBluetoothPermission_IOS_InstructionStep_1";
    
    public const string ReusableBlocks_NoInternet_Caption = "ReusableBlocks_NoInternet_Caption";
    
    public const string ReusableBlocks_NoInternet_Title = "ReusableBlocks_NoInternet_Title";
    
    public const string ReusableBlocks_ServiceUnavailable_Caption = "ReusableBlocks_ServiceUnavailable_Caption";
    
    public const string ReusableBlocks_ServiceUnavailable_Title = "ReusableBlocks_ServiceUnavailable_Title";
    
    public const string ReusableBlocks_SomethingWentWrong_Caption = "ReusableBlocks_SomethingWentWrong_Caption";
    
    public const string ReusableBlocks_UncompletedUpdate_Title = "ReusableBlocks_UncompletedUpdate_Title";
    
    public const string SegmentedControl_Masker = "SegmentedControl_Masker";
    
    public const string SegmentedControl_Streaming = "SegmentedControl_Streaming";
    
    public const string SegmentedControl_Surroundings = "SegmentedControl_Surroundings";
    
    public const string ShellPage_TabItem_More = "ShellPage_TabItem_More";
    
    public const string ShellPage_TabItem_Sound = "ShellPage_TabItem_Sound";
    
    public const string SoundBooster_BottomSheetVisibility_AskToNotShowAgain = "SoundBooster_BottomSheetVisibility_AskToNotShowAgain";
    
    public const string Startup_AppNoLongerAvailable_PrimaryButton = "Startup_AppNoLongerAvailable_PrimaryButton";
    
    public const string Startup_AppNoLongerAvailable_TapToGetNewApp = "Startup_AppNoLongerAvailable_TapToGetNewApp";
    
    public const string Startup_AppNoLongerAvailable_ThankYouForBeingWithUs = "Startup_AppNoLongerAvailable_ThankYouForBeingWithUs";
    
    public const string Startup_AppNoLongerAvailable_Title = "Startup_AppNoLongerAvailable_Title";
    
    public const string Startup_BeforeWeStartBeta_AppUsageInfo_Point2 = "Startup_BeforeWeStartBeta_AppUsageInfo_Point2";
    
    public const string Startup_BeforeWeStartBeta_ForDetailsSee = "Startup_BeforeWeStartBeta_ForDetailsSee";
    
    public const string Startup_BeforeWeStartBeta_GeographicRegion_Point4 = "Startup_BeforeWeStartBeta_GeographicRegion_Point4";
    
    public const string Startup_BeforeWeStartBeta_HearingAidAndDeviceData_Point1 = "Startup_BeforeWeStartBeta_HearingAidAndDeviceData_Point1";
    
    public const string Startup_BeforeWeStartBeta_HowWeUseYourData = "Startup_BeforeWeStartBeta_HowWeUseYourData";
    
    public const string Startup_BeforeWeStartBeta_IfYouDoNotAgree = "Startup_BeforeWeStartBeta_IfYouDoNotAgree";
    
    public const string Startup_BeforeWeStartBeta_PrivacyNotice = "Startup_BeforeWeStartBeta_PrivacyNotice";
    
    public const string Startup_BeforeWeStartBeta_TechnicalAndCrashLogs_Point3 = "Startup_BeforeWeStartBeta_TechnicalAndCrashLogs_Point3";
    
    public const string Startup_BeforeWeStartBeta_WeUseDataFromThisApp = "Startup_BeforeWeStartBeta_WeUseDataFromThisApp";
    
    public const string Startup_BeforeWeStartBeta_WeUseThisData = "Startup_BeforeWeStartBeta_WeUseThisData";
    
    public const string Startup_BeforeWeStartBeta_WhatWeCollect = "Startup_BeforeWeStartBeta_WhatWeCollect";
    
    public const string Startup_BeforeWeStart_AllowUsToCollectAnonymousData = "Startup_BeforeWeStart_AllowUsToCollectAnonymousData";
    
    public const string Startup_BeforeWeStart_AllowUsToCollectAnonymousData_Here = "Startup_BeforeWeStart_AllowUsToCollectAnonymousData_Here";
    
    public const string Startup_BeforeWeStart_AllowUsToCollectAnonymousData_ReadMore = "Startup_BeforeWeStart_AllowUsToCollectAnonymousData_ReadMore";
    
    public const string Startup_BeforeWeStart_AllowUsToCollectAnonymousData_WithdrawConsent = "Startup_BeforeWeStart_AllowUsToCollectAnonymousData_WithdrawConsent";
    
    public const string Startup_BeforeWeStart_HelpUsGetBetter = "Startup_BeforeWeStart_HelpUsGetBetter";
    
    public const string StreamingPriorityOverlay_OnStreamingProgram = "StreamingPriorityOverlay_OnStreamingProgram";
    
    public const string ToggleConsent_AnonymousDataUsageContent = "ToggleConsent_AnonymousDataUsageContent";
    
    public const string ToggleConsent_AnonymousDataUsageTitle = "ToggleConsent_AnonymousDataUsageTitle";
    
    public const string ToggleConsent_AnonymousImportantNewsContent = "ToggleConsent_AnonymousImportantNewsContent";
    
    public const string ToggleConsent_AnonymousImportantNewsTitle = "ToggleConsent_AnonymousImportantNewsTitle";
    
    public const string ToggleConsent_AutomaticTroubleshootingRedirectionToggleTitle = "ToggleConsent_AutomaticTroubleshootingRedirectionToggleTitle";
    
    public const string ToggleConsent_FiftyPercentBatteryNotificationConsentTitle = "ToggleConsent_FiftyPercentBatteryNotificationConsentTitle";
    
    public const string ToggleConsent_LowBatteryNotificationConsentTitle = "ToggleConsent_LowBatteryNotificationConsentTitle";
    
    public const string ToggleConsent_TenPercentBatteryNotificationConsentTitle = "ToggleConsent_TenPercentBatteryNotificationConsentTitle";
    
    public const string ToggleConsent_ThirtyPercentBatteryNotificationConsentTitle = "ToggleConsent_ThirtyPercentBatteryNotificationConsentTitle";
    
    public const string ToggleConsent_TwentyPercentBatteryNotificationConsentTitle = "ToggleConsent_TwentyPercentBatteryNotificationConsentTitle";
    
    public const string Troubleshooting_1HearingAidDisconnectedFromTheApp = "Troubleshooting_1HearingAidDisconnectedFromTheApp";
    
    public const string Troubleshooting_1HearingAidNotStreaming = "Troubleshooting_1HearingAidNotStreaming";
    
    public const string Troubleshooting_Badge_Recommended = "Troubleshooting_Badge_Recommended";
    
    public const string Troubleshooting_Batteries_HowToExtendLife_Step1 = "Troubleshooting_Batteries_HowToExtendLife_Step1";
    
    public const string Troubleshooting_Batteries_HowToExtendLife_Step2 = "Troubleshooting_Batteries_HowToExtendLife_Step2";
    
    public const string Troubleshooting_Batteries_HowToExtendLife_Step3 = "Troubleshooting_Batteries_HowToExtendLife_Step3";
    
    public const string Troubleshooting_Batteries_HowToExtendLife_Step4 = "Troubleshooting_Batteries_HowToExtendLife_Step4";
    
    public const string Troubleshooting_Batteries_HowToExtendLife_Step5 = "Troubleshooting_Batteries_HowToExtendLife_Step5";
    
    public const string Troubleshooting_Batteries_HowToExtendLife_Title = "Troubleshooting_Batteries_HowToExtendLife_Title";
    
    public const string Troubleshooting_Batteries_HowToHandleNew_Notice = "Troubleshooting_Batteries_HowToHandleNew_Notice";
    
    public const string Troubleshooting_Batteries_HowToHandleNew_StepAvoidWater = "Troubleshooting_Batteries_HowToHandleNew_StepAvoidWater";
    
    public const string Troubleshooting_Batteries_HowToHandleNew_StepKeepItClean = "Troubleshooting_Batteries_HowToHandleNew_StepKeepItClean";
    
    public const string Troubleshooting_Batteries_HowToHandleNew_StepLetItBreath = "Troubleshooting_Batteries_HowToHandleNew_StepLetItBreath";
    
    public const string Troubleshooting_Batteries_HowToHandleNew_Title = "Troubleshooting_Batteries_HowToHandleNew_Title";
    
    public const string Troubleshooting_Batteries_HowToImproveReadings_Notice = "Troubleshooting_Batteries_HowToImproveReadings_Notice";
    
    public const string Troubleshooting_Batteries_HowToImproveReadings_Title = "Troubleshooting_Batteries_HowToImproveReadings_Title";
    
    public const string Troubleshooting_Batteries_StepOpenTheBatteryDrawer = "Troubleshooting_Batteries_StepOpenTheBatteryDrawer";
    
    public const string Troubleshooting_Batteries_StepRestartHearingAids = "Troubleshooting_Batteries_StepRestartHearingAids";
    
    public const string Troubleshooting_CheckPhoneUpdates_Action = "Troubleshooting_CheckPhoneUpdates_Action";
    
    public const string Troubleshooting_CheckPhoneUpdates_Android_Step1 = "Troubleshooting_CheckPhoneUpdates_Android_Step1";
    
    public const string Troubleshooting_CheckPhoneUpdates_Android_Step2 = "Troubleshooting_CheckPhoneUpdates_Android_Step2";
    
    public const string Troubleshooting_CheckPhoneUpdates_Android_Step3 = "Troubleshooting_CheckPhoneUpdates_Android_Step3";
    
    public const string Troubleshooting_CheckPhoneUpdates_Android_Step4 = "Troubleshooting_CheckPhoneUpdates_Android_Step4";
    
    public const string Troubleshooting_CheckPhoneUpdates_IOS_Step1 = "Troubleshooting_CheckPhoneUpdates_IOS_Step1";
    
    public const string Troubleshooting_CheckPhoneUpdates_IOS_Step2 = "Troubleshooting_CheckPhoneUpdates_IOS_Step2";
    
    public const string Troubleshooting_CheckPhoneUpdates_IOS_Step3 = "Troubleshooting_CheckPhoneUpdates_IOS_Step3";
    
    public const string Troubleshooting_CheckPhoneUpdates_IOS_Step4 = "Troubleshooting_CheckPhoneUpdates_IOS_Step4";
    
    public const string Troubleshooting_CheckPhoneUpdates_IOS_Step5 = "Troubleshooting_CheckPhoneUpdates_IOS_Step5";
    
    public const string Troubleshooting_CheckPhoneUpdates_Title = "Troubleshooting_CheckPhoneUpdates_Title";
    
    public const string Troubleshooting_CloseApp = "Troubleshooting_CloseApp";
    
    public const string Troubleshooting_CloseApp_Paragraph = "Troubleshooting_CloseApp_Paragraph";
    
    public const string Troubleshooting_CloseApp_Step1 = "Troubleshooting_CloseApp_Step1";
    
    public const string Troubleshooting_CloseApp_Step2 = "Troubleshooting_CloseApp_Step2";
    
    public const string Troubleshooting_Common_GoToSettings = "Troubleshooting_Common_GoToSettings";
    
    public const string Troubleshooting_Common_QuickSettings = "Troubleshooting_Common_QuickSettings";
    
    public const string Troubleshooting_Common_ShowSolutionsButton = "Troubleshooting_Common_ShowSolutionsButton";
    
    public const string Troubleshooting_ConnectRca = "Troubleshooting_ConnectRca";
    
    public const string Troubleshooting_ConnectScart = "Troubleshooting_ConnectScart";
    
    public const string Troubleshooting_ConnectToslink = "Troubleshooting_ConnectToslink";
    
    public const string Troubleshooting_ConnectTvaMiniJack = "Troubleshooting_ConnectTvaMiniJack";
    
    public const string Troubleshooting_ConnectingTVA = "Troubleshooting_ConnectingTVA";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Caption_BothDisconnected = "Troubleshooting_ConnectivityBottomSheet_Caption_BothDisconnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Caption_LeftConnected_RightDisconnected = "Troubleshooting_ConnectivityBottomSheet_Caption_LeftConnected_RightDisconnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Caption_LeftDisconnected_RightConnected = "Troubleshooting_ConnectivityBottomSheet_Caption_LeftDisconnected_RightConnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Caption_MonoDisconnected = "Troubleshooting_ConnectivityBottomSheet_Caption_MonoDisconnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Caption_PleaseWait = "Troubleshooting_ConnectivityBottomSheet_Caption_PleaseWait";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_AllDisconnected = "Troubleshooting_ConnectivityBottomSheet_Title_AllDisconnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_BothConnected = "Troubleshooting_ConnectivityBottomSheet_Title_BothConnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_BothConnecting = "Troubleshooting_ConnectivityBottomSheet_Title_BothConnecting";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightConnecting = "Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightConnecting";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightDisconnected = "Troubleshooting_ConnectivityBottomSheet_Title_LeftConnected_RightDisconnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_LeftConnecting_RightConnected = "Troubleshooting_ConnectivityBottomSheet_Title_LeftConnecting_RightConnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_LeftDisconnected_RightConnected = "Troubleshooting_ConnectivityBottomSheet_Title_LeftDisconnected_RightConnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_MonoConnected = "Troubleshooting_ConnectivityBottomSheet_Title_MonoConnected";
    
    public const string Troubleshooting_ConnectivityBottomSheet_Title_MonoConnecting = "Troubleshooting_ConnectivityBottomSheet_Title_MonoConnecting";
    
    public const string Troubleshooting_ContactHcp_Paragraph1 = "Troubleshooting_ContactHcp_Paragraph1";
    
    public const string Troubleshooting_ContactHcp_Paragraph2 = "Troubleshooting_ContactHcp_Paragraph2";
    
    public const string Troubleshooting_ContactHcp_Title = "Troubleshooting_ContactHcp_Title";
    
    public const string Troubleshooting_DisablePhoneSystemSounds = "Troubleshooting_DisablePhoneSystemSounds";
    
    public const string Troubleshooting_DisablePhoneSystemSounds_Step1 = "Troubleshooting_DisablePhoneSystemSounds_Step1";
    
    public const string Troubleshooting_DisablePhoneSystemSounds_Step2 = "Troubleshooting_DisablePhoneSystemSounds_Step2";
    
    public const string Troubleshooting_Follow3rules = "Troubleshooting_Follow3rules";
    
    public const string Troubleshooting_GeneralConnectivityIssues = "Troubleshooting_GeneralConnectivityIssues";
    
    public const string Troubleshooting_GeneralTroubleshooting_Batteries = "Troubleshooting_GeneralTroubleshooting_Batteries";
    
    public const string Troubleshooting_GeneralTroubleshooting_Connectivity = "Troubleshooting_GeneralTroubleshooting_Connectivity";
    
    public const string Troubleshooting_GeneralTroubleshooting_TvAdapter = "Troubleshooting_GeneralTroubleshooting_TvAdapter";
    
    public const string Troubleshooting_GeneralTroubleshooting_TvAdapter_Subtitle = "Troubleshooting_GeneralTroubleshooting_TvAdapter_Subtitle";
    
    public const string Troubleshooting_HearingAidsDisconnected_IfThatDoesntHelp_label = "Troubleshooting_HearingAidsDisconnected_IfThatDoesntHelp_label";
    
    public const string Troubleshooting_HearingAidsDisconnected_OtherSolutions_Subtitle = "Troubleshooting_HearingAidsDisconnected_OtherSolutions_Subtitle";
    
    public const string Troubleshooting_HearingAidsDisconnected_PageTitle = "Troubleshooting_HearingAidsDisconnected_PageTitle";
    
    public const string Troubleshooting_HowToPairHaAndTva = "Troubleshooting_HowToPairHaAndTva";
    
    public const string Troubleshooting_JumpingPrograms = "Troubleshooting_JumpingPrograms";
    
    public const string Troubleshooting_Minijack_Step1 = "Troubleshooting_Minijack_Step1";
    
    public const string Troubleshooting_Minijack_Step2 = "Troubleshooting_Minijack_Step2";
    
    public const string Troubleshooting_Minijack_Step3 = "Troubleshooting_Minijack_Step3";
    
    public const string Troubleshooting_Notice_AppSwitchingPrograms = "Troubleshooting_Notice_AppSwitchingPrograms";
    
    public const string Troubleshooting_Notice_PhoneInterruptTv = "Troubleshooting_Notice_PhoneInterruptTv";
    
    public const string Troubleshooting_Notice_TvSoundTooLoud = "Troubleshooting_Notice_TvSoundTooLoud";
    
    public const string Troubleshooting_Notice_TvSoundsOffOn = "Troubleshooting_Notice_TvSoundsOffOn";
    
    public const string Troubleshooting_OneHearingAidDisconnected_TitleLeftHi = "Troubleshooting_OneHearingAidDisconnected_TitleLeftHi";
    
    public const string Troubleshooting_OneHearingAidDisconnected_TitleRightHi = "Troubleshooting_OneHearingAidDisconnected_TitleRightHi";
    
    public const string Troubleshooting_PageTitle = "Troubleshooting_PageTitle";
    
    public const string Troubleshooting_PairAgainHearingAids_BottomSheetAction = "Troubleshooting_PairAgainHearingAids_BottomSheetAction";
    
    public const string Troubleshooting_PairAgainHearingAids_BottomSheetTitle = "Troubleshooting_PairAgainHearingAids_BottomSheetTitle";
    
    public const string Troubleshooting_PairAgainHearingAids_ButtonTitle = "Troubleshooting_PairAgainHearingAids_ButtonTitle";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionPairAgain = "Troubleshooting_PairAgainHearingAids_InstructionPairAgain";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionRestartHearingAids = "Troubleshooting_PairAgainHearingAids_InstructionRestartHearingAids";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionReturnToApp = "Troubleshooting_PairAgainHearingAids_InstructionReturnToApp";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionSelectHearingAids = "Troubleshooting_PairAgainHearingAids_InstructionSelectHearingAids";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionSelectHearingAidsAgain = "Troubleshooting_PairAgainHearingAids_InstructionSelectHearingAidsAgain";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionTapBelowSettings = "Troubleshooting_PairAgainHearingAids_InstructionTapBelowSettings";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionTapForgetDevice = "Troubleshooting_PairAgainHearingAids_InstructionTapForgetDevice";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionTapPair = "Troubleshooting_PairAgainHearingAids_InstructionTapPair";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionTitle = "Troubleshooting_PairAgainHearingAids_InstructionTitle";
    
    public const string Troubleshooting_PairAgainHearingAids_InstructionUnpairHearingAids = "Troubleshooting_PairAgainHearingAids_InstructionUnpairHearingAids";
    
    public const string Troubleshooting_PairAgainHearingAids_Step1 = "Troubleshooting_PairAgainHearingAids_Step1";
    
    public const string Troubleshooting_PairAgainHearingAids_Step2 = "Troubleshooting_PairAgainHearingAids_Step2";
    
    public const string Troubleshooting_PairAgainHearingAids_Title = "Troubleshooting_PairAgainHearingAids_Title";
    
    public const string Troubleshooting_PairTva = "Troubleshooting_PairTva";
    
    public const string Troubleshooting_PairTvaAgain = "Troubleshooting_PairTvaAgain";
    
    public const string Troubleshooting_PairTvaAgain_Step1 = "Troubleshooting_PairTvaAgain_Step1";
    
    public const string Troubleshooting_PairTvaAgain_Step2A = "Troubleshooting_PairTvaAgain_Step2A";
    
    public const string Troubleshooting_PairTvaAgain_Step2A1 = "Troubleshooting_PairTvaAgain_Step2A1";
    
    public const string Troubleshooting_PairTvaAgain_Step2A2 = "Troubleshooting_PairTvaAgain_Step2A2";
    
    public const string Troubleshooting_PairTvaAgain_Step2B = "Troubleshooting_PairTvaAgain_Step2B";
    
    public const string Troubleshooting_PairTvaAgain_Step2C3 = "Troubleshooting_PairTvaAgain_Step2C3";
    
    public const string Troubleshooting_PairTvaAgain_Step3 = "Troubleshooting_PairTvaAgain_Step3";
    
    public const string Troubleshooting_PairTva_Step1 = "Troubleshooting_PairTva_Step1";
    
    public const string Troubleshooting_PhoneInterruptTv = "Troubleshooting_PhoneInterruptTv";
    
    public const string Troubleshooting_PlaySound_Paragraph1 = "Troubleshooting_PlaySound_Paragraph1";
    
    public const string Troubleshooting_PlaySound_Paragraph2 = "Troubleshooting_PlaySound_Paragraph2";
    
    public const string Troubleshooting_PlaySound_Paragraph3 = "Troubleshooting_PlaySound_Paragraph3";
    
    public const string Troubleshooting_PlaySound_Title = "Troubleshooting_PlaySound_Title";
    
    public const string Troubleshooting_PutSilentMode = "Troubleshooting_PutSilentMode";
    
    public const string Troubleshooting_PutSilentMode_Paragraph1 = "Troubleshooting_PutSilentMode_Paragraph1";
    
    public const string Troubleshooting_PutSilentMode_Paragraph2 = "Troubleshooting_PutSilentMode_Paragraph2";
    
    public const string Troubleshooting_PutTvaCloserToHearingAids = "Troubleshooting_PutTvaCloserToHearingAids";
    
    public const string Troubleshooting_PutTvaCloserToHearingAids_Paragraph1 = "Troubleshooting_PutTvaCloserToHearingAids_Paragraph1";
    
    public const string Troubleshooting_PutTvaCloserToHearingAids_Paragraph2 = "Troubleshooting_PutTvaCloserToHearingAids_Paragraph2";
    
    public const string Troubleshooting_Rca_Step1 = "Troubleshooting_Rca_Step1";
    
    public const string Troubleshooting_Rca_Step2 = "Troubleshooting_Rca_Step2";
    
    public const string Troubleshooting_ReconnectHearingAids_Description = "Troubleshooting_ReconnectHearingAids_Description";
    
    public const string Troubleshooting_ReconnectHearingAids_Step2 = "Troubleshooting_ReconnectHearingAids_Step2";
    
    public const string Troubleshooting_ReconnectHearingAids_Step3 = "Troubleshooting_ReconnectHearingAids_Step3";
    
    public const string Troubleshooting_ReconnectHearingAids_Title = "Troubleshooting_ReconnectHearingAids_Title";
    
    public const string Troubleshooting_RemoveOtherBluetoothConnections_Description = "Troubleshooting_RemoveOtherBluetoothConnections_Description";
    
    public const string Troubleshooting_RemoveOtherBluetoothConnections_Step2 = "Troubleshooting_RemoveOtherBluetoothConnections_Step2";
    
    public const string Troubleshooting_RemoveOtherBluetoothConnections_Step3 = "Troubleshooting_RemoveOtherBluetoothConnections_Step3";
    
    public const string Troubleshooting_RemoveOtherBluetoothConnections_Title = "Troubleshooting_RemoveOtherBluetoothConnections_Title";
    
    public const string Troubleshooting_RemovePairingsWithOtherDevices_Description = "Troubleshooting_RemovePairingsWithOtherDevices_Description";
    
    public const string Troubleshooting_RemovePairingsWithOtherDevices_Title = "Troubleshooting_RemovePairingsWithOtherDevices_Title";
    
    public const string Troubleshooting_RepeatingStreamingBreaks = "Troubleshooting_RepeatingStreamingBreaks";
    
    public const string Troubleshooting_RepetitiveDisconnectionsBottomSheet_Description = "Troubleshooting_RepetitiveDisconnectionsBottomSheet_Description";
    
    public const string Troubleshooting_RepetitiveDisconnectionsBottomSheet_ShowNeverCheckBox = "Troubleshooting_RepetitiveDisconnectionsBottomSheet_ShowNeverCheckBox";
    
    public const string Troubleshooting_RepetitiveDisconnectionsBottomSheet_ShowPartiallyCheckBox = "Troubleshooting_RepetitiveDisconnectionsBottomSheet_ShowPartiallyCheckBox";
    
    public const string Troubleshooting_RepetitiveDisconnectionsBottomSheet_Title = "Troubleshooting_RepetitiveDisconnectionsBottomSheet_Title";
    
    public const string Troubleshooting_RestartApp_Android_ForceStop = "Troubleshooting_RestartApp_Android_ForceStop";
    
    public const string Troubleshooting_RestartApp_Android_OpenAppSettings = "Troubleshooting_RestartApp_Android_OpenAppSettings";
    
    public const string Troubleshooting_RestartApp_Android_StartAppAgain = "Troubleshooting_RestartApp_Android_StartAppAgain";
    
    public const string Troubleshooting_RestartHearingAids_ConfirmButtonText = "Troubleshooting_RestartHearingAids_ConfirmButtonText";
    
    public const string Troubleshooting_RestartHearingAids_NoButtonsUseCharger = "Troubleshooting_RestartHearingAids_NoButtonsUseCharger";
    
    public const string Troubleshooting_RestartHearingAids_OpenBatteryDrawerLabelText = "Troubleshooting_RestartHearingAids_OpenBatteryDrawerLabelText";
    
    public const string Troubleshooting_RestartHearingAids_OpenBatteryDrawerTitleText = "Troubleshooting_RestartHearingAids_OpenBatteryDrawerTitleText";
    
    public const string Troubleshooting_RestartHearingAids_PutIntoChargerTitleText = "Troubleshooting_RestartHearingAids_PutIntoChargerTitleText";
    
    public const string Troubleshooting_RestartHearingAids_RechargeableButtons = "Troubleshooting_RestartHearingAids_RechargeableButtons";
    
    public const string Troubleshooting_RestartHearingAids_RechargeableCharger = "Troubleshooting_RestartHearingAids_RechargeableCharger";
    
    public const string Troubleshooting_RestartHearingAids_Title = "Troubleshooting_RestartHearingAids_Title";
    
    public const string Troubleshooting_Scart_Step1 = "Troubleshooting_Scart_Step1";
    
    public const string Troubleshooting_Scart_Step2 = "Troubleshooting_Scart_Step2";
    
    public const string Troubleshooting_Scart_Step3 = "Troubleshooting_Scart_Step3";
    
    public const string Troubleshooting_Toslink_Step1 = "Troubleshooting_Toslink_Step1";
    
    public const string Troubleshooting_Toslink_Step2 = "Troubleshooting_Toslink_Step2";
    
    public const string Troubleshooting_TroubleshootingSolutionGroup_3Rules1 = "Troubleshooting_TroubleshootingSolutionGroup_3Rules1";
    
    public const string Troubleshooting_TroubleshootingSolutionGroup_3Rules2 = "Troubleshooting_TroubleshootingSolutionGroup_3Rules2";
    
    public const string Troubleshooting_TroubleshootingSolutionGroup_3Rules3 = "Troubleshooting_TroubleshootingSolutionGroup_3Rules3";
    
    public const string Troubleshooting_TryWithoutHearingAids_Button = "Troubleshooting_TryWithoutHearingAids_Button";

    public const string Troubleshooting_TryWithoutHearingAids_Notice = "Troubleshooting_TryWithoutHearingAids_Notice";

    public const string Troubleshooting_TryWithoutHearingAids_Title = "Troubleshooting_TryWithoutHearingAids_Title";

    public const string Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Paragraph1 = "Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Paragraph1";
    
    public const string Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Paragraph2 = "Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Paragraph2";
    
    public const string Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Title = "Troubleshooting_TurnOffBluetoothInOtherNearbyPhones_Title";
    
    public const string Troubleshooting_TurnOffWiFi_FirstInstructionStepLabel_iOS_HomeButton = "Troubleshooting_TurnOffWiFi_FirstInstructionStepLabel_iOS_HomeButton";
    
    public const string Troubleshooting_TurnOffWiFi_FirstInstructionStepLabel_iOS_Notch = "Troubleshooting_TurnOffWiFi_FirstInstructionStepLabel_iOS_Notch";
    
    public const string Troubleshooting_TurnOffWiFi_SecondInstructionStepLabel = "Troubleshooting_TurnOffWiFi_SecondInstructionStepLabel";
    
    public const string Troubleshooting_TurnOffWiFi_Title = "Troubleshooting_TurnOffWiFi_Title";
    
    public const string Troubleshooting_Tutorial_Button = "Troubleshooting_Tutorial_Button";
    
    public const string Troubleshooting_Tutorial_Info = "Troubleshooting_Tutorial_Info";
    
    public const string Troubleshooting_TvSoundsOffOn = "Troubleshooting_TvSoundsOffOn";
    
    public const string Troubleshooting_TvTooLoud = "Troubleshooting_TvTooLoud";
    
    public const string Troubleshooting_Tva_WithMiniJack = "Troubleshooting_Tva_WithMiniJack";
    
    public const string Troubleshooting_Tva_WithRca = "Troubleshooting_Tva_WithRca";
    
    public const string Troubleshooting_Tva_WithScart = "Troubleshooting_Tva_WithScart";
    
    public const string Troubleshooting_Tva_WithToslink = "Troubleshooting_Tva_WithToslink";
    
    public const string Troubleshooting_Use1HearingAid_ButtonText = "Troubleshooting_Use1HearingAid_ButtonText";
    
    public const string Troubleshooting_Use1HearingAid_Paragraph1 = "Troubleshooting_Use1HearingAid_Paragraph1";
    
    public const string Troubleshooting_Use1HearingAid_Paragraph2 = "Troubleshooting_Use1HearingAid_Paragraph2";
    
    public const string Troubleshooting_Use1HearingAid_Title = "Troubleshooting_Use1HearingAid_Title";
    
    public const string Troubleshooting_WaysToConnect = "Troubleshooting_WaysToConnect";
    
    public const string TurnBluetoothOnView_BulletedListFirstRowSafeAreaText = "TurnBluetoothOnView_BulletedListFirstRowSafeAreaText";
    
    public const string WFU_BeforeYouStartPage_Header = "WFU_BeforeYouStartPage_Header";
    
    public const string WFU_BeforeYouStartPage_StartTheUpdate = "WFU_BeforeYouStartPage_StartTheUpdate";
    
    public const string WFU_BeforeYouStartPage_Step1 = "WFU_BeforeYouStartPage_Step1";
    
    public const string WFU_BeforeYouStartPage_Step2 = "WFU_BeforeYouStartPage_Step2";
    
    public const string WFU_BeforeYouStartPage_Step3 = "WFU_BeforeYouStartPage_Step3";
    
    public const string WFU_BeforeYouStartPage_SubTitle = "WFU_BeforeYouStartPage_SubTitle";
    
    public const string WFU_BetaWarning_Agree = "WFU_BetaWarning_Agree";
    
    public const string WFU_BetaWarning_Step1 = "WFU_BetaWarning_Step1";
    
    public const string WFU_BetaWarning_Step2 = "WFU_BetaWarning_Step2";
    
    public const string WFU_BetaWarning_Step3 = "WFU_BetaWarning_Step3";
    
    public const string WFU_BetaWarning_Step4 = "WFU_BetaWarning_Step4";
    
    public const string WFU_BetaWarning_Subtitle = "WFU_BetaWarning_Subtitle";
    
    public const string WFU_BluetoothPermissionBottomSheet_Description = "WFU_BluetoothPermissionBottomSheet_Description";
    
    public const string WFU_Bluetooth_TurnBluetoothOn_Caption = "WFU_Bluetooth_TurnBluetoothOn_Caption";
    
    public const string WFU_Common_GoBack = "WFU_Common_GoBack";
    
    public const string WFU_Common_LeaveTheUpdate = "WFU_Common_LeaveTheUpdate";
    
    public const string WFU_ConnectHisBottomSheet_Description = "WFU_ConnectHisBottomSheet_Description";
    
    public const string WFU_ConsentBottomSheet_Description = "WFU_ConsentBottomSheet_Description";
    
    public const string WFU_ConsentBottomSheet_SerialNumberRequired = "WFU_ConsentBottomSheet_SerialNumberRequired";
    
    public const string WFU_ConsentToggle_Title = "WFU_ConsentToggle_Title";
    
    public const string WFU_Consent_ConsentToggleDescription = "WFU_Consent_ConsentToggleDescription";
    
    public const string WFU_Consent_Description = "WFU_Consent_Description";
    
    public const string WFU_Consent_Description_Second = "WFU_Consent_Description_Second";
    
    public const string WFU_Consent_PrivacyNotice = "WFU_Consent_PrivacyNotice";
    
    public const string WFU_HIMutedWarning_Caption = "WFU_HIMutedWarning_Caption";
    
    public const string WFU_HIMutedWarning_Header_BothFailed = "WFU_HIMutedWarning_Header_BothFailed";
    
    public const string WFU_HIMutedWarning_Header_LeftFailed = "WFU_HIMutedWarning_Header_LeftFailed";
    
    public const string WFU_HIMutedWarning_Header_RightFailed = "WFU_HIMutedWarning_Header_RightFailed";
    
    public const string WFU_Notification_Title = "WFU_Notification_Title";
    
    public const string WFU_Preconditions_Disposable_Description = "WFU_Preconditions_Disposable_Description";
    
    public const string WFU_Preconditions_Disposable_Title = "WFU_Preconditions_Disposable_Title";
    
    public const string WFU_Preconditions_Header = "WFU_Preconditions_Header";
    
    public const string WFU_Preconditions_MobileDevice_Description = "WFU_Preconditions_MobileDevice_Description";
    
    public const string WFU_Preconditions_MobileDevice_Title = "WFU_Preconditions_MobileDevice_Title";
    
    public const string WFU_Preconditions_Rechargeable_Description = "WFU_Preconditions_Rechargeable_Description";
    
    public const string WFU_Preconditions_Rechargeable_Title = "WFU_Preconditions_Rechargeable_Title";
    
    public const string WFU_ReleaseNotes_Header = "WFU_ReleaseNotes_Header";
    
    public const string WFU_UpdateAvailablePage_Header = "WFU_UpdateAvailablePage_Header";
    
    public const string WFU_UpdateAvailablePage_NoticeUpdateText = "WFU_UpdateAvailablePage_NoticeUpdateText";
    
    public const string WFU_UpdateAvailablePage_VersionInfo = "WFU_UpdateAvailablePage_VersionInfo";
    
    public const string WFU_UpdateFailed_BeforeApplyText = "WFU_UpdateFailed_BeforeApplyText";
    
    public const string WFU_UpdateFailed_LeftHearingAidNotUpdated = "WFU_UpdateFailed_LeftHearingAidNotUpdated";
    
    public const string WFU_UpdateFailed_LeftHiUpdated = "WFU_UpdateFailed_LeftHiUpdated";
    
    public const string WFU_UpdateFailed_Paragraph = "WFU_UpdateFailed_Paragraph";
    
    public const string WFU_UpdateFailed_RightHearingAidNotUpdated = "WFU_UpdateFailed_RightHearingAidNotUpdated";
    
    public const string WFU_UpdateFailed_RightHiUpdated = "WFU_UpdateFailed_RightHiUpdated";
    
    public const string WFU_UpdateFailed_Title = "WFU_UpdateFailed_Title";
    
    public const string WFU_UpdateInProgressPage_DuringTheUpdateHeader = "WFU_UpdateInProgressPage_DuringTheUpdateHeader";
    
    public const string WFU_UpdateInProgressPage_Header = "WFU_UpdateInProgressPage_Header";
    
    public const string WFU_UpdateInProgressPage_LeftHiProgressTitle = "WFU_UpdateInProgressPage_LeftHiProgressTitle";
    
    public const string WFU_UpdateInProgressPage_Point1 = "WFU_UpdateInProgressPage_Point1";
    
    public const string WFU_UpdateInProgressPage_Point2 = "WFU_UpdateInProgressPage_Point2";
    
    public const string WFU_UpdateInProgressPage_Point3 = "WFU_UpdateInProgressPage_Point3";
    
    public const string WFU_UpdateInProgressPage_RemainingTime = "WFU_UpdateInProgressPage_RemainingTime";
    
    public const string WFU_UpdateInProgressPage_RightHiProgressTitle = "WFU_UpdateInProgressPage_RightHiProgressTitle";
    
    public const string WFU_UpdateNotAvailable_Content = "WFU_UpdateNotAvailable_Content";
    
    public const string WFU_UpdateNotAvailable_Header = "WFU_UpdateNotAvailable_Header";
    
    public const string WFU_UpdateNotAvailable_Title = "WFU_UpdateNotAvailable_Title";
    
    public const string WFU_UpdateNotAvailable_Version = "WFU_UpdateNotAvailable_Version";
    
    public const string WFU_UpdateNotPossible_Paragraph_1 = "WFU_UpdateNotPossible_Paragraph_1";
    
    public const string WFU_UpdateNotPossible_Paragraph_2 = "WFU_UpdateNotPossible_Paragraph_2";
    
    public const string WFU_UpdateNotPossible_Title = "WFU_UpdateNotPossible_Title";
    
    public const string WFU_UpdatePreparationFailed_Message = "WFU_UpdatePreparationFailed_Message";
    
    public const string WFU_UpdatePreparation_Caption = "WFU_UpdatePreparation_Caption";
    
    public const string WFU_UpdatePreparation_SubTitle = "WFU_UpdatePreparation_SubTitle";
    
    public const string WFU_UpdateSuccess_Header = "WFU_UpdateSuccess_Header";
    
    public const string WFU_UpdateSuccess_Title = "WFU_UpdateSuccess_Title";
    
    public const string WatchIntegration_AppName = "WatchIntegration_AppName";
    
    public const string WatchIntegration_BatteryStatusLeftIndicator = "WatchIntegration_BatteryStatusLeftIndicator";
    
    public const string WatchIntegration_BatteryStatusRightIndicator = "WatchIntegration_BatteryStatusRightIndicator";
    
    public const string WatchIntegration_BatteryStatusScreenName = "WatchIntegration_BatteryStatusScreenName";
    
    public const string WatchIntegration_BothCharged = "WatchIntegration_BothCharged";
    
    public const string WatchIntegration_BothCharging = "WatchIntegration_BothCharging";
    
    public const string WatchIntegration_Charged = "WatchIntegration_Charged";
    
    public const string WatchIntegration_Charging = "WatchIntegration_Charging";
    
    public const string WatchIntegration_ComplicationBatteryLevelDisplayName = "WatchIntegration_ComplicationBatteryLevelDisplayName";
    
    public const string WatchIntegration_ComplicationBatteryLevelHeader = "WatchIntegration_ComplicationBatteryLevelHeader";
    
    public const string WatchIntegration_ComplicationBatteryLevelLeftLongIndicator = "WatchIntegration_ComplicationBatteryLevelLeftLongIndicator";
    
    public const string WatchIntegration_ComplicationBatteryLevelLeftShortIndicator = "WatchIntegration_ComplicationBatteryLevelLeftShortIndicator";
    
    public const string WatchIntegration_ComplicationBatteryLevelRightLongIndicator = "WatchIntegration_ComplicationBatteryLevelRightLongIndicator";
    
    public const string WatchIntegration_ComplicationBatteryLevelRightShortIndicator = "WatchIntegration_ComplicationBatteryLevelRightShortIndicator";
    
    public const string WatchIntegration_ComplicationCurrentProgramDisplayName = "WatchIntegration_ComplicationCurrentProgramDisplayName";
    
    public const string WatchIntegration_LeftCharged = "WatchIntegration_LeftCharged";
    
    public const string WatchIntegration_LeftCharging = "WatchIntegration_LeftCharging";
    
    public const string WatchIntegration_ProgramPickerProgramTitle = "WatchIntegration_ProgramPickerProgramTitle";
    
    public const string WatchIntegration_ProgramPickerScreenName = "WatchIntegration_ProgramPickerScreenName";
    
    public const string WatchIntegration_RightCharged = "WatchIntegration_RightCharged";
    
    public const string WatchIntegration_RightCharging = "WatchIntegration_RightCharging";
    
    public const string WatchIntegration_StatusConnecting = "WatchIntegration_StatusConnecting";
    
    public const string WatchIntegration_StatusDeviceDisconnected = "WatchIntegration_StatusDeviceDisconnected";
    
    public const string WatchIntegration_StatusHiDisconnected = "WatchIntegration_StatusHiDisconnected";
    
    public const string WatchIntegration_ToolboxRemoteMicExplanation = "WatchIntegration_ToolboxRemoteMicExplanation";
    
    public const string WatchIntegration_ToolboxRemoteMicTitle = "WatchIntegration_ToolboxRemoteMicTitle";
    
    public const string WatchIntegration_ToolboxScreenName = "WatchIntegration_ToolboxScreenName";
    
    public const string WatchIntegration_ToolboxSoundBoosterTitle = "WatchIntegration_ToolboxSoundBoosterTitle";
    
    public const string WatchIntegration_VolumeControlStreamingInterruptionExplanation = "WatchIntegration_VolumeControlStreamingInterruptionExplanation";
    
    public const string WatchIntegration_VolumeControlStreamingVolumeTitle = "WatchIntegration_VolumeControlStreamingVolumeTitle";
    
    public const string WatchIntegration_VolumeControlSurroundingsVolumeTitle = "WatchIntegration_VolumeControlSurroundingsVolumeTitle";
    
    public const string WatchIntegration_VolumeControlTinnitusInterruptionExplanation = "WatchIntegration_VolumeControlTinnitusInterruptionExplanation";
    
    public const string WatchIntegration_VolumeControlTinnitusVolumeTitle = "WatchIntegration_VolumeControlTinnitusVolumeTitle";
    
    public const string WithdrawConsent_BetaMail = "WithdrawConsent_BetaMail";
}
