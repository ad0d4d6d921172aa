//------------------------------------------------------------------------------
// Resource class for SoundsResources.resx: one property per key the program reads.
//------------------------------------------------------------------------------

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// This follows the same pattern as the other resource classes, reading from its own resource
    /// set through ResourcesBase.
    /// </summary>
    public sealed class SoundsResources : ResourcesBase
    {
        /// <summary>
        /// This shared instance field is empty until Current creates the object on first access.
        /// </summary>
        private static SoundsResources current;

        /// <summary>
        /// The base name ends in SoundsResources, and the assembly is the one containing this
        /// class.
        /// </summary>
        private SoundsResources()
            : base("Syrora.SoundStudio.Localization.Resources.SoundsResources", typeof(SoundsResources).Assembly)
        {
        }

        /// <summary>
        /// This creates the instance on first read. Later reads return it, so its cached keys are
        /// reused everywhere.
        /// </summary>
        public static SoundsResources Current => current ?? (current = new SoundsResources());

        private ILocalized<string> addSoundPageNewFilesStatusPluralText;

        /// <summary>
        /// Plural and singular forms are kept as two separate keys. This class does not count
        /// anything or choose a form, so the caller picks one.
        /// </summary>
        public ILocalized<string> AddSoundPageNewFilesStatusPluralText => this.addSoundPageNewFilesStatusPluralText ?? (this.addSoundPageNewFilesStatusPluralText = this.GetLocalizedString("AddSoundPageNewFilesStatusPluralText"));

        private ILocalized<string> addSoundPageNewFilesStatusSingularText;

        /// <summary>
        /// This singular form is cached independently of the plural one above.
        /// </summary>
        public ILocalized<string> AddSoundPageNewFilesStatusSingularText => this.addSoundPageNewFilesStatusSingularText ?? (this.addSoundPageNewFilesStatusSingularText = this.GetLocalizedString("AddSoundPageNewFilesStatusSingularText"));

        private ILocalized<string> addSoundPageNewSoundFileConvertionErrorText;

        /// <summary>
        /// The key is passed exactly as written, including its spelling of Convertion, and a
        /// resource entry spelled any other way would not match it.
        /// </summary>
        public ILocalized<string> AddSoundPageNewSoundFileConvertionErrorText => this.addSoundPageNewSoundFileConvertionErrorText ?? (this.addSoundPageNewSoundFileConvertionErrorText = this.GetLocalizedString("AddSoundPageNewSoundFileConvertionErrorText"));

        private ILocalized<string> addSoundPageNewSoundFileProcessingErrorText;

        /// <summary>
        /// The conversion, processing, storing and too-long errors are four separate keys, each
        /// fetched only when first read.
        /// </summary>
        public ILocalized<string> AddSoundPageNewSoundFileProcessingErrorText => this.addSoundPageNewSoundFileProcessingErrorText ?? (this.addSoundPageNewSoundFileProcessingErrorText = this.GetLocalizedString("AddSoundPageNewSoundFileProcessingErrorText"));

        private ILocalized<string> addSoundPageNewSoundFileStoringErrorText;

        /// <summary>
        /// This cache field is set on first read and reused after that.
        /// </summary>
        public ILocalized<string> AddSoundPageNewSoundFileStoringErrorText => this.addSoundPageNewSoundFileStoringErrorText ?? (this.addSoundPageNewSoundFileStoringErrorText = this.GetLocalizedString("AddSoundPageNewSoundFileStoringErrorText"));

        private ILocalized<string> addSoundPageNewSoundFileTooLongErrorText;

        /// <summary>
        /// This error text is its own key. Nothing in this class checks a file's length.
        /// </summary>
        public ILocalized<string> AddSoundPageNewSoundFileTooLongErrorText => this.addSoundPageNewSoundFileTooLongErrorText ?? (this.addSoundPageNewSoundFileTooLongErrorText = this.GetLocalizedString("AddSoundPageNewSoundFileTooLongErrorText"));

        private ILocalized<string> addSoundPageSoundToolTip;

        /// <summary>
        /// This tooltip is fetched once and then served from the field.
        /// </summary>
        public ILocalized<string> AddSoundPageSoundToolTip => this.addSoundPageSoundToolTip ?? (this.addSoundPageSoundToolTip = this.GetLocalizedString("AddSoundPageSoundToolTip"));

        private ILocalized<string> closePageDialogDiscardAddingFilesButtonText;

        /// <summary>
        /// The Discard and Keep button texts of the close dialog are two independent keys.
        /// </summary>
        public ILocalized<string> ClosePageDialogDiscardAddingFilesButtonText => this.closePageDialogDiscardAddingFilesButtonText ?? (this.closePageDialogDiscardAddingFilesButtonText = this.GetLocalizedString("ClosePageDialogDiscardAddingFilesButtonText"));

        private ILocalized<string> closePageDialogHeaderText;

        /// <summary>
        /// This header key is looked up separately from the dialog's message and buttons.
        /// </summary>
        public ILocalized<string> ClosePageDialogHeaderText => this.closePageDialogHeaderText ?? (this.closePageDialogHeaderText = this.GetLocalizedString("ClosePageDialogHeaderText"));

        private ILocalized<string> closePageDialogKeepAddingFilesButtonText;

        /// <summary>
        /// This is the Keep counterpart of the Discard text above and has its own cache.
        /// </summary>
        public ILocalized<string> ClosePageDialogKeepAddingFilesButtonText => this.closePageDialogKeepAddingFilesButtonText ?? (this.closePageDialogKeepAddingFilesButtonText = this.GetLocalizedString("ClosePageDialogKeepAddingFilesButtonText"));

        private ILocalized<string> closePageDialogMessagePluralText;

        /// <summary>
        /// This is another plural and singular pair whose choice is made by the caller.
        /// </summary>
        public ILocalized<string> ClosePageDialogMessagePluralText => this.closePageDialogMessagePluralText ?? (this.closePageDialogMessagePluralText = this.GetLocalizedString("ClosePageDialogMessagePluralText"));

        private ILocalized<string> closePageDialogMessageSingularText;

        /// <summary>
        /// This is cached separately from the plural message, so each form is fetched only if it is
        /// used.
        /// </summary>
        public ILocalized<string> ClosePageDialogMessageSingularText => this.closePageDialogMessageSingularText ?? (this.closePageDialogMessageSingularText = this.GetLocalizedString("ClosePageDialogMessageSingularText"));

        private ILocalized<string> deleteSoundDialogCancelButtonText;

        /// <summary>
        /// The delete dialog entries from here are all standalone keys sharing only a name prefix.
        /// </summary>
        public ILocalized<string> DeleteSoundDialogCancelButtonText => this.deleteSoundDialogCancelButtonText ?? (this.deleteSoundDialogCancelButtonText = this.GetLocalizedString("DeleteSoundDialogCancelButtonText"));

        private ILocalized<string> deleteSoundDialogMessageHeaderText;

        /// <summary>
        /// This header is fetched independently of the singular and plural messages below.
        /// </summary>
        public ILocalized<string> DeleteSoundDialogMessageHeaderText => this.deleteSoundDialogMessageHeaderText ?? (this.deleteSoundDialogMessageHeaderText = this.GetLocalizedString("DeleteSoundDialogMessageHeaderText"));

        private ILocalized<string> deleteSoundDialogMessagePluralText;

        /// <summary>
        /// This is the plural message of the delete dialog, chosen against the singular one outside
        /// this class.
        /// </summary>
        public ILocalized<string> DeleteSoundDialogMessagePluralText => this.deleteSoundDialogMessagePluralText ?? (this.deleteSoundDialogMessagePluralText = this.GetLocalizedString("DeleteSoundDialogMessagePluralText"));

        private ILocalized<string> deleteSoundDialogMessageSingularText;

        /// <summary>
        /// This singular message has its own field and is loaded only when read.
        /// </summary>
        public ILocalized<string> DeleteSoundDialogMessageSingularText => this.deleteSoundDialogMessageSingularText ?? (this.deleteSoundDialogMessageSingularText = this.GetLocalizedString("DeleteSoundDialogMessageSingularText"));

        private ILocalized<string> deleteSoundDialogOpenScenesButtonPluralText;

        /// <summary>
        /// This is a plural button text. The singular counterpart below is a separate key.
        /// </summary>
        public ILocalized<string> DeleteSoundDialogOpenScenesButtonPluralText => this.deleteSoundDialogOpenScenesButtonPluralText ?? (this.deleteSoundDialogOpenScenesButtonPluralText = this.GetLocalizedString("DeleteSoundDialogOpenScenesButtonPluralText"));

        private ILocalized<string> deleteSoundDialogOpenScenesButtonSingularText;

        /// <summary>
        /// This is cached on first read, independent of the plural button text.
        /// </summary>
        public ILocalized<string> DeleteSoundDialogOpenScenesButtonSingularText => this.deleteSoundDialogOpenScenesButtonSingularText ?? (this.deleteSoundDialogOpenScenesButtonSingularText = this.GetLocalizedString("DeleteSoundDialogOpenScenesButtonSingularText"));

        private ILocalized<string> openFileDialogAllSupportedFilesText;

        /// <summary>
        /// The three OpenFileDialog entries are separate keys, and none of them is loaded until its
        /// property is read.
        /// </summary>
        public ILocalized<string> OpenFileDialogAllSupportedFilesText => this.openFileDialogAllSupportedFilesText ?? (this.openFileDialogAllSupportedFilesText = this.GetLocalizedString("OpenFileDialogAllSupportedFilesText"));

        private ILocalized<string> openFileDialogCodecMissingHeaderText;

        /// <summary>
        /// The codec header and instruction texts are looked up separately.
        /// </summary>
        public ILocalized<string> OpenFileDialogCodecMissingHeaderText => this.openFileDialogCodecMissingHeaderText ?? (this.openFileDialogCodecMissingHeaderText = this.GetLocalizedString("OpenFileDialogCodecMissingHeaderText"));

        private ILocalized<string> openFileDialogCodecMissingInstructionText;

        /// <summary>
        /// This is the last key in this class, cached like the others.
        /// </summary>
        public ILocalized<string> OpenFileDialogCodecMissingInstructionText => this.openFileDialogCodecMissingInstructionText ?? (this.openFileDialogCodecMissingInstructionText = this.GetLocalizedString("OpenFileDialogCodecMissingInstructionText"));
    }
}
