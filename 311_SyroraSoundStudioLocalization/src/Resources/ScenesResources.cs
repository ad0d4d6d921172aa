//------------------------------------------------------------------------------
// Resource class for ScenesResources.resx: one property per key the program reads.
//------------------------------------------------------------------------------

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// Each string in this set is exposed as a lazily cached ILocalized&lt;string&gt; whose lookup
    /// key is the same as the property name. Adding an entry takes a new backing field plus a
    /// property that passes the exact key used in the resource file.
    /// </summary>
    public sealed class ScenesResources : ResourcesBase
    {
        /// <summary>
        /// This is the shared instance. It stays null until Current is first read, and because it
        /// is static every caller reaches the same cached property fields.
        /// </summary>
        private static ScenesResources current;

        /// <summary>
        /// The constructor is private, so Current is the only way to get an instance. It gives
        /// ResourcesBase a dotted name built from the namespace, a Resources segment and the class
        /// name, together with the assembly that contains this class.
        /// </summary>
        private ScenesResources()
            : base("Syrora.SoundStudio.Localization.Resources.ScenesResources", typeof(ScenesResources).Assembly)
        {
        }

        /// <summary>
        /// The first read builds the instance and stores it in current, and every later read
        /// returns that same object. Because current is private and assigned only here, the per-key
        /// caches below last as long as that instance does.
        /// </summary>
        public static ScenesResources Current => current ?? (current = new ScenesResources());

        /// <summary>
        /// This field is null until AdvancedModeSceneTabToolTip is first read. After that it holds
        /// the object that GetLocalizedString returned for that key.
        /// </summary>
        private ILocalized<string> advancedModeSceneTabToolTip;

        /// <summary>
        /// The ?? means GetLocalizedString runs once per key on this instance, and later reads
        /// return the same reference. If the call ever returned null, the field would stay null and
        /// the next read would call it again. The literal key must match the resource file exactly,
        /// and renaming the property does not rename the key.
        /// </summary>
        public ILocalized<string> AdvancedModeSceneTabToolTip => this.advancedModeSceneTabToolTip ?? (this.advancedModeSceneTabToolTip = this.GetLocalizedString("AdvancedModeSceneTabToolTip"));

        /// <summary>
        /// This cache is filled only by the property below and is not shared with any other key.
        /// </summary>
        private ILocalized<string> expressModeSceneWasDeleted;

        /// <summary>
        /// This key is fetched independently of ExpressModeUndoDelete. Nothing here ties the two
        /// together, so showing them as a pair is left to the caller.
        /// </summary>
        public ILocalized<string> ExpressModeSceneWasDeleted => this.expressModeSceneWasDeleted ?? (this.expressModeSceneWasDeleted = this.GetLocalizedString("ExpressModeSceneWasDeleted"));

        private ILocalized<string> expressModeUndoDelete;

        /// <summary>
        /// This key is looked up on its own. Reading it does not load ExpressModeSceneWasDeleted or
        /// any other entry.
        /// </summary>
        public ILocalized<string> ExpressModeUndoDelete => this.expressModeUndoDelete ?? (this.expressModeUndoDelete = this.GetLocalizedString("ExpressModeUndoDelete"));

        private ILocalized<string> newSceneNameTemplate;

        /// <summary>
        /// The wrapper is returned as is, without any arguments. Any filling of this template
        /// happens in the code that reads it.
        /// </summary>
        public ILocalized<string> NewSceneNameTemplate => this.newSceneNameTemplate ?? (this.newSceneNameTemplate = this.GetLocalizedString("NewSceneNameTemplate"));

        private ILocalized<string> saveScenePopupTitleAlreadyUsedErrorText;

        /// <summary>
        /// This is one of two separate error keys for the same popup. Reading one does not cache
        /// the other.
        /// </summary>
        public ILocalized<string> SaveScenePopupTitleAlreadyUsedErrorText => this.saveScenePopupTitleAlreadyUsedErrorText ?? (this.saveScenePopupTitleAlreadyUsedErrorText = this.GetLocalizedString("SaveScenePopupTitleAlreadyUsedErrorText"));

        private ILocalized<string> saveScenePopupTitleMandatoryErrorText;

        /// <summary>
        /// Like the entry above, this error text is a separate key with its own cache field, so
        /// each is fetched only when first read.
        /// </summary>
        public ILocalized<string> SaveScenePopupTitleMandatoryErrorText => this.saveScenePopupTitleMandatoryErrorText ?? (this.saveScenePopupTitleMandatoryErrorText = this.GetLocalizedString("SaveScenePopupTitleMandatoryErrorText"));

        private ILocalized<string> sceneDialogFactoryCancelButtonText;

        /// <summary>
        /// The SceneDialogFactory entries from here down are each a standalone key. The class
        /// groups them only by naming, not by any shared lookup.
        /// </summary>
        public ILocalized<string> SceneDialogFactoryCancelButtonText => this.sceneDialogFactoryCancelButtonText ?? (this.sceneDialogFactoryCancelButtonText = this.GetLocalizedString("SceneDialogFactoryCancelButtonText"));

        private ILocalized<string> sceneDialogFactoryCloseAllScenesMessageText;

        /// <summary>
        /// The message key is separate from the title key that follows. Both must be present in the
        /// resource file for both properties to find text.
        /// </summary>
        public ILocalized<string> SceneDialogFactoryCloseAllScenesMessageText => this.sceneDialogFactoryCloseAllScenesMessageText ?? (this.sceneDialogFactoryCloseAllScenesMessageText = this.GetLocalizedString("SceneDialogFactoryCloseAllScenesMessageText"));

        private ILocalized<string> sceneDialogFactoryCloseAllScenesTitleText;

        /// <summary>
        /// This title entry follows the same once-per-instance lookup as the message above.
        /// </summary>
        public ILocalized<string> SceneDialogFactoryCloseAllScenesTitleText => this.sceneDialogFactoryCloseAllScenesTitleText ?? (this.sceneDialogFactoryCloseAllScenesTitleText = this.GetLocalizedString("SceneDialogFactoryCloseAllScenesTitleText"));

        private ILocalized<string> sceneDialogFactoryCloseSceneTitleText;

        /// <summary>
        /// The single-scene title is a distinct key from the close-all title, even though both
        /// serve close dialogs.
        /// </summary>
        public ILocalized<string> SceneDialogFactoryCloseSceneTitleText => this.sceneDialogFactoryCloseSceneTitleText ?? (this.sceneDialogFactoryCloseSceneTitleText = this.GetLocalizedString("SceneDialogFactoryCloseSceneTitleText"));

        private ILocalized<string> sceneDialogFactoryDiscardChangesButtonText;

        /// <summary>
        /// This button text is cached on first read and returned unchanged after that.
        /// </summary>
        public ILocalized<string> SceneDialogFactoryDiscardChangesButtonText => this.sceneDialogFactoryDiscardChangesButtonText ?? (this.sceneDialogFactoryDiscardChangesButtonText = this.GetLocalizedString("SceneDialogFactoryDiscardChangesButtonText"));

        private ILocalized<string> sceneDialogFactoryOkButtonText;

        /// <summary>
        /// This key is fetched the first time the property is read and reused after that.
        /// </summary>
        public ILocalized<string> SceneDialogFactoryOkButtonText => this.sceneDialogFactoryOkButtonText ?? (this.sceneDialogFactoryOkButtonText = this.GetLocalizedString("SceneDialogFactoryOkButtonText"));

        private ILocalized<string> sceneDialogFactorySaveAllButtonText;

        /// <summary>
        /// The SaveAll and SaveChanges button texts use distinct keys, so each needs its own entry
        /// in the resource file.
        /// </summary>
        public ILocalized<string> SceneDialogFactorySaveAllButtonText => this.sceneDialogFactorySaveAllButtonText ?? (this.sceneDialogFactorySaveAllButtonText = this.GetLocalizedString("SceneDialogFactorySaveAllButtonText"));

        private ILocalized<string> sceneDialogFactorySaveChangesButtonText;

        /// <summary>
        /// The cache field is set on the first read and reused after that.
        /// </summary>
        public ILocalized<string> SceneDialogFactorySaveChangesButtonText => this.sceneDialogFactorySaveChangesButtonText ?? (this.sceneDialogFactorySaveChangesButtonText = this.GetLocalizedString("SceneDialogFactorySaveChangesButtonText"));

        private ILocalized<string> sceneDialogFactorySoundsNumberExceededMessageFormatText;

        /// <summary>
        /// The key contains Format, but this property passes no values. Whatever fills the text is
        /// supplied by the caller after it reads the wrapper.
        /// </summary>
        public ILocalized<string> SceneDialogFactorySoundsNumberExceededMessageFormatText => this.sceneDialogFactorySoundsNumberExceededMessageFormatText ?? (this.sceneDialogFactorySoundsNumberExceededMessageFormatText = this.GetLocalizedString("SceneDialogFactorySoundsNumberExceededMessageFormatText"));

        private ILocalized<string> sceneDialogFactorySoundsNumberExceededTitleText;

        /// <summary>
        /// This title is paired by name with the message above, but it is looked up separately.
        /// </summary>
        public ILocalized<string> SceneDialogFactorySoundsNumberExceededTitleText => this.sceneDialogFactorySoundsNumberExceededTitleText ?? (this.sceneDialogFactorySoundsNumberExceededTitleText = this.GetLocalizedString("SceneDialogFactorySoundsNumberExceededTitleText"));

        private ILocalized<string> sceneEditorViewBackgroundSoundToolTip;

        /// <summary>
        /// The SceneEditorView entries each cache their own wrapper. Reading one tooltip does not
        /// load the others.
        /// </summary>
        public ILocalized<string> SceneEditorViewBackgroundSoundToolTip => this.sceneEditorViewBackgroundSoundToolTip ?? (this.sceneEditorViewBackgroundSoundToolTip = this.GetLocalizedString("SceneEditorViewBackgroundSoundToolTip"));

        private ILocalized<string> sceneEditorViewMissingFileToolTip;

        /// <summary>
        /// This tooltip is fetched on first read only, like every other property in this class.
        /// </summary>
        public ILocalized<string> SceneEditorViewMissingFileToolTip => this.sceneEditorViewMissingFileToolTip ?? (this.sceneEditorViewMissingFileToolTip = this.GetLocalizedString("SceneEditorViewMissingFileToolTip"));

        private ILocalized<string> sceneEditorViewSoundMovementFastText;

        /// <summary>
        /// The Fast, Medium and Slow texts are three separate keys with no shared state. Which one
        /// appears is decided outside this class.
        /// </summary>
        public ILocalized<string> SceneEditorViewSoundMovementFastText => this.sceneEditorViewSoundMovementFastText ?? (this.sceneEditorViewSoundMovementFastText = this.GetLocalizedString("SceneEditorViewSoundMovementFastText"));

        private ILocalized<string> sceneEditorViewSoundMovementMediumText;

        /// <summary>
        /// This is the middle entry of the three movement texts and has its own cache field.
        /// </summary>
        public ILocalized<string> SceneEditorViewSoundMovementMediumText => this.sceneEditorViewSoundMovementMediumText ?? (this.sceneEditorViewSoundMovementMediumText = this.GetLocalizedString("SceneEditorViewSoundMovementMediumText"));

        private ILocalized<string> sceneEditorViewSoundMovementSlowText;

        /// <summary>
        /// This entry has its own key and cache, independent of the Fast and Medium texts.
        /// </summary>
        public ILocalized<string> SceneEditorViewSoundMovementSlowText => this.sceneEditorViewSoundMovementSlowText ?? (this.sceneEditorViewSoundMovementSlowText = this.GetLocalizedString("SceneEditorViewSoundMovementSlowText"));

        private ILocalized<string> sceneEditorViewSoundMovementToolTipText;

        /// <summary>
        /// This tooltip key is separate from the three speed labels above.
        /// </summary>
        public ILocalized<string> SceneEditorViewSoundMovementToolTipText => this.sceneEditorViewSoundMovementToolTipText ?? (this.sceneEditorViewSoundMovementToolTipText = this.GetLocalizedString("SceneEditorViewSoundMovementToolTipText"));

        private ILocalized<string> scenesEditorPartSaveModifiedSceneAsNewText;

        /// <summary>
        /// This key and the one below differ only by AsNew. Each must exist in the resource file
        /// under its exact name.
        /// </summary>
        public ILocalized<string> ScenesEditorPartSaveModifiedSceneAsNewText => this.scenesEditorPartSaveModifiedSceneAsNewText ?? (this.scenesEditorPartSaveModifiedSceneAsNewText = this.GetLocalizedString("ScenesEditorPartSaveModifiedSceneAsNewText"));

        private ILocalized<string> scenesEditorPartSaveModifiedSceneText;

        /// <summary>
        /// This is cached on first read and returned as the same reference afterwards.
        /// </summary>
        public ILocalized<string> ScenesEditorPartSaveModifiedSceneText => this.scenesEditorPartSaveModifiedSceneText ?? (this.scenesEditorPartSaveModifiedSceneText = this.GetLocalizedString("ScenesEditorPartSaveModifiedSceneText"));

        private ILocalized<string> soundLibraryCustomCategoryText;

        /// <summary>
        /// Although its key starts with SoundLibrary, this string is looked up through this class's
        /// instance. The set a string comes from depends only on which class defines its property.
        /// </summary>
        public ILocalized<string> SoundLibraryCustomCategoryText => this.soundLibraryCustomCategoryText ?? (this.soundLibraryCustomCategoryText = this.GetLocalizedString("SoundLibraryCustomCategoryText"));
    }
}
