/*
 * Registers the basic fitting controls view in "MainRegion". The SimpleFittingUI feature toggle
 * chooses between BasicFittingControlsView and BasicFittingControlsOldView, and both use
 * BasicFittingControlsViewModel. Each view model created gets the subclass's
 * ShowManualAdaptationManager value.
 */
namespace Galmeria.Phoenix.GenieViews.BasicFittingControls
{
    using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.GenieViews.BasicFittingControls.Views.BasicFittingControlsView;

    public abstract class BasicFittingControlsModule : Module
    {
        protected BasicFittingControlsModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Each concrete module decides this value; it is copied into every view model through the
        /// factory callbacks.
        /// </summary>
        protected abstract bool ShowManualAdaptationManager { get; }

        public override void Initialize()
        {
            // Both branches register under the same view name, so only one of the two views is
            // registered.
            if (IsFeatureEnabled(global::Galmeria.Phoenix.Configuration.FeatureToggles.FeatureName.SimpleFittingUI))
            {
                this.RegisterViewFactory<BasicFittingControlsView, BasicFittingControlsViewModel>("BasicFittingControlsView", "MainRegion", vm =>
                {
                    vm.ShowManualAdaptationManager = this.ShowManualAdaptationManager;
                });
            }
            else
            {
                this.RegisterViewFactory<global::Galmeria.Phoenix.GenieViews.BasicFittingControls.BasicFittingControlsOldView, BasicFittingControlsViewModel>("BasicFittingControlsView", "MainRegion", vm =>
                {
                    vm.ShowManualAdaptationManager = this.ShowManualAdaptationManager;
                });
            }
        }
    }
}
