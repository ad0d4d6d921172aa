namespace Galmeria.Phoenix.GenieViews.VerifitAutomatic
{
    using JetBrains.Annotations;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Module for the VerifitAutomatic module
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    [UsedImplicitly]
    public class VerifitAutomaticModule : Module
    {
        /// <summary>
        /// Initializes a new instance of the VerifitAutomaticModule class.
        /// </summary>
        /// <param name="moduleSupport">The ModuleSupport.</param>
        [ImportingConstructor]
        public VerifitAutomaticModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes the VerifitAutomaticModule class.
        /// </summary>
        public override void Initialize()
        {
            // Both views are registered under the same name in MainRegion with one view model, so
            // navigation to "VerifitAutomaticView" works whichever way the toggle is set.
            if (this.IsFeatureEnabled(FeatureName.Zentatra))
            {
                this.RegisterViewFactory<VerifitAutomaticView, VerifitAutomaticViewModel>("VerifitAutomaticView", "MainRegion");
            }
            else
            {
                this.RegisterViewFactory<VerifitAutomaticOldView, VerifitAutomaticViewModel>("VerifitAutomaticView", "MainRegion");
            }
        }
    }
}
