/*
 * Registers the binaural sound field assist view in the modal dialog region with the
 * GenieViewModel, picking the view class by the Zentatra toggle when the module initializes.
 */
namespace Galmeria.Phoenix.GenieViews.VerifitBinauralSoundFieldAssist
{
    using JetBrains.Annotations;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Module for the VerifitBinauralSoundFieldAssist module
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    [UsedImplicitly]
    public class VerifitBinauralSoundFieldAssistModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the VerifitBinauralSoundFieldAssistModule class.
        /// </summary>
        /// <param name="moduleSupport">The ModuleSupport.</param>
        [ImportingConstructor]
        public VerifitBinauralSoundFieldAssistModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes the VerifitBinauralSoundFieldAssistModule class.
        /// </summary>
        public override void Initialize()
        {
            // Both branches register the same view model under the same name,
            // VerifitBinauralSoundFieldAssistView, so code opening the view by that name needs no
            // toggle check.
            if (this.IsFeatureEnabled(FeatureName.Zentatra))
            {
                // With the toggle on, the registered view is VerifitBinauralSoundFieldAssistView.
                this.RegisterViewFactory<VerifitBinauralSoundFieldAssistView, VerifitBinauralSoundFieldAssistGenieViewModel>("VerifitBinauralSoundFieldAssistView", "ModalDialogRegion");
            }
            else
            {
                // With the toggle off, VerifitBinauralSoundFieldAssistOldView is registered in its
                // place.
                this.RegisterViewFactory<VerifitBinauralSoundFieldAssistOldView, VerifitBinauralSoundFieldAssistGenieViewModel>("VerifitBinauralSoundFieldAssistView", "ModalDialogRegion");
            }
        }
    }
}
