/*
 * Holds one static catalogue of string identifiers for UI elements, one field per element, grouped
 * by a leading feature segment such as AboutTheApp, PairingFlow, Troubleshooting, WFU, Controls or
 * Views. Most values join a feature, a page or view, an element and a control type with
 * underscores. For example, HearingAids_HearingAidsInfoView_Model_Label reads as feature
 * HearingAids, view HearingAidsInfoView, element Model and type Label. Nearly all fields are
 * const, so their text is copied into any code that reads them when that code is compiled. The
 * fifteen fields built from ToggleConsentKey are static readonly and get their text once, when the
 * class is first initialized. The class keeps no other state and needs no call order; anything
 * that looks up an element matches the exact string value, not the field name.
 */
namespace Syrora.OneApp.Lib.UI.Automation;

/// <summary>
/// A static class cannot be instantiated or inherited, so these members are only reached as
/// AutomationId.Name. Because most members are const, renaming a field is safe for callers that are
/// recompiled. Changing a value is different: every caller and every lookup that uses the old text
/// has to be rebuilt or edited, or it keeps the old string.
/// </summary>
public static class AutomationId
{
    /// <summary>
    /// The AboutTheApp block starts here, and every value in it begins with AboutTheApp_. Worked
    /// example: the logo image value splits into AboutTheApp, then AppInfoView for the view, Logo
    /// for the element and Image for the control type. The field name is the same segments
    /// concatenated with the underscores dropped.
    /// </summary>
    public const string AboutTheAppAppInfoViewLogoImage = "AboutTheApp_AppInfoView_Logo_Image";
    public const string AboutTheAppAppInfoViewPrivacyNoticeLabel = "AboutTheApp_AppInfoView_PrivacyNotice_Label";
    public const string AboutTheAppAppInfoViewOpenSourceSoftwareLabel = "AboutTheApp_AppInfoView_OpenSourceSoftware_Label";
    /// <summary>
    /// AppNameValue and VersionValue end in _Value rather than _Label. The type segment therefore
    /// tells a lookup whether it targets a value element or a static caption.
    /// </summary>
    public const string AboutTheAppAppInfoViewAppNameValue = "AboutTheApp_AppInfoView_AppName_Value";
    /// <summary>
    /// The value's element segment is Name alone, not NameAndVersion as the field name suggests. A
    /// string search for this element has to use AboutTheApp_AppInfoView_Name_Label.
    /// </summary>
    public const string AboutTheAppAppInfoViewNameAndVersionLabel = "AboutTheApp_AppInfoView_Name_Label";
    public const string AboutTheAppAppInfoViewCopyrightNoticeLabel = "AboutTheApp_AppInfoView_CopyrightNotice_Label";
    /// <summary>
    /// The element segment in the value is VersionPrefix, although the field name says Version. Any
    /// lookup has to use the value text exactly as written here.
    /// </summary>
    public const string AboutTheAppAppInfoViewVersionValue = "AboutTheApp_AppInfoView_VersionPrefix_Value";
    public const string AboutTheAppAppInfoViewManufacturerTintedImage = "AboutTheApp_AppInfoView_Manufacturer_TintedImage";
    public const string AboutTheAppAppInfoViewManufacturingDateLabel = "AboutTheApp_AppInfoView_ManufacturingDate_Label";
    public const string AboutTheAppAppInfoViewManufacturerAddressLabel = "AboutTheApp_AppInfoView_ManufacturerAddress_Label";
    public const string AboutTheAppAppInfoViewHeadquartersAddressLabel = "AboutTheApp_AppInfoView_HeadquartersAddress_Label";
    public const string AboutTheAppAppInfoViewAppInfoLinkLabel = "AboutTheApp_AppInfoView_AppInfoLink_Label";
    public const string AboutTheAppAppInfoViewCeWithNumberTintedImage = "AboutTheApp_AppInfoView_CeWithNumber_TintedImage";
    public const string AboutTheAppAppInfoViewMedicalDeviceTintedImage = "AboutTheApp_AppInfoView_MedicalDevice_TintedImage";
    public const string AboutTheAppAppInfoViewAboutInstructionsTintedImage = "AboutTheApp_AppInfoView_AboutInstructions_TintedImage";
    /// <summary>
    /// BuildNumber and GlobalTradeItemNumber are _Value elements like AppName and Version. Together
    /// with the column keys below, they give each value a separate id from its column heading.
    /// </summary>
    public const string AboutTheAppAppInfoViewBuildNumberValue = "AboutTheApp_AppInfoView_BuildNumber_Value";
    public const string AboutTheAppAppInfoViewGlobalTradeItemNumberValue = "AboutTheApp_AppInfoView_GlobalTradeItemNumber_Value";
    /// <summary>
    /// The element segment MadeInPl stands exactly as written here; lookups must use that spelling.
    /// </summary>
    public const string AboutTheAppAppInfoViewMadeInPlLabel = "AboutTheApp_AppInfoView_MadeInPl_Label";
    public const string AboutTheAppAppInfoViewHelpAndSupportLabel = "AboutTheApp_AppInfoView_HelpAndSupport_Label";
    public const string AboutTheAppAppInfoViewAppInfoHeaderLabel = "AboutTheApp_AppInfoView_AppInfoHeader_Label";
    public const string AboutTheAppAppInfoViewNameColumn = "AboutTheApp_AppInfoView_Name_Column";
    public const string AboutTheAppAppInfoViewVersionColumn = "AboutTheApp_AppInfoView_Version_Column";
    public const string AboutTheAppAppInfoViewBuildColumn = "AboutTheApp_AppInfoView_Build_Column";
    public const string AboutTheAppAppInfoViewGtinColumn = "AboutTheApp_AppInfoView_Gtin_Column";
    public const string AboutTheAppAppInfoViewAppInfoHeadquartersLabel = "AboutTheApp_AppInfoView_AppInfoHeadquarters_Label";
    /// <summary>
    /// The ChRep keys form a set of four: one tinted image and three labels (Name, Address, Text).
    /// Each adds its own suffix to the ChRep stem, which keeps the strings distinct.
    /// </summary>
    public const string AboutTheAppAppInfoViewChRepTintedImage = "AboutTheApp_AppInfoView_ChRep_TintedImage";
    public const string AboutTheAppAppInfoViewChRepNameLabel = "AboutTheApp_AppInfoView_ChRepName_Label";
    public const string AboutTheAppAppInfoViewChRepAddressLabel = "AboutTheApp_AppInfoView_ChRepAddress_Label";
    public const string AboutTheAppAppInfoViewChRepTextLabel = "AboutTheApp_AppInfoView_ChRepText_Label";
    /// <summary>
    /// HelpAndSupportView has three list elements: InstructionsForUse, Troubleshooting and
    /// ContactSupport. They use the _ListElement type, not the _ArrowListElement type used
    /// elsewhere in this class.
    /// </summary>
    public const string AboutTheAppHelpAndSupportViewInstructionsForUseListElement = "AboutTheApp_HelpAndSupportView_InstructionsForUse_ListElement";
    public const string AboutTheAppHelpAndSupportViewTroubleshootingListElement = "AboutTheApp_HelpAndSupportView_Troubleshooting_ListElement";
    public const string AboutTheAppHelpAndSupportViewContactSupportListElement = "AboutTheApp_HelpAndSupportView_ContactSupport_ListElement";
    public const string AboutTheAppNotificationManagementViewBatteryNotificationSettingsLinkArrowListElement = "AboutTheApp_NotificationManagementView_BatteryNotificationSettingsLink_ArrowListElement";
    /// <summary>
    /// InAppNotificationDetails uses no Page or View word in its second segment. Its three keys
    /// still follow the element-then-type order, ending with Label, Label and Button.
    /// </summary>
    public const string AboutTheAppInAppNotificationDetailsTitleLabel = "AboutTheApp_InAppNotificationDetails_Title_Label";
    public const string AboutTheAppInAppNotificationDetailsNotificationContentLabel = "AboutTheApp_InAppNotificationDetails_NotificationContent_Label";
    public const string AboutTheAppInAppNotificationDetailsNotificationLinkButton = "AboutTheApp_InAppNotificationDetails_NotificationLink_Button";
    /// <summary>
    /// The OpenSourceSoftwareView keys cover a header and four per-entry fields. SoftwareName uses
    /// the _Title type while the license fields use _Label.
    /// </summary>
    public const string AboutTheAppOpenSourceSoftwareViewHeaderLabel = "AboutTheApp_OpenSourceSoftwareView_Header_Label";
    public const string AboutTheAppOpenSourceSoftwareViewSoftwareNameTitle = "AboutTheApp_OpenSourceSoftwareView_SoftwareName_Title";
    public const string AboutTheAppOpenSourceSoftwareViewLicenseNameLabel = "AboutTheApp_OpenSourceSoftwareView_LicenseName_Label";
    public const string AboutTheAppOpenSourceSoftwareViewLicenseFullNameLabel = "AboutTheApp_OpenSourceSoftwareView_LicenseFullName_Label";
    public const string AboutTheAppOpenSourceSoftwareViewLicenseTextLabel = "AboutTheApp_OpenSourceSoftwareView_LicenseText_Label";
    public const string AuthenticationMyProfilePageSignInButton = "Authentication_MyProfilePage_SignIn_Button";
    public const string AuthenticationMyProfilePageOtherCredentialsTextLabel = "Authentication_MyProfilePage_OtherCredentialsText_Label";
    /// <summary>
    /// The value's element segment is OnlineServices. The Profile word in the field name does not
    /// appear in the string.
    /// </summary>
    public const string AuthenticationMyProfilePageProfileOnlineServicesImage = "Authentication_MyProfilePage_OnlineServices_Image";
    public const string AuthenticationMyProfilePageParagraphLabel = "Authentication_MyProfilePage_Paragraph_Label";
    public const string AuthenticationMyProfilePageCreateAccountButton = "Authentication_MyProfilePage_CreateAccount_Button";
    public const string AuthenticationMyProfileSignedInPageSignOutButton = "Authentication_MyProfileSignedInPage_SignOut_Button";
    public const string AuthenticationMyProfileSignedInPageUserLabel = "Authentication_MyProfileSignedInPage_User_Label";
    public const string AuthenticationMyProfileSignedInPageParagraphLabel = "Authentication_MyProfileSignedInPage_Paragraph_Label";
    public const string AuthenticationMyProfileSignedInPageProfileIcon = "Authentication_MyProfileSignedInPage_Profile_Icon";
    /// <summary>
    /// LoadingArrowListElement is its own type segment, distinct from ArrowListElement on the next
    /// line. A lookup for the data-location row must include the Loading prefix.
    /// </summary>
    public const string AuthenticationMyProfileSignedInPageDataLocationLoadingArrowListElement = "Authentication_MyProfileSignedInPage_DataLocation_LoadingArrowListElement";
    public const string AuthenticationMyProfileSignedInPageDeleteAccountArrowListElement = "Authentication_MyProfileSignedInPage_DeleteAccount_ArrowListElement";
    public const string AuthenticationCreateAccountPageOneAppUserForm = "Authentication_CreateAccountPage_Email_OneAppUserForm";
    public const string AuthenticationCreateAccountPageContinueButton = "Authentication_CreateAccountPage_Continue_Button";
    public const string AuthenticationCreateAccountPageTextLabel = "Authentication_CreateAccountPage_Text_Label";
    /// <summary>
    /// The three ContinueWith buttons differ only in their element segment; each ends in _Button.
    /// </summary>
    public const string AuthenticationCreateAccountPageContinueWithAppleButton = "Authentication_CreateAccountPage_ContinueWithApple_Button";
    public const string AuthenticationCreateAccountPageContinueWithGoogleButton = "Authentication_CreateAccountPage_ContinueWithGoogle_Button";
    public const string AuthenticationCreateAccountPageContinueWithFacebookButton = "Authentication_CreateAccountPage_ContinueWithFacebook_Button";
    /// <summary>
    /// This value has just three segments (feature, page, Title) with no separate element segment.
    /// It is the same pattern as the other page-title keys in this class.
    /// </summary>
    public const string AuthenticationCreateAccountPageTitle = "Authentication_CreateAccountPage_Title";
    /// <summary>
    /// The HearingAidsDetailsView keys come as a left trio and a right trio (Model, Firmware,
    /// SerialNumber). Each pair differs only by the LeftHi or RightHi prefix on the element
    /// segment.
    /// </summary>
    public const string HearingAidsHearingAidsDetailsViewLeftHiModelLabel = "HearingAids_HearingAidsDetailsView_LeftHiModel_Label";
    public const string HearingAidsHearingAidsDetailsViewLeftHiFirmwareLabel = "HearingAids_HearingAidsDetailsView_LeftHiFirmware_Label";
    public const string HearingAidsHearingAidsDetailsViewLeftHiSerialNumberLabel = "HearingAids_HearingAidsDetailsView_LeftHiSerialNumber_Label";
    public const string HearingAidsHearingAidsDetailsViewRightHiModelLabel = "HearingAids_HearingAidsDetailsView_RightHiModel_Label";
    public const string HearingAidsHearingAidsDetailsViewRightHiFirmwareLabel = "HearingAids_HearingAidsDetailsView_RightHiFirmware_Label";
    public const string HearingAidsHearingAidsDetailsViewRightHiSerialNumberLabel = "HearingAids_HearingAidsDetailsView_RightHiSerialNumber_Label";
    /// <summary>
    /// FindMyHearingAidView has two IconButton keys, LearnMore and CenterMap.
    /// </summary>
    public const string HearingAidsFindMyHearingAidViewLearnMoreIconButton = "HearingAids_FindMyHearingAidView_LearnMore_IconButton";
    public const string HearingAidsFindMyHearingAidViewCenterMapIconButton = "HearingAids_FindMyHearingAidView_CenterMap_IconButton";
    /// <summary>
    /// The HiDistanceDrawer keys mirror left and right. Tinted images, side labels and status
    /// labels each come in a Left and a Right form.
    /// </summary>
    public const string HearingAidsHiDistanceDrawerLeftHearingDeviceTintedImage = "HearingAids_HiDistanceDrawer_LeftHearingDevice_TintedImage";
    public const string HearingAidsHiDistanceDrawerRightHearingDeviceTintedImage = "HearingAids_HiDistanceDrawer_RightHearingDevice_TintedImage";
    public const string HearingAidsHiDistanceDrawerLeftHearingDeviceSideLabel = "HearingAids_HiDistanceDrawer_LeftHearingDeviceSide_Label";
    public const string HearingAidsHiDistanceDrawerRightHearingDeviceSideLabel = "HearingAids_HiDistanceDrawer_RightHearingDeviceSide_Label";
    public const string HearingAidsHiDistanceDrawerLeftHearingDeviceConnectedStatusAddressAndLastSeenLabel = "HearingAids_HiDistanceDrawer_LeftConnectedStatusAddressAndLastSeen_Label";
    public const string HearingAidsHiDistanceDrawerRightHearingDeviceConnectedStatusAddressAndLastSeenLabel = "HearingAids_HiDistanceDrawer_RightConnectedStatusAddressAndLastSeen_Label";
    /// <summary>
    /// The Expander image and the HearingDevicesDetails grid are single keys. Neither has a left or
    /// right variant.
    /// </summary>
    public const string HearingAidsHiDistanceDrawerExpanderTintedImage = "HearingAids_HiDistanceDrawer_Expander_TintedImage";
    public const string HearingAidsHiDistanceDrawerHearingDevicesDetailsGrid = "HearingAids_HiDistanceDrawer_HearingDevicesDetails_Grid";
    public const string HearingAidsHearingAidsInfoViewBatteryLevelCircularGauge = "HearingAids_HearingAidsInfoView_BatteryLevel_CircularGauge";
    public const string HearingAidsHearingAidsInfoViewDisconnectedAnimationView = "HearingAids_HearingAidsInfoView_Disconnected_AnimationView";
    public const string HearingAidsHearingAidsInfoViewHiLabelLabel = "HearingAids_HearingAidsInfoView_HiLabel_Label";
    public const string HearingAidsHearingAidsInfoViewModelLabel = "HearingAids_HearingAidsInfoView_Model_Label";
    public const string HearingAidsHearingAidsOverviewViewLeftHearingAidHearingAidsInfoView = "HearingAids_HearingAidsOverviewView_LeftHearingAid_HearingAidsInfoView";
    public const string HearingAidsHearingAidsOverviewViewRightHearingAidHearingAidsInfoView = "HearingAids_HearingAidsOverviewView_RightHearingAid_HearingAidsInfoView";
    public const string HearingAidsHearingAidsOverviewViewFindMyHearingAidsTileControl = "HearingAids_HearingAidsOverviewView_FindMyHearingAids_TileControl";
    public const string HearingAidsHearingAidsOverviewViewHearingAidsDetailsLinkArrowListElement = "HearingAids_HearingAidsOverviewView_HearingAidsDetailsLink_ArrowListElement";
    public const string HearingAidsHearingAidsOverviewViewPairNewHearingAidsLinkArrowListElement = "HearingAids_HearingAidsOverviewView_PairNewHearingAidsLink_ArrowListElement";
    public const string HearingAidsHearingAidsOverviewViewHearingAidUpdatesTileControl = "HearingAids_HearingAidsOverviewView_HearingAidUpdates_TileControl";
    public const string HearingAidsHearingAidsOverviewViewHearingAidUpdatesTileControlDescription = "HearingAids_HearingAidsOverviewView_HearingAidUpdates_TileControl_Description";
    /// <summary>
    /// The UnpairedHearingDevices image and label share an element segment and differ only in type.
    /// </summary>
    public const string HearingAidsHearingAidsOverviewViewUnpairedHearingDevicesImage = "HearingAids_HearingAidsOverviewView_UnpairedHearingDevices_Image";
    public const string HearingAidsHearingAidsOverviewViewUnpairedHearingDevicesLabel = "HearingAids_HearingAidsOverviewView_UnpairedHearingDevices_Label";
    public const string HearingAidsHearingAidsSettingsViewHearingAidsDetailsLinkArrowListElement = "HearingAids_HearingAidsSettingsView_HearingAidsDetailsLink_ArrowListElement";
    public const string HearingAidsHearingAidsSettingsViewBatteryNotificationSettingsLinkArrowListElement = "HearingAids_HearingAidsSettingsView_BatteryNotificationSettingsLink_ArrowListElement";
    /// <summary>
    /// The HearingFitness block starts here, and every value in it begins with HearingFitness_. The
    /// Title, Notice and DailyWearTimeOverview keys of this view omit a separate element segment.
    /// </summary>
    public const string HearingFitnessHearingFitnessViewTitle = "HearingFitness_HearingFitnessView_Title";
    public const string HearingFitnessHearingFitnessViewWearingTimeArrowListElement = "HearingFitness_HearingFitnessView_WearingTime_ArrowListElement";
    public const string HearingFitnessHearingFitnessViewDailyWearTimeOverview = "HearingFitness_HearingFitnessView_DailyWearTimeOverview";
    /// <summary>
    /// The Dashboard values fold element and type into one final segment, such as
    /// WearingTimeNoDataTitleLabel, instead of separating them with an underscore. Lookups must use
    /// the joined form.
    /// </summary>
    public const string HearingFitnessDashboardWearingTimeNoDataTitleLabel = "HearingFitness_Dashboard_WearingTimeNoDataTitleLabel";
    public const string HearingFitnessDashboardWearingTimeNoDataParagraphLabel = "HearingFitness_Dashboard_WearingTimeNoDataParagraphLabel";
    public const string HearingFitnessDashboardWearingTimeInfoLabel = "HearingFitness_Dashboard_WearingTimeInfoLabel";
    public const string HearingFitnessHearingFitnessViewNotice = "HearingFitness_HearingFitnessView_Notice";
    public const string HearingFitnessHearingFitnessViewLearnMoreButton = "HearingFitness_HearingFitnessView_LearnMore_Button";
    /// <summary>
    /// The onboarding story keys split the title, image and description into separate elements.
    /// Skip and NextOrStartHere are its two buttons.
    /// </summary>
    public const string HearingFitnessOnboardingViewOnboardingStoryTitleLabel = "HearingFitness_OnboardingView_OnboardingStoryTitle_Label";
    public const string HearingFitnessOnboardingViewOnboardingStoryImage = "HearingFitness_OnboardingView_OnboardingStory_Image";
    public const string HearingFitnessOnboardingViewOnboardingStoryDescriptionLabel = "HearingFitness_OnboardingView_OnboardingStoryDescription_Label";
    public const string HearingFitnessOnboardingViewSkipButton = "HearingFitness_OnboardingView_Skip_Button";
    public const string HearingFitnessOnboardingViewNextOrStartHereButton = "HearingFitness_OnboardingView_NextOrStartHere_Button";
    public const string HearingFitnessDailyGoalViewTitle = "HearingFitness_DailyGoalView_Title";
    public const string HearingFitnessDailyGoalViewRoundedPicker = "HearingFitness_DailyGoalView_RoundedPicker";
    /// <summary>
    /// BoldFormattedLabel is a type segment distinct from Label. Lookups for this paragraph must
    /// use that type name.
    /// </summary>
    public const string HearingFitnessDailyGoalViewParagraphBoldFormattedLabel = "HearingFitness_DailyGoalView_Paragraph_BoldFormattedLabel";
    public const string HearingFitnessDailyGoalViewNotice = "HearingFitness_DailyGoalView_Notice";
    public const string HearingFitnessDailyGoalViewConfirmGoalButton = "HearingFitness_DailyGoalView_ConfirmGoal_Button";
    public const string HearingFitnessDailyGoalViewLearnMoreButton = "HearingFitness_DailyGoalView_LearnMore_Button";
    public const string HearingFitnessDailyGoalViewRoundedPickerItem = "HearingFitness_DailyGoalView_RoundedPicker_Item";
    /// <summary>
    /// DailyWearTimeOverview keys name the percent, the wear time and the goal as three separate
    /// labels.
    /// </summary>
    public const string HearingFitnessDailyWearTimeOverviewWearTimePercentLabel = "HearingFitness_DailyWearTimeOverview_WearTimePercent_Label";
    public const string HearingFitnessDailyWearTimeOverviewWearTimeLabel = "HearingFitness_DailyWearTimeOverview_WearTime_Label";
    public const string HearingFitnessDailyWearTimeOverviewWearTimeGoalLabel = "HearingFitness_DailyWearTimeOverview_WearTimeGoal_Label";
    /// <summary>
    /// The WearingTime values have no View or Page word in their second segment. Like the Dashboard
    /// keys, some of them (ChangeGoalButton, LearnMoreButton) join the element and type into one
    /// segment.
    /// </summary>
    public const string HearingFitnessWearingTimeTitle = "HearingFitness_WearingTime_Title";
    public const string HearingFitnessWearingTimeSegmentedControl = "HearingFitness_WearingTime_SegmentedControl";
    public const string HearingFitnessWearingTimeNotice = "HearingFitness_WearingTime_Notice";
    public const string HearingFitnessWearingTimeTimePeriodPicker = "HearingFitness_WearingTime_TimePeriodPicker";
    public const string HearingFitnessWearingTimeViewDailyWearTimeOverview = "HearingFitness_WearingTime_DailyWearTimeOverview";
    public const string HearingFitnessWearingTimeChangeGoalButton = "HearingFitness_WearingTime_ChangeGoalButton";
    public const string HearingFitnessWearingTimeLearnMoreButton = "HearingFitness_WearingTime_LearnMoreButton";
    /// <summary>
    /// The PairingFlow block starts here, and every value in it begins with PairingFlow_.
    /// </summary>
    public const string PairingFlowCheckTheBatteriesPageConfirmButton = "PairingFlow_CheckTheBatteriesPage_Confirm_Button";
    public const string PairingFlowCheckTheBatteriesPageTitle = "PairingFlow_CheckTheBatteriesPage_Title";
    /// <summary>
    /// The value ends in MessageLabel as a single segment, unlike Confirm_Button above it, which
    /// splits element and type.
    /// </summary>
    public const string PairingFlowCheckTheBatteriesPageMessageLabel = "PairingFlow_CheckTheBatteriesPage_MessageLabel";
    public const string PairingFlowCheckTheBatteriesPageChargeYourHearingAidsAnimation = "PairingFlow_CheckTheBatteriesPage_ChargeYourHearingAids_Animation";
    /// <summary>
    /// ConfirmHearingAidsPage has one title and a No and a Yes button, declared No first.
    /// </summary>
    public const string PairingFlowConfirmHearingAidsPageNoButton = "PairingFlow_ConfirmHearingAidsPage_No_Button";
    public const string PairingFlowConfirmHearingAidsPageTitle = "PairingFlow_ConfirmHearingAidsPage_Title";
    public const string PairingFlowConfirmHearingAidsPageYesButton = "PairingFlow_ConfirmHearingAidsPage_Yes_Button";
    /// <summary>
    /// CompanionNotFoundBottomSheet has one label and three buttons: Continue, TryAgain and
    /// Troubleshooting.
    /// </summary>
    public const string PairingFlowCompanionNotFoundBottomSheetCompanionNotFoundLabel = "PairingFlow_CompanionNotFoundBottomSheet_CompanionNotFound_Label";
    public const string PairingFlowCompanionNotFoundBottomSheetContinueButton = "PairingFlow_CompanionNotFoundBottomSheet_Continue_Button";
    public const string PairingFlowCompanionNotFoundBottomSheetTryAgainButton = "PairingFlow_CompanionNotFoundBottomSheet_TryAgain_Button";
    public const string PairingFlowCompanionNotFoundBottomSheetTroubleshootingButton = "PairingFlow_CompanionNotFoundBottomSheet_Troubleshooting_Button";
    public const string PairingFlowConnectingToHearingAidsPageTitle = "PairingFlow_ConnectingToHearingAidsPage_Title";
    public const string PairingFlowConnectingToHearingAidsPagePairingStateDescriptionLabel = "PairingFlow_ConnectingToHearingAidsPage_PairingStateDescription_Label";
    public const string PairingFlowConnectingToHearingAidsPagePartialSuccessContinueButton = "PairingFlow_ConnectingToHearingAidsPage_PartialSuccessContinue_Button";
    public const string PairingFlowConnectingToHearingAidsPageContinueButton = "PairingFlow_ConnectingToHearingAidsPage_Continue_Button";
    public const string PairingFlowConnectingToHearingAidsPageTroubleshootingButton = "PairingFlow_ConnectingToHearingAidsPage_Troubleshooting_Button";
    public const string PairingFlowConnectingToHearingAidsPageTryAgainButton = "PairingFlow_ConnectingToHearingAidsPage_TryAgain_Button";
    public const string PairingFlowPairingToHearingAidsPageTitle = "PairingFlow_PairingToHearingAidsPage_Title";
    public const string PairingFlowPairingToHearingAidsPagePairingStateDescriptionLabel = "PairingFlow_PairingToHearingAidsPage_PairingStateDescription_Label";
    public const string PairingFlowPairingToHearingAidsPagePartialSuccessContinueButton = "PairingFlow_PairingToHearingAidsPage_PartialSuccessContinue_Button";
    public const string PairingFlowPairingToHearingAidsPageContinueButton = "PairingFlow_PairingToHearingAidsPage_Continue_Button";
    public const string PairingFlowPairingToHearingAidsPageTroubleshootingButton = "PairingFlow_PairingToHearingAidsPage_Troubleshooting_Button";
    public const string PairingFlowPairingToHearingAidsPageTryAgainButton = "PairingFlow_PairingToHearingAidsPage_TryAgain_Button";
    /// <summary>
    /// This key has no counterpart on ConnectingToHearingAidsPage. Its value joins element and type
    /// as PairHearingAidsProcessIndicator.
    /// </summary>
    public const string PairingFlowPairingToHearingAidsPagePairHearingAidsProcessIndicator = "PairingFlow_PairingToHearingAidsPage_PairHearingAidsProcessIndicator";
    /// <summary>
    /// PairingInstructionsPage mixes NumberedBodyPoint and BulletBody types. In declaration order
    /// there is one numbered point, two bullets, then three numbered points, followed by a Settings
    /// button and a Troubleshooting button.
    /// </summary>
    public const string PairingFlowPairingInstructionsPageTitle = "PairingFlow_PairingInstructionsPage_Title";
    public const string PairingFlowPairingInstructionsPageTapOpenSettingsNumberedBodyPoint = "PairingFlow_PairingInstructionsPage_TapOpenSettings_NumberedBodyPoint";
    public const string PairingFlowPairingInstructionsPageGoToAccessibilityBulletBody = "PairingFlow_PairingInstructionsPage_GoToAccessibility_BulletBody";
    public const string PairingFlowPairingInstructionsPageTapHearingDevicesBulletBody = "PairingFlow_PairingInstructionsPage_TapHearingDevices_BulletBody";
    public const string PairingFlowPairingInstructionsPageSelectHearingAidsNumberedBodyPoint = "PairingFlow_PairingInstructionsPage_SelectHearingAids_NumberedBodyPoint";
    public const string PairingFlowPairingInstructionsPageTapPairNumberedBodyPoint = "PairingFlow_PairingInstructionsPage_TapPair_NumberedBodyPoint";
    public const string PairingFlowPairingInstructionsPageReturnToAppNumberedBodyPoint = "PairingFlow_PairingInstructionsPage_ReturnToApp_NumberedBodyPoint";
    public const string PairingFlowPairingInstructionsPageSettingsButton = "PairingFlow_PairingInstructionsPage_Settings_Button";
    public const string PairingFlowPairingInstructionsPageTroubleshootingButton = "PairingFlow_PairingInstructionsPage_Troubleshooting_Button";
    /// <summary>
    /// DetectingHearingAidsPage has two state-description labels, DetectionStateDescription and
    /// DetectionHearingAidsDescription, plus a radar animation.
    /// </summary>
    public const string PairingFlowDetectingHearingAidsPageTitle = "PairingFlow_DetectingHearingAidsPage_Title";
    public const string PairingFlowDetectingHearingAidsPageTryAgainButton = "PairingFlow_DetectingHearingAidsPage_TryAgain_Button";
    public const string PairingFlowDetectingHearingAidsPageTroubleshootingButton = "PairingFlow_DetectingHearingAidsPage_Troubleshooting_Button";
    public const string PairingFlowDetectingHearingAidsPageDetectionStateDescriptionLabel = "PairingFlow_DetectingHearingAidsPage_DetectionStateDescription_Label";
    public const string PairingFlowDetectingHearingAidsPageDetectionRadarAnimation = "PairingFlow_DetectingHearingAidsPage_DetectionRadar_Animation";
    public const string PairingFlowDetectingHearingAidsPageDetectionHearingAidsDescriptionLabel = "PairingFlow_DetectingHearingAidsPage_DetectionHearingAidsDescription_Label";
    public const string PairingFlowPairWithHearingAidsPageSubtitleLabel = "PairingFlow_PairWithHearingAidsPage_Subtitle_Label";
    public const string PairingFlowPairWithHearingAidsPagePairingIllustrationImage = "PairingFlow_PairWithHearingAidsPage_PairingIllustration_Image";
    public const string PairingFlowPairWithHearingAidsPageFirstCaptionLabel = "PairingFlow_PairWithHearingAidsPage_FirstCaption_Label";
    public const string PairingFlowPairWithHearingAidsPagePairLaterButton = "PairingFlow_PairWithHearingAidsPage_PairLater_Button";
    public const string PairingFlowPairWithHearingAidsPagePairNowButton = "PairingFlow_PairWithHearingAidsPage_PairNow_Button";
    /// <summary>
    /// The RemoteAssistance block starts here, and every value in it begins with RemoteAssistance_.
    /// </summary>
    public const string RemoteAssistancePairHearingAidsPageDiscardButton = "RemoteAssistance_PairHearingAidsPage_Discard_Button";
    /// <summary>
    /// The waiting-room title and spinner share the WaitingRoom element under VisitPage and differ
    /// only in type.
    /// </summary>
    public const string RemoteAssistanceVisitPageWaitingRoomTitle = "RemoteAssistance_VisitPage_WaitingRoom_Title";
    public const string RemoteAssistanceVisitPageWaitingRoomLoadingSpinner = "RemoteAssistance_VisitPage_WaitingRoom_LoadingSpinner";
    /// <summary>
    /// The left and right status indicators are told apart only by the LeftHearingAid and
    /// RightHearingAid element segments.
    /// </summary>
    public const string RemoteAssistanceVisitPageLeftHearingAidHearingAidStatusIndicator = "RemoteAssistance_VisitPage_LeftHearingAid_HearingAidStatusIndicator";
    public const string RemoteAssistanceVisitPageRightHearingAidHearingAidStatusIndicator = "RemoteAssistance_VisitPage_RightHearingAid_HearingAidStatusIndicator";
    public const string RemoteAssistanceVisitPageVideoOnOffToggleIconButton = "RemoteAssistance_VisitPage_VideoOnOffToggle_IconButton";
    public const string RemoteAssistanceVisitPageMicOnOffToggleIconButton = "RemoteAssistance_VisitPage_MicOnOffToggle_IconButton";
    public const string RemoteAssistanceVisitPageOpenChatIconButtonWithNotification = "RemoteAssistance_VisitPage_OpenChat_IconButtonWithNotification";
    public const string RemoteAssistanceVisitChatPageMessagesCollectionView = "RemoteAssistance_VisitChatPage_Messages_CollectionView";
    /// <summary>
    /// The value's element segment is GoToVisit, although the field name ends in VisitButton.
    /// SignIn and SignUp below keep their names in the value.
    /// </summary>
    public const string RemoteAssistanceWelcomeScreenPageVisitButton = "RemoteAssistance_WelcomeScreenPage_GoToVisit_Button";
    public const string RemoteAssistanceWelcomeScreenPageSignInButton = "RemoteAssistance_WelcomeScreenPage_SignIn_Button";
    public const string RemoteAssistanceWelcomeScreenPageSignUpButton = "RemoteAssistance_WelcomeScreenPage_SignUp_Button";
    /// <summary>
    /// ConsentPage has four numbered paragraph labels (First to Fourth), then Agree and Disagree
    /// buttons.
    /// </summary>
    public const string RemoteAssistanceConsentPageTitle = "RemoteAssistance_ConsentPage_Title";
    public const string RemoteAssistanceConsentPageFirstConsentParagraphLabel = "RemoteAssistance_ConsentPage_FirstConsentParagraph_Label";
    public const string RemoteAssistanceConsentPageSecondConsentParagraphLabel = "RemoteAssistance_ConsentPage_SecondConsentParagraph_Label";
    public const string RemoteAssistanceConsentPageThirdConsentParagraphLabel = "RemoteAssistance_ConsentPage_ThirdConsentParagraph_Label";
    public const string RemoteAssistanceConsentPageFourthConsentParagraphLabel = "RemoteAssistance_ConsentPage_FourthConsentParagraph_Label";
    public const string RemoteAssistanceConsentPageAgreeButton = "RemoteAssistance_ConsentPage_Agree_Button";
    public const string RemoteAssistanceConsentPageDisagreeButton = "RemoteAssistance_ConsentPage_Disagree_Button";
    /// <summary>
    /// The EndVisit values have no Page word, and the OK button key likewise lacks it in its field
    /// name.
    /// </summary>
    public const string RemoteAssistanceEndVisitPageTitle = "RemoteAssistance_EndVisit_Title";
    public const string RemoteAssistanceEndVisitOkButton = "RemoteAssistance_EndVisit_Ok_Button";
    /// <summary>
    /// The RemoteControl block starts here, and every value in it begins with RemoteControl_.
    /// GoToPairingFlowView has a title, an image, a description and a PairNow button.
    /// </summary>
    public const string RemoteControlGoToPairingFlowViewTitleLabel = "RemoteControl_GoToPairingFlowView_Title_Label";
    public const string RemoteControlGoToPairingFlowViewPairingIllustrationImage = "RemoteControl_GoToPairingFlowView_PairingIllustration_Image";
    public const string RemoteControlGoToPairingFlowViewDescriptionLabel = "RemoteControl_GoToPairingFlowView_Description_Label";
    public const string RemoteControlGoToPairingFlowViewPairNowButton = "RemoteControl_GoToPairingFlowView_PairNow_Button";
    /// <summary>
    /// MicEqualiserBottomSheet declares three tinted images (Truck, Speech, Bird), then the
    /// equaliser, two buttons and two rows of labels.
    /// </summary>
    public const string RemoteControlMicEqualiserBottomSheetSubTitleLabel = "RemoteControl_MicEqualiserBottomSheet_SubTitle_Label";
    public const string RemoteControlMicEqualiserBottomSheetTruckTintedImage = "RemoteControl_MicEqualiserBottomSheet_Truck_TintedImage";
    public const string RemoteControlMicEqualiserBottomSheetSpeechTintedImage = "RemoteControl_MicEqualiserBottomSheet_Speech_TintedImage";
    public const string RemoteControlMicEqualiserBottomSheetBirdTintedImage = "RemoteControl_MicEqualiserBottomSheet_Bird_TintedImage";
    public const string RemoteControlMicEqualiserBottomSheetSurroundingStyleEqualiser = "RemoteControl_MicEqualiserBottomSheet_SurroundingStyle_Equaliser";
    public const string RemoteControlMicEqualiserBottomSheetRestoreDefaultButton = "RemoteControl_MicEqualiserBottomSheet_RestoreDefault_Button";
    public const string RemoteControlMicEqualiserBottomSheetLearnMoreButton = "RemoteControl_MicEqualiserBottomSheet_LearnMore_Button";
    public const string RemoteControlMicEqualiserBottomSheetHighValueLabel = "RemoteControl_MicEqualiserBottomSheet_HighValue_Label";
    public const string RemoteControlMicEqualiserBottomSheetMidValueLabel = "RemoteControl_MicEqualiserBottomSheet_MidValue_Label";
    public const string RemoteControlMicEqualiserBottomSheetLowValueLabel = "RemoteControl_MicEqualiserBottomSheet_LowValue_Label";
    public const string RemoteControlMicEqualiserBottomSheetHighLabel = "RemoteControl_MicEqualiserBottomSheet_High_Label";
    public const string RemoteControlMicEqualiserBottomSheetMidLabel = "RemoteControl_MicEqualiserBottomSheet_Mid_Label";
    public const string RemoteControlMicEqualiserBottomSheetLowLabel = "RemoteControl_MicEqualiserBottomSheet_Low_Label";
    /// <summary>
    /// MicEqualiserInstruction lists first, second and third description parts. They are
    /// interleaved with an inactive and an active icon button in declaration order: parts one and
    /// two, inactive, part three, active.
    /// </summary>
    public const string RemoteControlMicEqualiserInstructionTitle = "RemoteControl_MicEqualiserInstruction_Title";
    public const string RemoteControlMicEqualiserInstructionFirstPartDescriptionLabel = "RemoteControl_MicEqualiserInstruction_FirstPartDescription_Label";
    public const string RemoteControlMicEqualiserInstructionSecondPartDescriptionLabel = "RemoteControl_MicEqualiserInstruction_SecondPartDescription_Label";
    public const string RemoteControlMicEqualiserInstructionInactiveMicEqualiserIconButton = "RemoteControl_MicEqualiserInstruction_InactiveMicEqualiser_IconButton";
    public const string RemoteControlMicEqualiserInstructionThirdPartDescriptionLabel = "RemoteControl_MicEqualiserInstruction_ThirdPartDescription_Label";
    public const string RemoteControlMicEqualiserInstructionActiveMicEqualiserIconButton = "RemoteControl_MicEqualiserInstruction_ActiveMicEqualiser_IconButton";
    public const string RemoteControlMicEqualiserInstructionHowItWorksTitle = "RemoteControl_MicEqualiserInstruction_HowItWorks_Title";
    public const string RemoteControlMicEqualiserInstructionHowItWorksFirstPartDescriptionLabel = "RemoteControl_MicEqualiserInstruction_HowItWorks_FirstPartDescription_Label";
    public const string RemoteControlMicEqualiserInstructionHowItWorksFirstBulletDescription = "RemoteControl_MicEqualiserInstruction_HowItWorksFirstBulletDescription";
    public const string RemoteControlMicEqualiserInstructionHowItWorksSecondBulletDescription = "RemoteControl_MicEqualiserInstruction_HowItWorksSecondBulletDescription";
    public const string RemoteControlMicEqualiserInstructionHowItWorksThirdBulletDescription = "RemoteControl_MicEqualiserInstruction_HowItWorksThirdBulletDescription";
    public const string RemoteControlMicEqualiserInstructionHowItWorksSecondPartDescriptionLabel = "RemoteControl_MicEqualiserInstruction_HowItWorks_SecondPartDescription_Label";
    /// <summary>
    /// SoundBoosterBottomSheet has a toggle, an AskToNotShowAgain checkbox and a LearnMore button.
    /// </summary>
    public const string RemoteControlSoundBoosterBottomSheetSoundBoosterToggle = "RemoteControl_SoundBoosterBottomSheet_SoundBooster_Toggle";
    public const string RemoteControlSoundBoosterBottomSheetAskToNotShowAgainCheckbox = "RemoteControl_SoundBoosterBottomSheet_AskToNotShowAgain_Checkbox";
    public const string RemoteControlSoundBoosterBottomSheetLearnMoreButton = "RemoteControl_SoundBoosterBottomSheet_LearnMore_Button";
    /// <summary>
    /// The value ends in ToggleControl and, on the next line, LearnMoreButton. Each joins element
    /// and type without an underscore.
    /// </summary>
    public const string RemoteControlRemoteMicrophoneBottomSheetToggleControl = "RemoteControl_RemoteMicrophoneBottomSheet_ToggleControl";
    public const string RemoteControlRemoteMicrophoneBottomSheetLearnMoreButton = "RemoteControl_RemoteMicrophoneBottomSheet_LearnMoreButton";
    public const string RemoteControlRemoteMicrophoneInstructionTitle = "RemoteControl_RemoteMicrophoneInstruction_Title";
    public const string RemoteControlRemoteMicrophoneInstructionFirstParagraphLabel = "RemoteControl_RemoteMicrophoneInstruction_FirstParagraph_Label";
    public const string RemoteControlRemoteMicrophoneInstructionSecondParagraphLabel = "RemoteControl_RemoteMicrophoneInstruction_SecondParagraph_Label";
    public const string RemoteControlRemoteMicrophoneInstructionInactiveRemoteMicIconButton = "RemoteControl_RemoteMicrophoneInstruction_InactiveRemoteMic_IconButton";
    public const string RemoteControlRemoteMicrophoneInstructionThirdParagraphLabel = "RemoteControl_RemoteMicrophoneInstruction_ThirdParagraph_Label";
    public const string RemoteControlRemoteMicrophoneInstructionActiveRemoteMicIconButton = "RemoteControl_RemoteMicrophoneInstruction_ActiveRemoteMic_IconButton";
    public const string RemoteControlRemoteMicrophoneInstructionHowItWorksTitle = "RemoteControl_RemoteMicrophoneInstruction_HowItWorks_Title";
    /// <summary>
    /// The HowItWorks and Troubleshooting paragraph values fold the section name into the element
    /// segment, such as HowItWorksFirstParagraph, rather than giving it a separate segment.
    /// </summary>
    public const string RemoteControlRemoteMicrophoneInstructionHowItWorksFirstParagraphLabel = "RemoteControl_RemoteMicrophoneInstruction_HowItWorksFirstParagraph_Label";
    public const string RemoteControlRemoteMicrophoneInstructionHowItWorksSecondParagraphLabel = "RemoteControl_RemoteMicrophoneInstruction_HowItWorksSecondParagraph_Label";
    public const string RemoteControlRemoteMicrophoneInstructionTroubleshootingTitle = "RemoteControl_RemoteMicrophoneInstruction_Troubleshooting_Title";
    public const string RemoteControlRemoteMicrophoneInstructionTroubleshootingFirstParagraphLabel = "RemoteControl_RemoteMicrophoneInstruction_TroubleshootingFirstParagraph_Label";
    public const string RemoteControlRemoteMicrophoneInstructionTroubleshootingSecondParagraphLabel = "RemoteControl_RemoteMicrophoneInstruction_TroubleshootingSecondParagraph_Label";
    public const string RemoteControlSoundControlViewVolumeControlMergedVolumeControl = "RemoteControl_SoundControlView_VolumeControlMerged_VolumeControl";
    public const string RemoteControlSoundControlViewVolumeControlLeftVolumeControl = "RemoteControl_SoundControlView_VolumeControlLeft_VolumeControl";
    public const string RemoteControlSoundControlViewVolumeControlRightVolumeControl = "RemoteControl_SoundControlView_VolumeControlRight_VolumeControl";
    public const string RemoteControlSoundControlViewLeftValueLabel = "RemoteControl_SoundControlView_LeftValue_Label";
    public const string RemoteControlSoundControlViewRightValueLabel = "RemoteControl_SoundControlView_RightValue_Label";
    public const string RemoteControlSoundControlViewProgramPickerControl = "RemoteControl_SoundControlView_ProgramPicker_Control";
    public const string RemoteControlSoundControlViewSegmentedControl = "RemoteControl_SoundControlView_SegmentedControl";
    public const string RemoteControlSoundControlViewAlertBar = "RemoteControl_SoundControlView_AlertBar";
    public const string RemoteControlSoundControlViewToolbox = "RemoteControl_SoundControlView_Toolbox";
    /// <summary>
    /// The SoundControlView icon buttons run from StreamingEqualiser to More. Each differs only in
    /// its element segment, and all end in _IconButton.
    /// </summary>
    public const string RemoteControlSoundControlViewStreamingEqualiserIconButton = "RemoteControl_SoundControlView_StreamingEqualiser_IconButton";
    public const string RemoteControlSoundControlViewMicEqualiserIconButton = "RemoteControl_SoundControlView_MicEqualiser_IconButton";
    public const string RemoteControlSoundControlViewMicIconButton = "RemoteControl_SoundControlView_Mic_IconButton";
    public const string RemoteControlSoundControlViewSoundBoosterIconButton = "RemoteControl_SoundControlView_SoundBooster_IconButton";
    public const string RemoteControlSoundControlViewSoundModulationIconButton = "RemoteControl_SoundControlView_SoundModulation_IconButton";
    public const string RemoteControlSoundControlViewTinnitusEqualiserIconButton = "RemoteControl_SoundControlView_TinnitusEqualiser_IconButton";
    public const string RemoteControlSoundControlViewTinnitusModulationIconButton = "RemoteControl_SoundControlView_TinnitusModulation_IconButton";
    public const string RemoteControlSoundControlViewVolumeMergedSplitIconButton = "RemoteControl_SoundControlView_VolumeMergedSplit_IconButton";
    public const string RemoteControlSoundControlViewMuteIconButton = "RemoteControl_SoundControlView_Mute_IconButton";
    public const string RemoteControlSoundControlViewStreamingDevicesIconButton = "RemoteControl_SoundControlView_StreamingDevices_IconButton";
    public const string RemoteControlSoundControlViewMoreIconButton = "RemoteControl_SoundControlView_More_IconButton";
    public const string RemoteControlSoundControlViewSurroundingsSegmentedControl = "RemoteControl_SoundControlView_Surroundings_SegmentedControl";
    public const string RemoteControlSoundControlViewMaskerSegmentedControl = "RemoteControl_SoundControlView_Masker_SegmentedControl";
    /// <summary>
    /// StreamingEqualiserBottomSheet mirrors the mic sheet's subtitle, RestoreDefault and LearnMore
    /// keys. It has a single StreamingEqualiser element instead of separate band labels.
    /// </summary>
    public const string RemoteControlStreamingEqualiserBottomSheetSubTitleLabel = "RemoteControl_StreamingEqualiserBottomSheet_SubTitle_Label";
    public const string RemoteControlStreamingEqualiserBottomSheetFrequenciesStreamingEqualiser = "RemoteControl_StreamingEqualiserBottomSheet_Frequencies_StreamingEqualiser";
    public const string RemoteControlStreamingEqualiserBottomSheetRestoreDefaultButton = "RemoteControl_StreamingEqualiserBottomSheet_RestoreDefault_Button";
    public const string RemoteControlStreamingEqualiserBottomSheetLearnMoreButton = "RemoteControl_StreamingEqualiserBottomSheet_LearnMore_Button";
    /// <summary>
    /// In the three paragraph keys that follow, the field names end in Label but the values end in
    /// _Title. Lookups must use the _Title form.
    /// </summary>
    public const string RemoteControlSoundBoosterInstructionTitle = "RemoteControl_SoundBoosterInstruction_Title";
    public const string RemoteControlSoundBoosterInstructionFirstParagraphLabel = "RemoteControl_SoundBoosterInstruction_FirstParagraph_Title";
    public const string RemoteControlSoundBoosterInstructionSecondParagraphLabel = "RemoteControl_SoundBoosterInstruction_SecondParagraph_Title";
    public const string RemoteControlSoundBoosterInstructionThirdParagraphLabel = "RemoteControl_SoundBoosterInstruction_ThirdParagraph_Title";
    public const string RemoteControlSoundBoosterInstructionInactiveSoundBoosterIconButton = "RemoteControl_SoundBoosterInstruction_InactiveSoundBooster_IconButton";
    public const string RemoteControlSoundBoosterInstructionActiveSoundBoosterIconButton = "RemoteControl_SoundBoosterInstruction_ActiveSoundBooster_IconButton";
    public const string RemoteControlSoundBoosterInstructionHowItWorksTitle = "RemoteControl_SoundBoosterInstruction_HowItWorks_Title";
    public const string RemoteControlSoundBoosterInstructionHowItWorksParagraphLabel = "RemoteControl_SoundBoosterInstruction_HowItWorksParagraph_Label";
    /// <summary>
    /// TinnitusBottomSheet declares a modulations view and five modulation buttons, from Off to
    /// Bustling.
    /// </summary>
    public const string RemoteControlTinnitusBottomSheetModulationsView = "RemoteControl_TinnitusBottomSheet_Modulations_View";
    public const string RemoteControlTinnitusBottomSheetModulationOffIconButton = "RemoteControl_TinnitusBottomSheet_ModulationOff_IconButton";
    public const string RemoteControlTinnitusBottomSheetModulationTranquilIconButton = "RemoteControl_TinnitusBottomSheet_ModulationTranquil_IconButton";
    public const string RemoteControlTinnitusBottomSheetModulationMildIconButton = "RemoteControl_TinnitusBottomSheet_ModulationMild_IconButton";
    /// <summary>
    /// The field name ends in Button, but the value ends in _IconButton, the same as its four
    /// siblings.
    /// </summary>
    public const string RemoteControlTinnitusBottomSheetModulationSpiritedButton = "RemoteControl_TinnitusBottomSheet_ModulationSpirited_IconButton";
    public const string RemoteControlTinnitusBottomSheetModulationBustlingIconButton = "RemoteControl_TinnitusBottomSheet_ModulationBustling_IconButton";
    public const string RemoteControlTinnitusBottomSheetLearnMoreButton = "RemoteControl_TinnitusBottomSheet_LearnMoreButton";
    /// <summary>
    /// The ReusableBlocks block starts here, and every value in it begins with ReusableBlocks_.
    /// ConsumerSupportView has a title, an email list element and two tinted images.
    /// </summary>
    public const string ReusableBlocksConsumerSupportViewTitle = "ReusableBlocks_ConsumerSupportView_Title";
    public const string ReusableBlocksConsumerSupportViewEmailDescriptionListElement = "ReusableBlocks_ConsumerSupportView_EmailDescription_ListElement";
    public const string ReusableBlocksConsumerSupportViewContactTintedImage = "ReusableBlocks_ConsumerSupportView_Contact_TintedImage";
    public const string ReusableBlocksConsumerSupportViewExternalLinkTintedImage = "ReusableBlocks_ConsumerSupportView_ExternalLink_TintedImage";
    /// <summary>
    /// NoInternetBottomSheet and PleaseWaitBottomSheet each use the SubTitle_Label shape. Only
    /// NoInternet adds a caption and an OK button.
    /// </summary>
    public const string ReusableBlocksNoInternetBottomSheetSubTitleLabel = "ReusableBlocks_NoInternetBottomSheet_SubTitle_Label";
    public const string ReusableBlocksNoInternetBottomSheetCaptionLabel = "ReusableBlocks_NoInternetBottomSheet_Caption_Label";
    public const string ReusableBlocksNoInternetBottomSheetOkButton = "ReusableBlocks_NoInternetBottomSheet_Ok_Button";
    public const string ReusableBlocksPleaseWaitBottomSheetSubTitleLabel = "ReusableBlocks_PleaseWaitBottomSheet_SubTitle_Label";
    public const string ReusableBlocksLocationPermissionAndroidPageTitle = "ReusableBlocks_LocationPermissionAndroidPage_Title";
    public const string ReusableBlocksLocationPermissionAndroidPageImage = "ReusableBlocks_LocationPermissionAndroidPage_Image";
    public const string ReusableBlocksLocationPermissionAndroidPagePrivacyNoticeButton = "ReusableBlocks_LocationEnableAndroidPage_PrivacyNotice_Button";
    public const string ReusableBlocksLocationPermissionAndroidPageAllowButton = "ReusableBlocks_LocationEnableAndroidPage_Allow_Button";
    public const string ReusableBlocksLocationPermissionAndroidPagePairLaterButton = "ReusableBlocks_LocationEnableAndroidPage_PairLater_Button";
    /// <summary>
    /// The iOS keys split the same way. Title, image and description use LocationPermissionIosPage,
    /// while the four steps and three buttons use LocationEnableIosPage.
    /// </summary>
    public const string ReusableBlocksLocationPermissionIosPageTitle = "ReusableBlocks_LocationPermissionIosPage_Title";
    public const string ReusableBlocksLocationPermissionIosPageImage = "ReusableBlocks_LocationPermissionIosPage_Image";
    public const string ReusableBlocksLocationPermissionIosPageDescriptionBoldFormattedLabel = "ReusableBlocks_LocationPermissionIosPage_Description_BoldFormattedLabel";
    /// <summary>
    /// The four instruction steps differ only by the digit in InstructionStep1 to InstructionStep4.
    /// </summary>
    public const string ReusableBlocksLocationPermissionIosPageInstructionStep1NumberedBodyPoint = "ReusableBlocks_LocationEnableIosPage_InstructionStep1_NumberedBodyPoint";
    public const string ReusableBlocksLocationPermissionIosPageInstructionStep2NumberedBodyPoint = "ReusableBlocks_LocationEnableIosPage_InstructionStep2_NumberedBodyPoint";
    public const string ReusableBlocksLocationPermissionIosPageInstructionStep3NumberedBodyPoint = "ReusableBlocks_LocationEnableIosPage_InstructionStep3_NumberedBodyPoint";
    public const string ReusableBlocksLocationPermissionIosPageInstructionStep4NumberedBodyPoint = "ReusableBlocks_LocationEnableIosPage_InstructionStep4_NumberedBodyPoint";
    public const string ReusableBlocksLocationPermissionIosPagePrivacyNoticeButton = "ReusableBlocks_LocationEnableIosPage_PrivacyNotice_Button";
    public const string ReusableBlocksLocationPermissionIosPageGoToSettingsButton = "ReusableBlocks_LocationEnableIosPage_GoToSettings_Button";
    public const string ReusableBlocksLocationPermissionIosPageSkipButton = "ReusableBlocks_LocationEnableIosPage_Skip_Button";
    /// <summary>
    /// The Showroom block has one GodzillaPage with six labels (RunId, BrandId, AppName,
    /// AnonymousInstallationId, Env, Country) and a LogEvent button.
    /// </summary>
    public const string ShowroomGodzillaPageRunIdLabel = "Showroom_GodzillaPage_RunId_Label";
    public const string ShowroomGodzillaPageBrandIdLabel = "Showroom_GodzillaPage_BrandId_Label";
    public const string ShowroomGodzillaPageAppNameLabel = "Showroom_GodzillaPage_AppName_Label";
    public const string ShowroomGodzillaPageAnonymousInstallationIdLabel = "Showroom_GodzillaPage_AnonymousInstallationId_Label";
    public const string ShowroomGodzillaPageEnvLabel = "Showroom_GodzillaPage_Env_Label";
    public const string ShowroomGodzillaPageCountryLabel = "Showroom_GodzillaPage_Country_Label";
    public const string ShowroomGodzillaPageLogEventButton = "Showroom_GodzillaPage_LogEvent_Button";
    /// <summary>
    /// The Startup block starts here. BeforeWeStart values have no Page or View word, and its two
    /// buttons are NotNow and Allow.
    /// </summary>
    public const string StartupBeforeWeStartNotNowButton = "Startup_BeforeWeStart_NotNow_Button";
    public const string StartupBeforeWeStartAllowButton = "Startup_BeforeWeStart_Allow_Button";
    public const string StartupMenuMoreViewMyProfileArrowListElement = "Startup_MenuMoreView_MyProfile_ArrowListElement";
    /// <summary>
    /// The three MenuMoreView tiles end in _Tile rather than _TileControl. That is a different type
    /// segment from the TileControl keys elsewhere in this class.
    /// </summary>
    public const string StartupMenuMoreViewHearingFitnessTile = "Startup_MenuMoreView_HearingFitness_Tile";
    /// <summary>
    /// The field name says RemoteAssistance, but the value's element segment is RemoteCare. Lookups
    /// must use RemoteCare.
    /// </summary>
    public const string StartupMenuMoreViewRemoteAssistanceTile = "Startup_MenuMoreView_RemoteCare_Tile";
    public const string StartupMenuMoreViewHelpSupportTile = "Startup_MenuMoreView_HelpSupport_Tile";
    public const string StartupMenuMoreViewAppInfoArrowListElement = "Startup_MenuMoreView_AppInfo_ArrowListElement";
    public const string StartupMenuMoreViewNotificationManagementArrowListElement = "Startup_MenuMoreView_NotificationManagement_ArrowListElement";
    /// <summary>
    /// The field name omits View, but the value includes MenuMoreView like its neighbours.
    /// </summary>
    public const string StartupMenuMoreImportantNewsArrowListElement = "Startup_MenuMoreView_ImportantNews_ArrowListElement";
    public const string StartupHomePageSoundTabItem = "Startup_HomePage_Sound_TabItem";
    public const string StartupHomePageHearingAidsTabItem = "Startup_HomePage_HearingAids_TabItem";
    public const string StartupHomePageMoreTabItem = "Startup_HomePage_More_TabItem";
    public const string TroubleshootingAndroidPairAgainHearingAidsToDevicePageTitle = "Troubleshooting_AndroidPairAgainHearingAidsToDevicePageTitle_Label";
    public const string TroubleshootingAndroidPairAgainHearingAidsToDevicePagePairingImage = "Troubleshooting_AndroidPairAgainHearingAidsToDevicePage_Pairing_Image";
    public const string TroubleshootingAndroidPairAgainHearingAidsToDevicePageFirstInstructionNumberedBodyPoint = "Troubleshooting_AndroidPairAgainHearingAidsToDevicePage_FirstInstruction_NumberedBodyPoint";
    public const string TroubleshootingAndroidPairAgainHearingAidsToDevicePageSecondInstructionNumberedBodyPoint = "Troubleshooting_AndroidPairAgainHearingAidsToDevicePage_SecondInstruction_NumberedBodyPoint";
    public const string TroubleshootingAndroidPairAgainHearingAidsToDevicePageUnpairButton = "Troubleshooting_AndroidPairAgainHearingAidsToDevicePage_Unpair_Button";
    /// <summary>
    /// PairAgainYourHearingAidsPage numbers nine instructions, First to Ninth. The First, Second,
    /// Fifth and Ninth are NumberedBodyPoint, and the rest are BulletBody. The GoToAccessibility
    /// and TapHearingDevices bullets sit between the first and second numbered points.
    /// </summary>
    public const string TroubleshootingPairAgainYourHearingAidsPageTitle = "Troubleshooting_PairAgainYourHearingAidsPage_Title";
    public const string TroubleshootingPairAgainYourHearingAidsPageFirstInstructionNumberedBodyPoint = "Troubleshooting_PairAgainYourHearingAidsPage_FirstInstruction_NumberedBodyPoint";
    public const string TroubleshootingPairAgainYourHearingAidsPageGoToAccessibilityBulletBody = "Troubleshooting_PairAgainYourHearingAidsPage_GoToAccessibility_BulletBody";
    public const string TroubleshootingPairAgainYourHearingAidsPageTapHearingDevicesBulletBody = "Troubleshooting_PairAgainYourHearingAidsPage_TapHearingDevices_BulletBody";
    public const string TroubleshootingPairAgainYourHearingAidsPageSecondInstructionNumberedBodyPoint = "Troubleshooting_PairAgainYourHearingAidsPage_SecondInstruction_NumberedBodyPoint";
    public const string TroubleshootingPairAgainYourHearingAidsPageThirdInstructionBulletBody = "Troubleshooting_PairAgainYourHearingAidsPage_ThirdInstruction_BulletBody";
    public const string TroubleshootingPairAgainYourHearingAidsPageFourthInstructionBulletBody = "Troubleshooting_PairAgainYourHearingAidsPage_FourthInstruction_BulletBody";
    public const string TroubleshootingPairAgainYourHearingAidsPageFifthInstructionNumberedBodyPoint = "Troubleshooting_PairAgainYourHearingAidsPage_FifthInstruction_NumberedBodyPoint";
    public const string TroubleshootingPairAgainYourHearingAidsPageSixthInstructionBulletBody = "Troubleshooting_PairAgainYourHearingAidsPage_SixthInstruction_BulletBody";
    public const string TroubleshootingPairAgainYourHearingAidsPageSeventhInstructionBulletBody = "Troubleshooting_PairAgainYourHearingAidsPage_SeventhInstruction_BulletBody";
    public const string TroubleshootingPairAgainYourHearingAidsPageEighthInstructionBulletBody = "Troubleshooting_PairAgainYourHearingAidsPage_EighthInstruction_BulletBody";
    public const string TroubleshootingPairAgainYourHearingAidsPageNinthInstructionNumberedBodyPoint = "Troubleshooting_PairAgainYourHearingAidsPage_NinthInstruction_NumberedBodyPoint";
    public const string TroubleshootingPairAgainYourHearingAidsPageSettingsButton = "Troubleshooting_PairAgainYourHearingAidsPage_Settings_Button";
    /// <summary>
    /// BatteryHowToExtendLifePage numbers its five points with digits in the element segment,
    /// Point1 to Point5, rather than ordinal words.
    /// </summary>
    public const string TroubleshootingBatteryHowToExtendLifePageTitle = "Troubleshooting_BatteryHowToExtendLifePage_Title";
    public const string TroubleshootingBatteryHowToExtendLifePagePoint1NumberedBodyPoint = "Troubleshooting_BatteryHowToExtendLifePage_Point1_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToExtendLifePagePoint2NumberedBodyPoint = "Troubleshooting_BatteryHowToExtendLifePage_Point2_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToExtendLifePagePoint3NumberedBodyPoint = "Troubleshooting_BatteryHowToExtendLifePage_Point3_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToExtendLifePagePoint4NumberedBodyPoint = "Troubleshooting_BatteryHowToExtendLifePage_Point4_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToExtendLifePagePoint5NumberedBodyPoint = "Troubleshooting_BatteryHowToExtendLifePage_Point5_NumberedBodyPoint";
    /// <summary>
    /// BatteryHowToHandleNewPage pairs each of its three steps with a tinted image.
    /// StepLetItBreath, StepKeepItClean and StepAvoidWater match the LetItBreath, KeepItClean and
    /// AvoidWater images, whose element segments drop the Step prefix.
    /// </summary>
    public const string TroubleshootingBatteryHowToHandleNewPageTitle = "Troubleshooting_BatteryHowToHandleNewPage_Title";
    public const string TroubleshootingBatteryHowToHandleNewPageWarningNotice = "Troubleshooting_BatteryHowToHandleNewPage_Warning_Notice";
    public const string TroubleshootingBatteryHowToHandleNewPageStepLetItBreathNumberedBodyPoint = "Troubleshooting_BatteryHowToHandleNewPage_StepLetItBreath_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToHandleNewPageStepKeepItCleanNumberedBodyPoint = "Troubleshooting_BatteryHowToHandleNewPage_StepKeepItClean_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToHandleNewPageStepAvoidWaterNumberedBodyPoint = "Troubleshooting_BatteryHowToHandleNewPage_StepAvoidWater_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToHandleNewPageLetItBreathTintedImage = "Troubleshooting_BatteryHowToHandleNewPage_LetItBreath_TintedImage";
    public const string TroubleshootingBatteryHowToHandleNewPageKeepItCleanTintedImage = "Troubleshooting_BatteryHowToHandleNewPage_KeepItClean_TintedImage";
    public const string TroubleshootingBatteryHowToHandleNewPageAvoidWaterTintedImage = "Troubleshooting_BatteryHowToHandleNewPage_AvoidWater_TintedImage";
    /// <summary>
    /// BatteryHowToImproveReadingsPage uses the same step-and-image pairing with four steps.
    /// StepRestartHearingAids pairs with the RestartHearingAids image, and so on through
    /// LetItBreath.
    /// </summary>
    public const string TroubleshootingBatteryHowToImproveReadingsPageTitle = "Troubleshooting_BatteryHowToImproveReadingsPage_Title";
    public const string TroubleshootingBatteryHowToImproveReadingsPageWarningNotice = "Troubleshooting_BatteryHowToImproveReadingsPage_Warning_Notice";
    public const string TroubleshootingBatteryHowToImproveReadingsPageStepRestartHearingAidsNumberedBodyPoint = "Troubleshooting_BatteryHowToImproveReadingsPage_StepRestartHearingAids_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToImproveReadingsPageStepOpenTheBatteryDrawerNumberedBodyPoint = "Troubleshooting_BatteryHowToImproveReadingsPage_StepOpenTheBatteryDrawer_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToImproveReadingsPageStepKeepItCleanNumberedBodyPoint = "Troubleshooting_BatteryHowToImproveReadingsPage_StepKeepItClean_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToImproveReadingsPageStepLetItBreathNumberedBodyPoint = "Troubleshooting_BatteryHowToImproveReadingsPage_StepLetItBreath_NumberedBodyPoint";
    public const string TroubleshootingBatteryHowToImproveReadingsPageRestartHearingAidsTintedImage = "Troubleshooting_BatteryHowToImproveReadingsPage_RestartHearingAids_TintedImage";
    public const string TroubleshootingBatteryHowToImproveReadingsPageOpenTheBatteryDrawerTintedImage = "Troubleshooting_BatteryHowToImproveReadingsPage_OpenTheBatteryDrawer_TintedImage";
    public const string TroubleshootingBatteryHowToImproveReadingsPageKeepItCleanTintedImage = "Troubleshooting_BatteryHowToImproveReadingsPage_KeepItClean_TintedImage";
    public const string TroubleshootingBatteryHowToImproveReadingsPageLetItBreathTintedImage = "Troubleshooting_BatteryHowToImproveReadingsPage_LetItBreath_TintedImage";
    public const string TroubleshootingCheckForMobileDeviceUpdatesPageTitle = "Troubleshooting_CheckForMobileDeviceUpdatesPage_Title";
    public const string TroubleshootingCheckForMobileDeviceUpdatesPageUpdateAvailableImage = "Troubleshooting_CheckForMobileDeviceUpdatesPage_UpdateAvailable_Image";
    public const string TroubleshootingCheckForMobileDeviceUpdatesPageCheckPhoneUpdatesButton = "Troubleshooting_CheckForMobileDeviceUpdatesPage_CheckPhoneUpdates_Button";
    public const string TroubleshootingCheckForMobileDeviceUpdatesPageInstructionNumberedBodyPoint = "Troubleshooting_CheckForMobileDeviceUpdatesPage_Instruction_NumberedBodyPoint";
    public const string TroubleshootingCheckForMobileDeviceUpdatesPageFirstNumberedBodyPoint = "Troubleshooting_CheckForMobileDeviceUpdatesPage_Instruction_NumberedBodyPoint_1";
    public const string TroubleshootingCheckForMobileDeviceUpdatesPageSecondNumberedBodyPoint = "Troubleshooting_CheckForMobileDeviceUpdatesPage_Instruction_NumberedBodyPoint_2";
    public const string TroubleshootingCheckForMobileDeviceUpdatesPageThirdNumberedBodyPoint = "Troubleshooting_CheckForMobileDeviceUpdatesPage_Instruction_NumberedBodyPoint_3";
    public const string TroubleshootingCheckForMobileDeviceUpdatesPageFourthNumberedBodyPoint = "Troubleshooting_CheckForMobileDeviceUpdatesPage_Instruction_NumberedBodyPoint_4";
    public const string TroubleshootingCheckTheBatteriesPageTitle = "Troubleshooting_CheckTheBatteriesPage_Title";
    public const string TroubleshootingCheckTheBatteriesPageInstructionLabel = "Troubleshooting_CheckTheBatteriesPage_Instruction_Label";
    public const string TroubleshootingCheckTheBatteriesPageBatteryChargingAnimation = "Troubleshooting_CheckTheBatteriesPage_BatteryCharging_Animation";
    /// <summary>
    /// ClearBluetoothCachePage has three instruction points and a GoToSettings button; the same
    /// GoToSettings element recurs on several later pages.
    /// </summary>
    public const string TroubleshootingClearBluetoothCachePageTitle = "Troubleshooting_ClearBluetoothCachePage_Title";
    public const string TroubleshootingClearBluetoothCachePageFirstInstructionNumberedBodyPoint = "Troubleshooting_ClearBluetoothCachePage_FirstInstruction_NumberedBodyPoint";
    public const string TroubleshootingClearBluetoothCachePageSecondInstructionNumberedBodyPoint = "Troubleshooting_ClearBluetoothCachePage_SecondInstruction_NumberedBodyPoint";
    public const string TroubleshootingClearBluetoothCachePageThirdInstructionNumberedBodyPoint = "Troubleshooting_ClearBluetoothCachePage_ThirdInstruction_NumberedBodyPoint";
    public const string TroubleshootingClearBluetoothCachePageGoToSettingsButton = "Troubleshooting_ClearBluetoothCachePage_GoToSettings_Button";
    /// <summary>
    /// The Follow3RulesPage title is declared after its three points, but declaration order has no
    /// effect on the values.
    /// </summary>
    public const string TroubleshootingFollow3RulesPageFirstNumberedBodyPoint = "Troubleshooting_Follow3RulesPage_First_NumberedBodyPoint";
    public const string TroubleshootingFollow3RulesPageSecondNumberedBodyPoint = "Troubleshooting_Follow3RulesPage_Second_NumberedBodyPoint";
    public const string TroubleshootingFollow3RulesPageThirdNumberedBodyPoint = "Troubleshooting_Follow3RulesPage_Third_NumberedBodyPoint";
    public const string TroubleshootingFollow3RulesPageTitle = "Troubleshooting_Follow3RulesPage_Title";
    /// <summary>
    /// RootTroubleshootingPage groups its list elements under three section labels. Batteries has
    /// three rows, Connectivity four, and TvAdapter six, the last with an extra subtitle label.
    /// </summary>
    public const string TroubleshootingRootTroubleshootingPageBatteriesLabel = "Troubleshooting_RootTroubleshootingPage_Batteries_Label";
    public const string TroubleshootingRootTroubleshootingPageHowToHandleNewBatteriesArrowListElement = "Troubleshooting_RootTroubleshootingPage_HowToHandleNewBatteries_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageHowToImproveBatteryReadingArrowListElement = "Troubleshooting_RootTroubleshootingPage_HowToImproveBatteryReading_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageHowToExtendBatteryLifeArrowListElement = "Troubleshooting_RootTroubleshootingPage_HowToExtendBatteryLife_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageConnectivityLabel = "Troubleshooting_RootTroubleshootingPage_Connectivity_Label";
    public const string TroubleshootingRootTroubleshootingPageOneHearingDeviceDisconnectedArrowListElement = "Troubleshooting_RootTroubleshootingPage_OneHearingDeviceDisconnected_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageRepeatingStreamingBreaksArrowListElement = "Troubleshooting_RootTroubleshootingPage_RepeatingStreamingBreaks_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageGeneralConnectivityArrowListElement = "Troubleshooting_RootTroubleshootingPage_GeneralConnectivity_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageOneHearingAidNotStreamingArrowListElement = "Troubleshooting_RootTroubleshootingPage_OneHearingAidNotStreaming_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageTvAdapterLabel = "Troubleshooting_RootTroubleshootingPage_TvAdapter_Label";
    public const string TroubleshootingRootTroubleshootingPageTvAdapterSubtitleLabel = "Troubleshooting_RootTroubleshootingPage_TvAdapterSubtitle_Label";
    public const string TroubleshootingRootTroubleshootingPageConnectingTvAdapterArrowListElement = "Troubleshooting_RootTroubleshootingPage_ConnectingTvAdapter_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPagePhoneInterruptTvArrowListElement = "Troubleshooting_RootTroubleshootingPage_PhoneInterruptTv_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageTvTooLoudArrowListElement = "Troubleshooting_RootTroubleshootingPage_TvTooLoud_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageTvSoundsOffOnArrowListElement = "Troubleshooting_RootTroubleshootingPage_TvSoundsOffOn_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageJumpingProgramsArrowListElement = "Troubleshooting_RootTroubleshootingPage_JumpingPrograms_ArrowListElement";
    public const string TroubleshootingRootTroubleshootingPageHowToPairHaAndTvaArrowListElement = "Troubleshooting_RootTroubleshootingPage_HowToPairHaAndTva_ArrowListElement";
    /// <summary>
    /// TroubleshootingSolutionsGroupPage repeats Troubleshooting in both the feature and page
    /// segments. It starts with two MostLikelySolution rows, an OtherSolutions label and a warning
    /// notice.
    /// </summary>
    public const string TroubleshootingTroubleshootingSolutionsGroupPageTitle = "Troubleshooting_TroubleshootingSolutionsGroupPage_Title";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageFirstMostLikelySolutionArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_FirstMostLikelySolution_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageSecondMostLikelySolutionArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_SecondMostLikelySolution_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageOtherSolutionsLabel = "Troubleshooting_TroubleshootingSolutionsGroupPage_OtherSolutions_Label";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageWarningNotice = "Troubleshooting_TroubleshootingSolutionsGroupPage_Warning_Notice";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageClearBluetoothCacheArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_ClearBluetoothCache_ArrowListElement";
    /// <summary>
    /// The platform is placed in the type segment, AndroidArrowListElement and IosArrowListElement,
    /// while both share the PairAgainYourHearingAids element.
    /// </summary>
    public const string TroubleshootingTroubleshootingSolutionsGroupPagePairAgainYourHearingAidsAndroidArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_PairAgainYourHearingAids_AndroidArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPagePairAgainYourHearingAidsIosArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_PairAgainYourHearingAids_IosArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageCheckTheBatteriesArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_CheckTheBatteries_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageContactSupportArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_ContactSupport_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageTryWithoutHearingAidsArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_TryWithoutHearingAids_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageFollow3RulesArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_Follow3Rules_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageTurnOffWiFiArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_TurnOffWiFi_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageCheckForMobileDeviceUpdatesArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_CheckForMobileDeviceUpdates_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageTurnOffBluetoothInAllNearbyDevicesArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_TurnOffBluetoothInAllNearbyDevices_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageRestartYourHearingAidsArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_RestartYourHearingAids_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageRestartTheAppArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_RestartTheApp_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageRestartYourMobileDeviceArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_RestartYourMobileDevice_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageTurnOffAllOtherBluetoothDevicesArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_TurnOffAllOtherBluetoothDevices_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageTurnOffBluetoothInOtherNearbyPhonesArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_TurnOffBluetoothInOtherNearbyPhones_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPagePlaySoundArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_PlaySound_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageDisablePhoneSystemSoundsArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_DisablePhoneSystemSounds_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPagePutTvaCloserToHearingAidsArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_PutTvaCloserToHearingAids_ArrowListElement";
    /// <summary>
    /// The value reads CloseAppArrow_ListElement, with the underscore after Arrow rather than
    /// before it. Lookups must match this exact split.
    /// </summary>
    public const string TroubleshootingTroubleshootingSolutionsGroupPageCloseAppArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_CloseAppArrow_ListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPagePairTvaWithHearingAidsAgainArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_PairTvaWithHearingAidsAgain_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPagePutSilentModeArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_PutSilentMode_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageReconnectHearingAidsArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_ReconnectHearingAids_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageRemovePairingWithOtherDevicesArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_RemovePairingWithOtherDevices_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageRemoveOtherBluetoothConnectionsArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_RemoveOtherBluetoothConnections_ArrowListElement";
    public const string TroubleshootingTroubleshootingSolutionsGroupPageUse1HearingAidArrowListElement = "Troubleshooting_TroubleshootingSolutionsGroupPage_Use1HearingAid_ArrowListElement";
    /// <summary>
    /// TryWithoutHearingAidsPage has a title, a notice label and a ConnectLater button.
    /// </summary>
    public const string TroubleshootingTryWithoutHearingAidsPageTitle = "Troubleshooting_TryWithoutHearingAidsPage_Title";
    public const string TroubleshootingTryWithoutHearingAidsPageNoticeLabel = "Troubleshooting_TryWithoutHearingAidsPage_Notice_Label";
    public const string TroubleshootingTryWithoutHearingAidsPageConnectLaterButton = "Troubleshooting_TryWithoutHearingAidsPage_ConnectLater_Button";
    /// <summary>
    /// TurnBluetoothOffAndOnPage has three instruction points named First to Third.
    /// </summary>
    public const string TroubleshootingTurnBluetoothOffAndOnPageTitle = "Troubleshooting_TurnBluetoothOffAndOnPage_Title";
    public const string TroubleshootingTurnBluetoothOffAndOnPageFirstInstructionNumberedBodyPoint = "Troubleshooting_TurnBluetoothOffAndOnPage_FirstInstruction_NumberedBodyPoint";
    public const string TroubleshootingTurnBluetoothOffAndOnPageSecondInstructionNumberedBodyPoint = "Troubleshooting_TurnBluetoothOffAndOnPage_SecondInstruction_NumberedBodyPoint";
    public const string TroubleshootingTurnBluetoothOffAndOnPageThirdInstructionNumberedBodyPoint = "Troubleshooting_TurnBluetoothOffAndOnPage_ThirdInstruction_NumberedBodyPoint";
    /// <summary>
    /// TurnOffBluetoothInAllNearbyDevicesPage has two labels whose element segments differ only by
    /// Information versus Instruction, plus an image.
    /// </summary>
    public const string TroubleshootingTurnOffBluetoothInAllNearbyDevicesPageTitle = "Troubleshooting_TurnOffBluetoothInAllNearbyDevicesPage_Title";
    public const string TroubleshootingTurnOffBluetoothInAllNearbyDevicesPageTurnOffNearbyDevicesInformationLabel = "Troubleshooting_TurnOffBluetoothInAllNearbyDevicesPage_TurnOffNearbyDevicesInformation_Label";
    public const string TroubleshootingTurnOffBluetoothInAllNearbyDevicesPageTurnOffNearbyDevicesInstructionLabel = "Troubleshooting_TurnOffBluetoothInAllNearbyDevicesPage_TurnOffNearbyDevicesInstruction_Label";
    public const string TroubleshootingTurnOffBluetoothInAllNearbyDevicesPageBluetoothDevicesImage = "Troubleshooting_TurnOffBluetoothInAllNearbyDevicesPage_BluetoothDevices_Image";
    /// <summary>
    /// TurnOffWiFiPage has one Android-specific image and three points.
    /// </summary>
    public const string TroubleshootingTurnOffWiFiPageTitle = "Troubleshooting_TurnOffWiFiPage_Title";
    public const string TroubleshootingTurnOffWiFiPageTurnOffWiFiAndroidImage = "Troubleshooting_TurnOffWiFiPage_TurnOffWiFiAndroid_Image";
    public const string TroubleshootingTurnOffWiFiPageFirstNumberedBodyPoint = "Troubleshooting_TurnOffWiFiPage_First_NumberedBodyPoint";
    public const string TroubleshootingTurnOffWiFiPageSecondNumberedBodyPoint = "Troubleshooting_TurnOffWiFiPage_Second_NumberedBodyPoint";
    public const string TroubleshootingTurnOffWiFiPageThirdNumberedBodyPoint = "Troubleshooting_TurnOffWiFiPage_Third_NumberedBodyPoint";
    /// <summary>
    /// TroubleshootingUnpairHearingAidsPage's TintedImage key has no element segment; it is just
    /// page plus type.
    /// </summary>
    public const string TroubleshootingUnpairHearingAidsPageTitle = "Troubleshooting_UnpairHearingAidsPage_Title";
    public const string TroubleshootingUnpairHearingAidsPageFirstInstructionNumberedBodyPoint = "Troubleshooting_UnpairHearingAidsPage_FirstInstruction_NumberedBodyPoint";
    public const string TroubleshootingUnpairHearingAidsPageSecondInstructionNumberedBodyPoint = "Troubleshooting_UnpairHearingAidsPage_SecondInstruction_NumberedBodyPoint";
    public const string TroubleshootingUnpairHearingAidsPageUnpairButton = "Troubleshooting_UnpairHearingAidsPage_Unpair_Button";
    public const string TroubleshootingUnpairHearingAidsPageTintedImage = "Troubleshooting_UnpairHearingAidsPage_TintedImage";
    /// <summary>
    /// ConnectToTvSetPage lists four connection ways. Each has a TileControl key and an Image key
    /// sharing the element segment (TvToslink, TvaWithRca, TvaWithScart, TvaWithMiniJack).
    /// </summary>
    public const string TroubleshootingConnectToTvSetPageWaysToConnectLabel = "Troubleshooting_ConnectToTvSetPage_WaysToConnect_Label";
    public const string TroubleshootingConnectToTvSetPageTvToslinkTileControl = "Troubleshooting_ConnectToTvSetPage_TvToslink_TileControl";
    public const string TroubleshootingConnectToTvSetPageTvToslinkImage = "Troubleshooting_ConnectToTvSetPage_TvToslink_Image";
    public const string TroubleshootingConnectToTvSetPageTvaWithRcaTileControl = "Troubleshooting_ConnectToTvSetPage_TvaWithRca_TileControl";
    public const string TroubleshootingConnectToTvSetPageTvaWithRcaImage = "Troubleshooting_ConnectToTvSetPage_TvaWithRca_Image";
    public const string TroubleshootingConnectToTvSetPageTvaWithScartTileControl = "Troubleshooting_ConnectToTvSetPage_TvaWithScart_TileControl";
    public const string TroubleshootingConnectToTvSetPageTvaWithScartImage = "Troubleshooting_ConnectToTvSetPage_TvaWithScart_Image";
    public const string TroubleshootingConnectToTvSetPageTvaWithMiniJackTileControl = "Troubleshooting_ConnectToTvSetPage_TvaWithMiniJack_TileControl";
    public const string TroubleshootingConnectToTvSetPageTvaWithMiniJackImage = "Troubleshooting_ConnectToTvSetPage_TvaWithMiniJack_Image";
    /// <summary>
    /// PairTvaWithHearingAidsPage pairs steps with animation views. Two animations
    /// (RestartYourHearingAids1 and 2) follow the restart step, and a DisposableBatteryType variant
    /// of the restart step and its animation comes last.
    /// </summary>
    public const string TroubleshootingPairTvaWithHearingAidsPageTitle = "Troubleshooting_PairTvaWithHearingAidsPage_Title";
    public const string TroubleshootingPairTvaWithHearingAidsPageTutorialInfoLabel = "Troubleshooting_PairTvaWithHearingAidsPage_TutorialInfo_Label";
    public const string TroubleshootingPairTvaWithHearingAidsPageSeeTutorialButton = "Troubleshooting_PairTvaWithHearingAidsPage_SeeTutorial_Button";
    public const string TroubleshootingPairTvaWithHearingAidsPageStepTvaIsPoweredOnNumberedBodyPoint = "Troubleshooting_PairTvaWithHearingAidsPage_StepTvaIsPoweredOn_NumberedBodyPoint";
    public const string TroubleshootingPairTvaWithHearingAidsPageTvAdapterPowerCheckAnimationView = "Troubleshooting_PairTvaWithHearingAidsPage_TvAdapterPowerCheck_AnimationView";
    public const string TroubleshootingPairTvaWithHearingAidsPageStepRestartYourHearingAidsNumberedBodyPoint = "Troubleshooting_PairTvaWithHearingAidsPage_StepRestartYourHearingAids_NumberedBodyPoint";
    public const string TroubleshootingPairTvaWithHearingAidsPageRestartYourHearingAids1AnimationView = "Troubleshooting_PairTvaWithHearingAidsPage_RestartYourHearingAids1_AnimationView";
    public const string TroubleshootingPairTvaWithHearingAidsPageRestartYourHearingAids2AnimationView = "Troubleshooting_PairTvaWithHearingAidsPage_RestartYourHearingAids2_AnimationView";
    public const string TroubleshootingPairTvaWithHearingAidsPageStepPlaceHearingAidsCloseNumberedBodyPoint = "Troubleshooting_PairTvaWithHearingAidsPage_StepPlaceHearingAidsClose_NumberedBodyPoint";
    public const string TroubleshootingPairTvaWithHearingAidsPagePlaceHearingAidsCloseAnimationView = "Troubleshooting_PairTvaWithHearingAidsPage_PlaceHearingAidsClose_AnimationView";
    /// <summary>
    /// This animation key is declared before its step key on the next line; both carry the
    /// DisposableBatteryType suffix in the element segment.
    /// </summary>
    public const string TroubleshootingPairTvaWithHearingAidsPageRestartYourHearingAidsDisposableBatteryTypeAnimationView = "Troubleshooting_PairTvaWithHearingAidsPage_RestartYourHearingAidsDisposableBatteryType_AnimationView";
    public const string TroubleshootingPairTvaWithHearingAidsPageStepRestartYourHearingAidsDisposableBatteryTypeNumberedBodyPoint = "Troubleshooting_PairTvaWithHearingAidsPage_StepRestartYourHearingAidsDisposableBatteryType_NumberedBodyPoint";
    /// <summary>
    /// ConnectTvaToslinkPage pairs two connection steps with images, then a tutorial label and a
    /// SeeTutorial button.
    /// </summary>
    public const string TroubleshootingConnectTvaToslinkPageTitle = "Troubleshooting_ConnectTvaToslinkPage_Title";
    public const string TroubleshootingConnectTvaToslinkPageStepConnectToslinkToTvaNumberedBodyPoint = "Troubleshooting_ConnectTvaToslinkPage_StepConnectToslinkToTva_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaToslinkPageConnectToslinkToTvaImage = "Troubleshooting_ConnectTvaToslinkPage_ConnectToslinkToTva_Image";
    public const string TroubleshootingConnectTvaToslinkPageStepConnectToslinkToTvSetNumberedBodyPoint = "Troubleshooting_ConnectTvaToslinkPage_StepConnectToslinkToTvSet_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaToslinkPageConnectToslinkToTvSetImage = "Troubleshooting_ConnectTvaToslinkPage_ConnectToslinkToTvSet_Image";
    public const string TroubleshootingConnectTvaToslinkPageTutorialInfoLabel = "Troubleshooting_ConnectTvaToslinkPage_TutorialInfo_Label";
    public const string TroubleshootingConnectTvaToslinkPageSeeTutorialButton = "Troubleshooting_ConnectTvaToslinkPage_SeeTutorial_Button";
    /// <summary>
    /// ConnectTvaRcaPage follows the Toslink layout. Its first image value keeps the Step prefix,
    /// StepConnectRcaToTva_Image, while the second image, ConnectRcaToTvSet_Image, does not.
    /// </summary>
    public const string TroubleshootingConnectTvaRcaPageTitle = "Troubleshooting_ConnectTvaRcaPage_Title";
    public const string TroubleshootingConnectTvaRcaPageStepConnectRcaToTvaNumberedBodyPoint = "Troubleshooting_ConnectTvaRcaPage_StepConnectRcaToTva_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaRcaPageStepConnectRcaToTvaImage = "Troubleshooting_ConnectTvaRcaPage_StepConnectRcaToTva_Image";
    public const string TroubleshootingConnectTvaRcaPageStepConnectRcaToTvSetNumberedBodyPoint = "Troubleshooting_ConnectTvaRcaPage_StepConnectRcaToTvSet_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaRcaPageConnectRcaToTvSetImage = "Troubleshooting_ConnectTvaRcaPage_ConnectRcaToTvSet_Image";
    public const string TroubleshootingConnectTvaRcaPageTutorialInfoLabel = "Troubleshooting_ConnectTvaRcaPage_TutorialInfo_Label";
    public const string TroubleshootingConnectTvaRcaPageSeeTutorialButton = "Troubleshooting_ConnectTvaRcaPage_SeeTutorial_Button";
    /// <summary>
    /// ConnectTvaScartPage starts with RcaToTva segments, then adds a RcaToScartAdapter step and a
    /// ScartAdapterToTvSet step, each with an image.
    /// </summary>
    public const string TroubleshootingConnectTvaScartPageTitle = "Troubleshooting_ConnectTvaScartPage_Title";
    public const string TroubleshootingConnectTvaScartPageStepConnectRcaToTvaNumberedBodyPoint = "Troubleshooting_ConnectTvaScartPage_StepConnectRcaToTva_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaScartPageConnectRcaToTvaImage = "Troubleshooting_ConnectTvaScartPage_ConnectRcaToTva_Image";
    public const string TroubleshootingConnectTvaScartPageStepConnectRcaToScartAdapterNumberedBodyPoint = "Troubleshooting_ConnectTvaScartPage_StepConnectRcaToScartAdapter_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaScartPageConnectRcaToScartAdapterImage = "Troubleshooting_ConnectTvaScartPage_ConnectRcaToScartAdapter_Image";
    public const string TroubleshootingConnectTvaScartPageStepConnectScartAdapterToTvSetNumberedBodyPoint = "Troubleshooting_ConnectTvaScartPage_StepConnectScartAdapterToTvSet_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaScartPageConnectScartAdapterToTvSetImage = "Troubleshooting_ConnectTvaScartPage_ConnectScartAdapterToTvSet_Image";
    public const string TroubleshootingConnectTvaScartPageTutorialInfoLabel = "Troubleshooting_ConnectTvaScartPage_TutorialInfo_Label";
    public const string TroubleshootingConnectTvaScartPageSeeTutorialButton = "Troubleshooting_ConnectTvaScartPage_SeeTutorial_Button";
    /// <summary>
    /// ConnectTvaMiniJackPage has the same three-step shape as the Scart page, with MiniJackAdapter
    /// in place of ScartAdapter.
    /// </summary>
    public const string TroubleshootingConnectTvaMiniJackPageTitle = "Troubleshooting_ConnectTvaMiniJackPage_Title";
    public const string TroubleshootingConnectTvaMiniJackPageStepConnectRcaToTvaNumberedBodyPoint = "Troubleshooting_ConnectTvaMiniJackPage_StepConnectRcaToTva_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaMiniJackPageConnectRcaToTvaImage = "Troubleshooting_ConnectTvaMiniJackPage_ConnectRcaToTva_Image";
    public const string TroubleshootingConnectTvaMiniJackPageStepConnectRcaToMiniJackAdapterNumberedBodyPoint = "Troubleshooting_ConnectTvaMiniJackPage_StepConnectRcaToMiniJackAdapter_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaMiniJackPageConnectRcaToMiniJackAdapterImage = "Troubleshooting_ConnectTvaMiniJackPage_ConnectRcaToMiniJackAdapter_Image";
    public const string TroubleshootingConnectTvaMiniJackPageStepConnectMiniJackAdapterToTvSetNumberedBodyPoint = "Troubleshooting_ConnectTvaMiniJackPage_StepConnectMiniJackAdapterToTvSet_NumberedBodyPoint";
    public const string TroubleshootingConnectTvaMiniJackPageConnectMiniJackAdapterToTvSetImage = "Troubleshooting_ConnectTvaMiniJackPage_ConnectMiniJackAdapterToTvSet_Image";
    public const string TroubleshootingConnectTvaMiniJackPageTutorialInfoLabel = "Troubleshooting_ConnectTvaMiniJackPage_TutorialInfo_Label";
    public const string TroubleshootingConnectTvaMiniJackPageSeeTutorialButton = "Troubleshooting_ConnectTvaMiniJackPage_SeeTutorial_Button";
    /// <summary>
    /// ContactHcpPage numbers its paragraphs with digits, Paragraph1 and Paragraph2.
    /// </summary>
    public const string TroubleshootingContactHcpPageTitle = "Troubleshooting_ContactHcpPage_Title";
    public const string TroubleshootingContactHcpPageParagraph1Label = "Troubleshooting_ContactHcpPage_Paragraph1_Label";
    public const string TroubleshootingContactHcpPageParagraph2Label = "Troubleshooting_ContactHcpPage_Paragraph2_Label";
    /// <summary>
    /// PutTvaCloserToHearingAidsPage's paragraph values fold the TvaCloseToHa stem into the element
    /// segment, TvaCloseToHaParagraph1 and TvaCloseToHaParagraph2.
    /// </summary>
    public const string TroubleshootingPutTvaCloserToHearingAidsPageTitle = "Troubleshooting_PutTvaCloserToHearingAidsPage_Title";
    public const string TroubleshootingPutTvaCloserToHearingAidsPageTvaCloseToHaImage = "Troubleshooting_PutTvaCloserToHearingAidsPage_TvaCloseToHa_Image";
    public const string TroubleshootingPutTvaCloserToHearingAidsPageTvaCloseToHaParagraph1Label = "Troubleshooting_PutTvaCloserToHearingAidsPage_TvaCloseToHaParagraph1_Label";
    public const string TroubleshootingPutTvaCloserToHearingAidsPageTvaCloseToHaParagraph2Label = "Troubleshooting_PutTvaCloserToHearingAidsPage_TvaCloseToHaParagraph2_Label";
    /// <summary>
    /// PutSilentModePage has one animation view and two numbered paragraphs.
    /// </summary>
    public const string TroubleshootingPutSilentModePageTitle = "Troubleshooting_PutSilentModePage_Title";
    public const string TroubleshootingPutSilentModePageSilentModeAnimationView = "Troubleshooting_PutSilentModePage_SilentMode_AnimationView";
    public const string TroubleshootingPutSilentModePageParagraph1Label = "Troubleshooting_PutSilentModePage_Paragraph1_Label";
    public const string TroubleshootingPutSilentModePageParagraph2Label = "Troubleshooting_PutSilentModePage_Paragraph2_Label";
    /// <summary>
    /// CloseAppPage has one plain paragraph label and two numbered points.
    /// </summary>
    public const string TroubleshootingCloseAppPageTitle = "Troubleshooting_CloseAppPage_Title";
    public const string TroubleshootingCloseAppPageParagraphLabel = "Troubleshooting_CloseAppPage_Paragraph_Label";
    public const string TroubleshootingCloseAppPagePoint1NumberedBodyPoint = "Troubleshooting_CloseAppPage_Point1_NumberedBodyPoint";
    public const string TroubleshootingCloseAppPagePoint2NumberedBodyPoint = "Troubleshooting_CloseAppPage_Point2_NumberedBodyPoint";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageTitle = "Troubleshooting_PairTvaWithHearingAidsAgainPage_Title";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageStepTvaRestartingNumberedBodyPoint = "Troubleshooting_PairTvaWithHearingAidsAgainPage_StepTvaRestarting_NumberedBodyPoint";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageStepTvaRestartingAnimationView = "Troubleshooting_PairTvaWithHearingAidsAgainPage_StepTvaRestarting_AnimationView";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageStepRestartYourHearingAidsNumberedBodyPoint = "Troubleshooting_PairTvaWithHearingAidsAgainPage_StepRestartYourHearingAids_NumberedBodyPoint";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageRestartYourHearingAids1AnimationView = "Troubleshooting_PairTvaWithHearingAidsAgainPage_RestartYourHearingAids1_AnimationView";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageRestartYourHearingAids2AnimationView = "Troubleshooting_PairTvaWithHearingAidsAgainPage_RestartYourHearingAids2_AnimationView";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageStepPlaceHearingAidsCloseNumberedBodyPoint = "Troubleshooting_PairTvaWithHearingAidsAgainPage_StepPlaceHearingAidsClose_NumberedBodyPoint";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPagePlaceHearingAidsCloseAnimationView = "Troubleshooting_PairTvaWithHearingAidsAgainPage_PlaceHearingAidsClose_AnimationView";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageTutorialInfoLabel = "Troubleshooting_PairTvaWithHearingAidsAgainPage_TutorialInfo_Label";
    public const string TroubleshootingPairTvaWithHearingAidsAgainPageSeeTutorialButton = "Troubleshooting_PairTvaWithHearingAidsAgainPage_SeeTutorial_Button";
    /// <summary>
    /// ReconnectHearingAidsPage has a tinted image, a description, three points and a GoToSettings
    /// button.
    /// </summary>
    public const string TroubleshootingReconnectHearingAidsPageTitle = "Troubleshooting_ReconnectHearingAidsPage_Title";
    public const string TroubleshootingReconnectHearingAidsPageReconnectInBluetoothTintedImage = "Troubleshooting_ReconnectHearingAidsPage_ReconnectInBluetooth_TintedImage";
    public const string TroubleshootingReconnectHearingAidsPageDescriptionLabel = "Troubleshooting_ReconnectHearingAidsPage_Description_Label";
    public const string TroubleshootingReconnectHearingAidsPageFirstNumberedBodyPoint = "Troubleshooting_ReconnectHearingAidsPage_First_NumberedBodyPoint";
    public const string TroubleshootingReconnectHearingAidsPageSecondNumberedBodyPoint = "Troubleshooting_ReconnectHearingAidsPage_Second_NumberedBodyPoint";
    public const string TroubleshootingReconnectHearingAidsPageThirdNumberedBodyPoint = "Troubleshooting_ReconnectHearingAidsPage_Third_NumberedBodyPoint";
    public const string TroubleshootingReconnectHearingAidsPageGoToSettingsButton = "Troubleshooting_ReconnectHearingAidsPage_GoToSettings_Button";
    /// <summary>
    /// RemovePairingsWithOtherDevicesPage has one image, one description and a GoToSettings button,
    /// with no numbered points.
    /// </summary>
    public const string TroubleshootingRemovePairingsWithOtherDevicesPageTitle = "Troubleshooting_RemovePairingsWithOtherDevicesPage_Title";
    public const string TroubleshootingRemovePairingsWithOtherDevicesPageKeepHearingAidWithOneDeviceImage = "Troubleshooting_RemovePairingsWithOtherDevicesPage_KeepHearingAidWithOneDevice_Image";
    public const string TroubleshootingRemovePairingsWithOtherDevicesPageDescriptionLabel = "Troubleshooting_RemovePairingsWithOtherDevicesPage_Description_Label";
    public const string TroubleshootingRemovePairingsWithOtherDevicesPageGoToSettingsButton = "Troubleshooting_RemovePairingsWithOtherDevicesPage_GoToSettings_Button";
    /// <summary>
    /// RemoveOtherBluetoothConnectionsPage repeats its page name as the image's element segment,
    /// then a description, three points and a GoToSettings button.
    /// </summary>
    public const string TroubleshootingRemoveOtherBluetoothConnectionsPageTitle = "Troubleshooting_RemoveOtherBluetoothConnectionsPage_Title";
    public const string TroubleshootingRemoveOtherBluetoothConnectionsPageRemoveOtherBluetoothConnectionsImage = "Troubleshooting_RemoveOtherBluetoothConnectionsPage_RemoveOtherBluetoothConnections_Image";
    public const string TroubleshootingRemoveOtherBluetoothConnectionsPageDescriptionLabel = "Troubleshooting_RemoveOtherBluetoothConnectionsPage_Description_Label";
    public const string TroubleshootingRemoveOtherBluetoothConnectionsPageFirstNumberedBodyPoint = "Troubleshooting_RemoveOtherBluetoothConnectionsPage_First_NumberedBodyPoint";
    public const string TroubleshootingRemoveOtherBluetoothConnectionsPageSecondNumberedBodyPoint = "Troubleshooting_RemoveOtherBluetoothConnectionsPage_Second_NumberedBodyPoint";
    public const string TroubleshootingRemoveOtherBluetoothConnectionsPageThirdNumberedBodyPoint = "Troubleshooting_RemoveOtherBluetoothConnectionsPage_Third_NumberedBodyPoint";
    public const string TroubleshootingRemoveOtherBluetoothConnectionsPageGoToSettingsButton = "Troubleshooting_RemoveOtherBluetoothConnectionsPage_GoToSettings_Button";
    /// <summary>
    /// DisablePhoneSystemSoundsPage has two points and a GoToSettings button.
    /// </summary>
    public const string TroubleshootingDisablePhoneSystemSoundsPageTitle = "Troubleshooting_DisablePhoneSystemSoundsPage_Title";
    public const string TroubleshootingDisablePhoneSystemSoundsPageFirstNumberedBodyPoint = "Troubleshooting_DisablePhoneSystemSoundsPage_First_NumberedBodyPoint";
    public const string TroubleshootingDisablePhoneSystemSoundsPageSecondNumberedBodyPoint = "Troubleshooting_DisablePhoneSystemSoundsPage_Second_NumberedBodyPoint";
    public const string TroubleshootingDisablePhoneSystemSoundsPageGoToSettingsButton = "Troubleshooting_DisablePhoneSystemSoundsPage_GoToSettings_Button";
    /// <summary>
    /// RestartTheAppPage has a CloseApp animation and three points; this is the last
    /// Troubleshooting key.
    /// </summary>
    public const string TroubleshootingRestartTheAppPageTitle = "Troubleshooting_RestartTheAppPage_Title";
    public const string TroubleshootingRestartTheAppPageCloseAppAnimation = "Troubleshooting_RestartTheAppPage_CloseApp_Animation";
    public const string TroubleshootingRestartTheAppPageFirstNumberedBodyPoint = "Troubleshooting_RestartTheAppPage_First_NumberedBodyPoint";
    public const string TroubleshootingRestartTheAppPageSecondNumberedBodyPoint = "Troubleshooting_RestartTheAppPage_Second_NumberedBodyPoint";
    public const string TroubleshootingRestartTheAppPageThirdNumberedBodyPoint = "Troubleshooting_RestartTheAppPage_Third_NumberedBodyPoint";
    public const string WFUUpdateNotAvailablePageTitle = "WFU_UpdateNotAvailablePage_Title";
    public const string WFUUpdateNotAvailablePageOkButton = "WFU_UpdateNotAvailablePage_Ok_Button";
    public const string WFUUpdateNotAvailablePageUpdateSuccessImage = "WFU_UpdateNotAvailablePage_UpdateSuccess_Image";
    public const string WFUUpdateNotAvailablePageSubTitleLabel = "WFU_UpdateNotAvailablePage_SubTitle_Label";
    public const string WFUUpdateNotAvailablePageContentLabel = "WFU_UpdateNotAvailablePage_Content_Label";
    public const string WFUUpdateNotAvailablePageVersionLabel = "WFU_UpdateNotAvailablePage_Version_Label";
    /// <summary>
    /// UpdateAvailablePage ends with a Notice-type key, UpdateText_Notice, distinct from the Label
    /// keys before it.
    /// </summary>
    public const string WFUUpdateAvailablePageTitle = "WFU_UpdateAvailablePage_Title";
    public const string WFUUpdateAvailablePageContinueButton = "WFU_UpdateAvailablePage_Continue_Button";
    public const string WFUUpdateAvailablePageVersionInfoLabel = "WFU_UpdateAvailablePage_VersionInfo_Label";
    public const string WFUUpdateAvailablePageReleaseNotesLabel = "WFU_UpdateAvailablePage_ReleaseNotes_Label";
    public const string WFUUpdateAvailablePageUpdateTextNotice = "WFU_UpdateAvailablePage_UpdateText_Notice";
    public const string WFUConsentPageTitle = "WFU_ConsentPage_Title";
    public const string WFUConsentPageTermsConditionsAnimation = "WFU_ConsentPage_TermsConditions_Animation";
    /// <summary>
    /// The field name says ConsentDescription, but the value's element segment is Content.
    /// </summary>
    public const string WFUConsentPageConsentDescriptionLabel = "WFU_ConsentPage_Content_Label";
    public const string WFUConsentPageAgreeButton = "WFU_ConsentPage_Agree_Button";
    public const string WFUConsentPageNotNowButton = "WFU_ConsentPage_NotNow_Button";
    /// <summary>
    /// ConsentBottomSheetPage has a warning image, two labels and GoBack and LeaveTheUpdate
    /// buttons.
    /// </summary>
    public const string WFUConsentBottomSheetPageIconWarningImage = "WFU_ConsentBottomSheetPage_IconWarning_Image";
    public const string WFUConsentBottomSheetPageSerialNumberRequiredLabel = "WFU_ConsentBottomSheetPage_SerialNumberRequired_Label";
    public const string WFUConsentBottomSheetPageDescriptionLabel = "WFU_ConsentBottomSheetPage_Description_Label";
    public const string WFUConsentBottomSheetPageGoBackButton = "WFU_ConsentBottomSheetPage_GoBack_Button";
    public const string WFUConsentBottomSheetPageLeaveTheUpdateButton = "WFU_ConsentBottomSheetPage_LeaveTheUpdate_Button";
    /// <summary>
    /// BeforeYouStartPage numbers three steps with digits, Step1 to Step3, followed by
    /// StartTheUpdate and NotNow buttons.
    /// </summary>
    public const string WFUBeforeYouStartPageTitle = "WFU_BeforeYouStartPage_Title";
    public const string WFUBeforeYouStartPageImportantNoticeImage = "WFU_BeforeYouStartPage_ImportantNotice_Image";
    public const string WFUBeforeYouStartPageSubTitleLabel = "WFU_BeforeYouStartPage_SubTitle_Label";
    public const string WFUBeforeYouStartPageStep1NumberedBodyPoint = "WFU_BeforeYouStartPage_Step1_NumberedBodyPoint";
    public const string WFUBeforeYouStartPageStep2NumberedBodyPoint = "WFU_BeforeYouStartPage_Step2_NumberedBodyPoint";
    public const string WFUBeforeYouStartPageStep3NumberedBodyPoint = "WFU_BeforeYouStartPage_Step3_NumberedBodyPoint";
    public const string WFUBeforeYouStartPageStartTheUpdateButton = "WFU_BeforeYouStartPage_StartTheUpdate_Button";
    public const string WFUBeforeYouStartPageNotNowButton = "WFU_BeforeYouStartPage_NotNow_Button";
    /// <summary>
    /// The value repeats Spinner as both element and part of the type: Spinner_LoadingSpinner.
    /// </summary>
    public const string WFUUpdatePreparationPageSpinnerLoadingSpinner = "WFU_UpdatePreparationPage_Spinner_LoadingSpinner";
    public const string WFUUpdatePreparationPageSubTitleLabel = "WFU_UpdatePreparationPage_SubTitle_Label";
    public const string WFUUpdatePreparationPageCaptionLabel = "WFU_UpdatePreparationPage_Caption_Label";
    public const string WFUUpdatePreparationPageCancelButton = "WFU_UpdatePreparationPage_Cancel_Button";
    /// <summary>
    /// TurnBluetoothOnBottomSheet has an illustration image, header and caption labels and an OK
    /// button; it is the last WFU key.
    /// </summary>
    public const string WFUTurnBluetoothOnBottomSheetBluetoothStatusIllustrationImage = "WFU_TurnBluetoothOnBottomSheet_BluetoothStatusIllustration_Image";
    public const string WFUTurnBluetoothOnBottomSheetHeaderLabel = "WFU_TurnBluetoothOnBottomSheet_Header_Label";
    public const string WFUTurnBluetoothOnBottomSheetCaptionLabel = "WFU_TurnBluetoothOnBottomSheet_Caption_Label";
    public const string WFUTurnBluetoothOnBottomSheetOkButton = "WFU_TurnBluetoothOnBottomSheet_Ok_Button";
    public static readonly string AboutTheAppNotificationManagementViewGoalAchievedToggleConsent = $"HearingAids_HearingAidsSettingsView_{ToggleConsentKey.HfGoalAchieved}_ToggleConsent";
    public static readonly string AboutTheAppNotificationManagementViewProgressSummaryToggleConsent = $"HearingAids_HearingAidsSettingsView_{ToggleConsentKey.HfProgressSummary}_ToggleConsent";
    /// <summary>
    /// The field name says DataCollectionReminder, but the interpolated member is
    /// ToggleConsentKey.HfConnectionReminder, so the value carries that member's text.
    /// </summary>
    public static readonly string AboutTheAppNotificationManagementViewDataCollectionReminderToggleConsent = $"HearingAids_HearingAidsSettingsView_{ToggleConsentKey.HfConnectionReminder}_ToggleConsent";
    public static readonly string AuthenticationMyProfilePageAnonymousUsageDataToggleConsent = $"Authentication_MyProfilePage_{ToggleConsentKey.AnonymousUsageData}_ToggleConsent";
    public static readonly string AuthenticationMyProfilePageHearingAidUpdatesToggleConsent = $"Authentication_MyProfilePage_{ToggleConsentKey.HearingAidUpdates}_ToggleConsent";
    public static readonly string AuthenticationMyProfilePageImportantNewsToggleConsent = $"Authentication_MyProfilePage_{ToggleConsentKey.ImportantNews}_ToggleConsent";
    public static readonly string AuthenticationMyProfileSignedInPageRemoteFittingToggleConsent = $"Authentication_MyProfileSignedInPage_{ToggleConsentKey.RemoteFitting}_ToggleConsent";
    public static readonly string HearingAidsHearingAidsSettingsViewVolumePersistencyToggleConsent = $"HearingAids_HearingAidsSettingsView_{ToggleConsentKey.HIVolumePersistency}_ToggleConsent";
    public static readonly string HearingAidsHearingAidsSettingsViewDoubleTapToggleConsent = $"HearingAids_HearingAidsSettingsView_{ToggleConsentKey.DoubleTap}_ToggleConsent";
    public static readonly string HearingAidsHearingAidsSettingsViewKeepAliveToggleConsent = $"HearingAids_HearingAidsSettingsView_{ToggleConsentKey.KeepAlive}_ToggleConsent";
    /// <summary>
    /// The BatteryNotificationSettingsView toggles cover five keys: Fifty, Thirty, Twenty and Ten
    /// percent, then LowBatteryNotification. Each value is the fixed prefix, the formatted
    /// ToggleConsentKey member, and _ToggleConsent.
    /// </summary>
    public static readonly string HearingAidsBatteryNotificationSettingsViewFiftyPercentBatteryNotificationToggleConsent = $"HearingAids_BatteryNotificationSettingsView_{ToggleConsentKey.FiftyPercentBatteryNotification}_ToggleConsent";
    public static readonly string HearingAidsBatteryNotificationSettingsViewThirtyPercentBatteryNotificationToggleConsent = $"HearingAids_BatteryNotificationSettingsView_{ToggleConsentKey.ThirtyPercentBatteryNotification}_ToggleConsent";
    public static readonly string HearingAidsBatteryNotificationSettingsViewTwentyPercentBatteryNotificationToggleConsent = $"HearingAids_BatteryNotificationSettingsView_{ToggleConsentKey.TwentyPercentBatteryNotification}_ToggleConsent";
    public static readonly string HearingAidsBatteryNotificationSettingsViewTenPercentBatteryNotificationToggleConsent = $"HearingAids_BatteryNotificationSettingsView_{ToggleConsentKey.TenPercentBatteryNotification}_ToggleConsent";
    public static readonly string HearingAidsBatteryNotificationSettingsViewLowBatteryNotificationToggleConsent = $"HearingAids_BatteryNotificationSettingsView_{ToggleConsentKey.LowBatteryNotification}_ToggleConsent";
    /// <summary>
    /// The Controls block starts here. These values name parts of shared controls with no page
    /// segment, in the shape Controls, control, element, type, as in Controls_AlertBar_Label.
    /// Because a const has one fixed value, every instance of a control that uses the same key
    /// carries the same string.
    /// </summary>
    public const string ControlsAlertBarLabel = "Controls_AlertBar_Label";
    public const string ControlsAlertBarToggleControl = "Controls_AlertBar_ToggleControl";
    public const string ControlsBackButtonLabel = "Controls_BackButton_Label";
    public const string ControlsPageContentContainerTitle = "Controls_PageContentContainer_Title";
    public const string ControlsPageContentContainerAlertBar = "Controls_PageContentContainer_AlertBar";
    /// <summary>
    /// ProgramPicker has a title label, a streaming-devices notification, three arrow icon buttons
    /// (Left, Right, Down) and a program-name label.
    /// </summary>
    public const string ControlsProgramPickerProgramTitleLabel = "Controls_ProgramPicker_ProgramTitle_Label";
    public const string ControlsProgramPickerStreamingDevicesListNotification = "Controls_ProgramPicker_StreamingDevicesList_Notification";
    public const string ControlsProgramPickerLeftArrowIconButton = "Controls_ProgramPicker_LeftArrow_IconButton";
    public const string ControlsProgramPickerProgramNameLabel = "Controls_ProgramPicker_ProgramName_Label";
    public const string ControlsProgramPickerRightArrowIconButton = "Controls_ProgramPicker_RightArrow_IconButton";
    public const string ControlsProgramPickerDownArrowIconButton = "Controls_ProgramPicker_DownArrow_IconButton";
    /// <summary>
    /// The popup's title value joins element and type as ProgramTitleLabel, while its down-arrow
    /// value keeps DownArrow_IconButton split. The field name's ProgramDownArrow has no Program in
    /// the value.
    /// </summary>
    public const string ControlsProgramPickerPopupProgramTitleLabel = "Controls_ProgramPickerPopup_ProgramTitleLabel";
    public const string ControlsProgramPickerPopupProgramDownArrowIconButton = "Controls_ProgramPickerPopup_DownArrow_IconButton";
    /// <summary>
    /// This key is declared among the Controls keys but starts with RemoteControl_SoundControlView,
    /// so it groups with the SoundControlView keys in the value.
    /// </summary>
    public const string RemoteControlSoundControlViewProgramPickerPopupProgram = "RemoteControl_SoundControlView_ProgramPickerPopup_Program";
    public const string ControlsVolumeControlDisconnectedIndicatorImage = "Controls_VolumeControl_DisconnectedIndicator_Image";
    public const string ControlsVolumeControlVolumeUpIconButton = "Controls_VolumeControl_VolumeUp_IconButton";
    public const string ControlsVolumeControlVolumeDownIconButton = "Controls_VolumeControl_VolumeDown_IconButton";
    public const string ControlsVolumeControlSideLabel = "Controls_VolumeControl_Side_Label";
    public const string ControlsOneAppUserFormTitleLabel = "Controls_OneAppUserForm_Title_Label";
    public const string ControlsOneAppUserFormHintLabel = "Controls_OneAppUserForm_Hint_Label";
    public const string ControlsOneAppUserFormOneAppEntry = "Controls_OneAppUserForm_OneAppEntry";
    public const string ControlsOneAppUserFormValidationErrorLabel = "Controls_OneAppUserForm_ValidationError_Label";
    public const string ControlsOneAppEntryInternalEntry = "Controls_OneAppEntry_InternalEntry";
    public const string ControlsOneAppEntryTintedImage = "Controls_OneAppEntry_TintedImage";
    /// <summary>
    /// ListElement has a title and a description label. LoadingToggleListElement has a toggle
    /// control and a loading spinner.
    /// </summary>
    public const string ControlsListElementTitleLabel = "Controls_ListElement_Title_Label";
    public const string ControlsListElementDescriptionLabel = "Controls_ListElement_Description_Label";
    public const string ControlsLoadingToggleListElementToggleControl = "Controls_LoadingToggleListElement_ToggleControl";
    public const string ControlsLoadingToggleListElementLoadingSpinner = "Controls_LoadingToggleListElement_LoadingSpinner";
    public const string ControlsCircularGaugeBatteryPercentageLabel = "Controls_CircularGauge_BatteryPercentage_Label";
    /// <summary>
    /// ToggleControl exposes a BoxView key and a Border key, with no element segment in either.
    /// </summary>
    public const string ControlsToggleControlBoxView = "Controls_ToggleControl_BoxView";
    public const string ControlsToggleControlBorder = "Controls_ToggleControl_Border";
    /// <summary>
    /// TileControl has a title icon, a title label and a content view key.
    /// </summary>
    public const string ControlsTileControlTitleIconTintedImage = "Controls_TileControl_TitleIcon_TintedImage";
    public const string ControlsTileControlTitleLabel = "Controls_TileControl_Title_Label";
    public const string ControlsTileControlTileContentContentView = "Controls_TileControl_TileContent_ContentView";
    /// <summary>
    /// SquareCheckbox has an ImageButton key and a Label key.
    /// </summary>
    public const string ControlsSquareCheckboxImageButton = "Controls_SquareCheckbox_ImageButton";
    public const string ControlsSquareCheckboxLabel = "Controls_SquareCheckbox_Label";
    /// <summary>
    /// TimePeriodPicker joins element and type in each value, as LeftArrowButton, TimePeriodLabel
    /// and RightArrowButton.
    /// </summary>
    public const string ControlsTimePeriodPickerLeftArrowButton = "Controls_TimePeriodPicker_LeftArrowButton";
    public const string ControlsTimePeriodPickerTimePeriodLabel = "Controls_TimePeriodPicker_TimePeriodLabel";
    public const string ControlsTimePeriodPickerRightArrowButton = "Controls_TimePeriodPicker_RightArrowButton";
    /// <summary>
    /// ChatInputTextBox has a text field key and a Send icon button.
    /// </summary>
    public const string ControlsChatInputTextBoxChatInputTextField = "Controls_ChatInputTextBox_ChatInputTextField";
    public const string ControlsChatInputTextBoxSendIconButton = "Controls_ChatInputTextBox_Send_IconButton";
    public const string ControlsIconButtonWithNotificationDot = "Controls_IconButtonWithNotification_Dot";
    public const string ControlsNotificationValueLabel = "Controls_Notification_Value_Label";
    /// <summary>
    /// TabItem's selected-icon background is keyed as an Ellipse type.
    /// </summary>
    public const string ControlsTabItemSelectedIconBackgroundEllipse = "Controls_TabItem_SelectedIconBackground_Ellipse";
    /// <summary>
    /// The Pages prefix appears only once, for the popup page's icon button.
    /// </summary>
    public const string PagesOneAppBasePopupPageIconButton = "Pages_OneAppBasePopupPage_IconButton";
    /// <summary>
    /// The Views block starts here. RestartHearingAidsView has confirm and troubleshooting buttons,
    /// a title, two title-and-text label pairs (PutIntoCharger, OpenBatteryDrawer) and two
    /// animations.
    /// </summary>
    public const string ViewsRestartHearingAidsViewConfirmButton = "Views_RestartHearingAidsView_Confirm_Button";
    public const string ViewsRestartHearingAidsViewTroubleshootingButton = "Views_RestartHearingAidsView_Troubleshooting_Button";
    public const string ViewsRestartHearingAidsViewTitle = "Views_RestartHearingAidsView_Title";
    public const string ViewsRestartHearingAidsViewPutIntoChargerTitleLabel = "Views_RestartHearingAidsView_PutIntoChargerTitle_Label";
    public const string ViewsRestartHearingAidsViewPutIntoChargerLabel = "Views_RestartHearingAidsView_PutIntoCharger_Label";
    public const string ViewsRestartHearingAidsViewOpenBatteryDrawerTitleLabel = "Views_RestartHearingAidsView_OpenBatteryDrawerTitle_Label";
    public const string ViewsRestartHearingAidsViewOpenBatteryDrawerLabel = "Views_RestartHearingAidsView_OpenBatteryDrawer_Label";
    /// <summary>
    /// These two animation values add an underscore inside the element, Battery_Charge and
    /// Battery_Change. Each value therefore has five segments, and the two differ only in Charge
    /// versus Change.
    /// </summary>
    public const string ViewsRestartHearingAidsViewBatteryChargeAnimation = "Views_RestartHearingAidsView_Battery_Charge_Animation";
    public const string ViewsRestartHearingAidsViewBatteryChangeAnimation = "Views_RestartHearingAidsView_Battery_Change_Animation";
    /// <summary>
    /// TurnBluetoothOnAndroidView has a title, a tinted image, a description and a TurnItOn button.
    /// </summary>
    public const string ViewsTurnBluetoothOnAndroidViewTitle = "Views_TurnBluetoothOnAndroidView_Title";
    public const string ViewsTurnBluetoothOnAndroidViewBluetoothStatusTintedImage = "Views_TurnBluetoothOnAndroidView_BluetoothStatus_TintedImage";
    public const string ViewsTurnBluetoothOnAndroidViewDescriptionLabel = "Views_TurnBluetoothOnAndroidView_Description_Label";
    public const string ViewsTurnBluetoothOnAndroidViewTurnItOnButton = "Views_TurnBluetoothOnAndroidView_TurnItOn_Button";
    public const string BluetoothTurnBluetoothOnAndroidPagePairLaterButton = "Bluetooth_TurnBluetoothOnAndroidPage_PairLaterButton";
    /// <summary>
    /// TurnBluetoothOnIosView's bulleted-list keys add a Common_TurnBluetoothOnView segment after
    /// the view. The first-row value also ends in NoSafeAreaText, which the second-row value does
    /// not.
    /// </summary>
    public const string ViewsTurnBluetoothOnIosViewTitle = "Views_TurnBluetoothOnIosView_Title";
    public const string ViewsTurnBluetoothOnIosViewHowToChangeStateTintedImage = "Views_TurnBluetoothOnIosView_HowToChangeState_TintedImage";
    public const string ViewsTurnBluetoothOnIosViewCommonTurnBluetoothOnViewBulletedListFirstRowNoSafeAreaText = "Views_TurnBluetoothOnIosView_Common_TurnBluetoothOnView_BulletedListFirstRowNoSafeAreaText";
    public const string ViewsTurnBluetoothOnIosViewCommonTurnBluetoothOnViewBulletedListSecondRowText = "Views_TurnBluetoothOnIosView_Common_TurnBluetoothOnView_BulletedListSecondRowText";
    public const string ViewsTurnBluetoothOnIosViewCommonReturnToTheApp = "Views_TurnBluetoothOnIosView_Common_ReturnToTheApp";
    public const string BluetoothTurnBluetoothOnIosPagePairLaterButton = "Bluetooth_TurnBluetoothOnIosPage_PairLaterButton";
    /// <summary>
    /// NoBluetoothPermissionAndroidView's description value reverses the usual order as
    /// Label_Description. Lookups must use that order.
    /// </summary>
    public const string ViewsNoBluetoothPermissionAndroidViewTitle = "Views_NoBluetoothPermissionAndroidView_Title";
    public const string ViewsNoBluetoothPermissionAndroidViewImage = "Views_NoBluetoothPermissionAndroidView_Image";
    public const string ViewsNoBluetoothPermissionAndroidViewLabelDescription = "Views_NoBluetoothPermissionAndroidView_Label_Description";
    public const string ViewsNoBluetoothPermissionAndroidViewTapAllowDescriptionBoldFormattedLabel = "Views_NoBluetoothPermissionAndroidView_TapAllowDescription_BoldFormattedLabel";
    public const string ViewsNoBluetoothPermissionAndroidViewGoToSettingsButton = "Views_NoBluetoothPermissionAndroidView_GoToSettings_Button";
    public const string ViewsNoBluetoothPermissionAndroidViewAllowButton = "Views_NoBluetoothPermissionAndroidView_Allow_Button";
    /// <summary>
    /// NoBluetoothPermissionIosView numbers two instruction steps with digits, InstructionStep1 and
    /// InstructionStep2.
    /// </summary>
    public const string ViewsNoBluetoothPermissionIosViewTitle = "Views_NoBluetoothPermissionIosView_Title";
    public const string ViewsNoBluetoothPermissionIosViewImage = "Views_NoBluetoothPermissionIosView_Image";
    public const string ViewsNoBluetoothPermissionIosViewDescriptionLabel = "Views_NoBluetoothPermissionIosView_Description_Label";
    public const string ViewsNoBluetoothPermissionIosViewInstructionStep1NumberedBodyPoint = "Views_NoBluetoothPermissionIosView_InstructionStep1_NumberedBodyPoint";
    public const string ViewsNoBluetoothPermissionIosViewInstructionStep2NumberedBodyPoint = "Views_NoBluetoothPermissionIosView_InstructionStep2_NumberedBodyPoint";
    /// <summary>
    /// The field name says GoToSettingsButton, but the value's element segment is Allow, giving
    /// Views_NoBluetoothPermissionIosView_Allow_Button.
    /// </summary>
    public const string ViewsNoBluetoothPermissionIosViewGoToSettingsButton = "Views_NoBluetoothPermissionIosView_Allow_Button";
    /// <summary>
    /// PairYourHearingAidsView has an illustration image, a subtitle, a paragraph and a Pair
    /// button.
    /// </summary>
    public const string ViewsPairYourHearingAidsViewPairingIllustrationImage = "Views_PairYourHearingAidsView_PairingIllustration_Image";
    public const string ViewsPairYourHearingAidsViewSubtitleLabel = "Views_PairYourHearingAidsView_Subtitle_Label";
    public const string ViewsPairYourHearingAidsViewParagraphLabel = "Views_PairYourHearingAidsView_Paragraph_Label";
    public const string ViewsPairYourHearingAidsViewPairButton = "Views_PairYourHearingAidsView_Pair_Button";
    /// <summary>
    /// HcpView and SelfView each have a VideoOff image, and only SelfView adds a MicOff image.
    /// These are the last keys in the class.
    /// </summary>
    public const string ViewsHcpViewVideoOffImage = "Views_HcpView_VideoOff_Image";
    public const string ViewsSelfViewVideoOffImage = "Views_SelfView_VideoOff_Image";
    public const string ViewsSelfViewMicOffImage = "Views_SelfView_MicOff_Image";
}
