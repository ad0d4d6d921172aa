//------------------------------------------------------------------------------
// Resource class for SettingsResources.resx: one property per key the program reads.
//------------------------------------------------------------------------------

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// This is built the same way as the other resource classes: it derives from ResourcesBase, has
    /// a private constructor and a static Current, and has one cached field and property per key.
    /// </summary>
    public sealed class SettingsResources : ResourcesBase
    {
        /// <summary>
        /// This static field is null until Current is first read, then holds the one instance of
        /// this class.
        /// </summary>
        private static SettingsResources current;

        /// <summary>
        /// The base name passed here differs from the other classes only in its last segment. The
        /// assembly is taken from this type, so ResourcesBase receives the assembly that holds this
        /// class.
        /// </summary>
        private SettingsResources()
            : base("Syrora.SoundStudio.Localization.Resources.SettingsResources", typeof(SettingsResources).Assembly)
        {
        }

        /// <summary>
        /// The instance is created on the first read and reused on every later one, so each key
        /// below is fetched at most once while that fetch returns non-null.
        /// </summary>
        public static SettingsResources Current => current ?? (current = new SettingsResources());

        /// <summary>
        /// This is the backing cache for the face-direction title. It stays null until the property
        /// is read.
        /// </summary>
        private ILocalized<string> calibrationIdentifyViewSelectFaceDirTitle;

        /// <summary>
        /// The key string equals the property name and is looked up through GetLocalizedString on
        /// the shared instance.
        /// </summary>
        public ILocalized<string> CalibrationIdentifyViewSelectFaceDirTitle => this.calibrationIdentifyViewSelectFaceDirTitle ?? (this.calibrationIdentifyViewSelectFaceDirTitle = this.GetLocalizedString("CalibrationIdentifyViewSelectFaceDirTitle"));

        /// <summary>
        /// The abort and continue button texts are separate keys, each with its own cache.
        /// </summary>
        private ILocalized<string> calibrationInterruptedDialogAbortCalibrationButtonText;

        /// <summary>
        /// The first read stores the result in the field above, and later reads skip the lookup.
        /// </summary>
        public ILocalized<string> CalibrationInterruptedDialogAbortCalibrationButtonText => this.calibrationInterruptedDialogAbortCalibrationButtonText ?? (this.calibrationInterruptedDialogAbortCalibrationButtonText = this.GetLocalizedString("CalibrationInterruptedDialogAbortCalibrationButtonText"));

        private ILocalized<string> calibrationInterruptedDialogContinueCalibrationButtonText;

        /// <summary>
        /// This key is independent of the abort text. Which button a dialog shows is not decided
        /// here.
        /// </summary>
        public ILocalized<string> CalibrationInterruptedDialogContinueCalibrationButtonText => this.calibrationInterruptedDialogContinueCalibrationButtonText ?? (this.calibrationInterruptedDialogContinueCalibrationButtonText = this.GetLocalizedString("CalibrationInterruptedDialogContinueCalibrationButtonText"));

        private ILocalized<string> calibrationInterruptedDialogHeaderText;

        /// <summary>
        /// The header and message of the interrupted dialog are looked up separately, so either can
        /// be read without loading the other.
        /// </summary>
        public ILocalized<string> CalibrationInterruptedDialogHeaderText => this.calibrationInterruptedDialogHeaderText ?? (this.calibrationInterruptedDialogHeaderText = this.GetLocalizedString("CalibrationInterruptedDialogHeaderText"));

        private ILocalized<string> calibrationInterruptedDialogMessageText;

        /// <summary>
        /// This is cached the same way as the header above it, keyed by its own name.
        /// </summary>
        public ILocalized<string> CalibrationInterruptedDialogMessageText => this.calibrationInterruptedDialogMessageText ?? (this.calibrationInterruptedDialogMessageText = this.GetLocalizedString("CalibrationInterruptedDialogMessageText"));

        private ILocalized<string> calibrationMethodDistanceDescription;

        /// <summary>
        /// The Distance and Volume descriptions are two distinct keys. Nothing in this class
        /// chooses between them.
        /// </summary>
        public ILocalized<string> CalibrationMethodDistanceDescription => this.calibrationMethodDistanceDescription ?? (this.calibrationMethodDistanceDescription = this.GetLocalizedString("CalibrationMethodDistanceDescription"));

        private ILocalized<string> calibrationMethodSelectTitle;

        /// <summary>
        /// This title key stands alone and is fetched on first read.
        /// </summary>
        public ILocalized<string> CalibrationMethodSelectTitle => this.calibrationMethodSelectTitle ?? (this.calibrationMethodSelectTitle = this.GetLocalizedString("CalibrationMethodSelectTitle"));

        private ILocalized<string> calibrationMethodVolumeDescription;

        /// <summary>
        /// This is the counterpart to the Distance description and has its own cache field.
        /// </summary>
        public ILocalized<string> CalibrationMethodVolumeDescription => this.calibrationMethodVolumeDescription ?? (this.calibrationMethodVolumeDescription = this.GetLocalizedString("CalibrationMethodVolumeDescription"));

        private ILocalized<string> calibrationPositioningTitle;

        /// <summary>
        /// This positioning title is fetched once and then returned from the field.
        /// </summary>
        public ILocalized<string> CalibrationPositioningTitle => this.calibrationPositioningTitle ?? (this.calibrationPositioningTitle = this.GetLocalizedString("CalibrationPositioningTitle"));

        private ILocalized<string> calibrationSpeakerIdentifyTitle;

        /// <summary>
        /// This is looked up by its exact name, and renaming the property would leave the key
        /// unchanged.
        /// </summary>
        public ILocalized<string> CalibrationSpeakerIdentifyTitle => this.calibrationSpeakerIdentifyTitle ?? (this.calibrationSpeakerIdentifyTitle = this.GetLocalizedString("CalibrationSpeakerIdentifyTitle"));

        private ILocalized<string> calibrationStatusViewEditButtonText;

        /// <summary>
        /// The Edit and Recalibrate button texts come from two separate keys.
        /// </summary>
        public ILocalized<string> CalibrationStatusViewEditButtonText => this.calibrationStatusViewEditButtonText ?? (this.calibrationStatusViewEditButtonText = this.GetLocalizedString("CalibrationStatusViewEditButtonText"));

        private ILocalized<string> calibrationStatusViewRecalibrateButtonText;

        /// <summary>
        /// This is cached on first read, like the Edit text above it.
        /// </summary>
        public ILocalized<string> CalibrationStatusViewRecalibrateButtonText => this.calibrationStatusViewRecalibrateButtonText ?? (this.calibrationStatusViewRecalibrateButtonText = this.GetLocalizedString("CalibrationStatusViewRecalibrateButtonText"));

        private ILocalized<string> calibrationStep2SelectDeviceTitle;

        /// <summary>
        /// Step2 is part of the literal key, so the resource file entry must carry the same name.
        /// </summary>
        public ILocalized<string> CalibrationStep2SelectDeviceTitle => this.calibrationStep2SelectDeviceTitle ?? (this.calibrationStep2SelectDeviceTitle = this.GetLocalizedString("CalibrationStep2SelectDeviceTitle"));

        private ILocalized<string> calibrationViewChannelIsPlayingNowMessage;

        /// <summary>
        /// The PlayingNow and ReadyToPlay messages are separate keys. Picking one is left to the
        /// caller.
        /// </summary>
        public ILocalized<string> CalibrationViewChannelIsPlayingNowMessage => this.calibrationViewChannelIsPlayingNowMessage ?? (this.calibrationViewChannelIsPlayingNowMessage = this.GetLocalizedString("CalibrationViewChannelIsPlayingNowMessage"));

        private ILocalized<string> calibrationViewChannelIsReadyToPlayMessage;

        /// <summary>
        /// This key has its own cache and does not share state with the PlayingNow message.
        /// </summary>
        public ILocalized<string> CalibrationViewChannelIsReadyToPlayMessage => this.calibrationViewChannelIsReadyToPlayMessage ?? (this.calibrationViewChannelIsReadyToPlayMessage = this.GetLocalizedString("CalibrationViewChannelIsReadyToPlayMessage"));

        private ILocalized<string> customizeSoftwareViewFaceDirDownDescription;

        /// <summary>
        /// The FaceDir entries and the Orientation entries further down are distinct key sets, even
        /// though both carry Down and Up variants.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewFaceDirDownDescription => this.customizeSoftwareViewFaceDirDownDescription ?? (this.customizeSoftwareViewFaceDirDownDescription = this.GetLocalizedString("CustomizeSoftwareViewFaceDirDownDescription"));

        private ILocalized<string> customizeSoftwareViewFaceDirUpDescription;

        /// <summary>
        /// This is the Up counterpart of the Down description above and is cached separately.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewFaceDirUpDescription => this.customizeSoftwareViewFaceDirUpDescription ?? (this.customizeSoftwareViewFaceDirUpDescription = this.GetLocalizedString("CustomizeSoftwareViewFaceDirUpDescription"));

        private ILocalized<string> customizeSoftwareViewOrientationFaceDownDescription;

        /// <summary>
        /// The Orientation entries come as Title and Description pairs for each face. The four keys
        /// are fetched independently.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewOrientationFaceDownDescription => this.customizeSoftwareViewOrientationFaceDownDescription ?? (this.customizeSoftwareViewOrientationFaceDownDescription = this.GetLocalizedString("CustomizeSoftwareViewOrientationFaceDownDescription"));

        private ILocalized<string> customizeSoftwareViewOrientationFaceDownTitle;

        /// <summary>
        /// This title is looked up on first read and reused afterwards.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewOrientationFaceDownTitle => this.customizeSoftwareViewOrientationFaceDownTitle ?? (this.customizeSoftwareViewOrientationFaceDownTitle = this.GetLocalizedString("CustomizeSoftwareViewOrientationFaceDownTitle"));

        private ILocalized<string> customizeSoftwareViewOrientationFaceUpDescription;

        /// <summary>
        /// This holds the Up description and matches the Down description by naming only.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewOrientationFaceUpDescription => this.customizeSoftwareViewOrientationFaceUpDescription ?? (this.customizeSoftwareViewOrientationFaceUpDescription = this.GetLocalizedString("CustomizeSoftwareViewOrientationFaceUpDescription"));

        private ILocalized<string> customizeSoftwareViewOrientationFaceUpTitle;

        /// <summary>
        /// This title has its own key, separate from its description.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewOrientationFaceUpTitle => this.customizeSoftwareViewOrientationFaceUpTitle ?? (this.customizeSoftwareViewOrientationFaceUpTitle = this.GetLocalizedString("CustomizeSoftwareViewOrientationFaceUpTitle"));

        private ILocalized<string> customizeSoftwareViewResetInstructionsTitle;

        /// <summary>
        /// The reset instructions title is a separate key from the reset message entries that
        /// follow.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewResetInstructionsTitle => this.customizeSoftwareViewResetInstructionsTitle ?? (this.customizeSoftwareViewResetInstructionsTitle = this.GetLocalizedString("CustomizeSoftwareViewResetInstructionsTitle"));

        private ILocalized<string> customizeSoftwareViewResetMessageCancelButtonTitle;

        /// <summary>
        /// The keys below end in ButtonTitle rather than ButtonText, and the literal must match
        /// that spelling exactly.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewResetMessageCancelButtonTitle => this.customizeSoftwareViewResetMessageCancelButtonTitle ?? (this.customizeSoftwareViewResetMessageCancelButtonTitle = this.GetLocalizedString("CustomizeSoftwareViewResetMessageCancelButtonTitle"));

        private ILocalized<string> customizeSoftwareViewResetMessageResetButtonTitle;

        /// <summary>
        /// This is the second button text of the reset message and has its own cache field.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewResetMessageResetButtonTitle => this.customizeSoftwareViewResetMessageResetButtonTitle ?? (this.customizeSoftwareViewResetMessageResetButtonTitle = this.GetLocalizedString("CustomizeSoftwareViewResetMessageResetButtonTitle"));

        private ILocalized<string> customizeSoftwareViewResetMessageTitle;

        /// <summary>
        /// This is the title of the reset message, fetched independently of its two button texts.
        /// </summary>
        public ILocalized<string> CustomizeSoftwareViewResetMessageTitle => this.customizeSoftwareViewResetMessageTitle ?? (this.customizeSoftwareViewResetMessageTitle = this.GetLocalizedString("CustomizeSoftwareViewResetMessageTitle"));

        private ILocalized<string> settingsSonometerWrongValue;

        /// <summary>
        /// This key begins with Settings although the class already groups settings strings; the
        /// key is used as it stands.
        /// </summary>
        public ILocalized<string> SettingsSonometerWrongValue => this.settingsSonometerWrongValue ?? (this.settingsSonometerWrongValue = this.GetLocalizedString("SettingsSonometerWrongValue"));

        private ILocalized<string> speakerBeingCalibratedHelpHeader;

        /// <summary>
        /// The helper texts come as a Header and Text pair and a Header and Contents pair. Each key
        /// is separate.
        /// </summary>
        public ILocalized<string> SpeakerBeingCalibratedHelpHeader => this.speakerBeingCalibratedHelpHeader ?? (this.speakerBeingCalibratedHelpHeader = this.GetLocalizedString("SpeakerBeingCalibratedHelpHeader"));

        private ILocalized<string> speakerBeingCalibratedHelpText;

        /// <summary>
        /// This is cached on first read and then returned as the same reference.
        /// </summary>
        public ILocalized<string> SpeakerBeingCalibratedHelpText => this.speakerBeingCalibratedHelpText ?? (this.speakerBeingCalibratedHelpText = this.GetLocalizedString("SpeakerBeingCalibratedHelpText"));

        private ILocalized<string> speakerBeingCalibratedManuallyHelpContents;

        /// <summary>
        /// This key ends in Contents, not Text, so the resource file entry must use that exact
        /// name.
        /// </summary>
        public ILocalized<string> SpeakerBeingCalibratedManuallyHelpContents => this.speakerBeingCalibratedManuallyHelpContents ?? (this.speakerBeingCalibratedManuallyHelpContents = this.GetLocalizedString("SpeakerBeingCalibratedManuallyHelpContents"));

        private ILocalized<string> speakerBeingCalibratedManuallyHelpHeader;

        /// <summary>
        /// This is the last entry of this class, looked up once like every other property here.
        /// </summary>
        public ILocalized<string> SpeakerBeingCalibratedManuallyHelpHeader => this.speakerBeingCalibratedManuallyHelpHeader ?? (this.speakerBeingCalibratedManuallyHelpHeader = this.GetLocalizedString("SpeakerBeingCalibratedManuallyHelpHeader"));
    }
}
