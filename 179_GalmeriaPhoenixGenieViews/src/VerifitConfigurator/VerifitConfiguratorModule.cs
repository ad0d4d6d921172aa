/*
 * Registers the Verifit configurator view in ReusablePartRegion when the module initializes. It
 * uses the new view when VerifitAs200SD is enabled and the old view otherwise, with the same view
 * model and name either way.
 */
namespace Galmeria.Phoenix.GenieViews.VerifitConfigurator
{
    using Composition;
    using CommonUI;
    using Application.ApplicationCore;
    using Configuration.FeatureToggles;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VerifitConfiguratorModule : Module
    {
        /// <summary>
        /// One constant keeps the registered view name and the name given to each view model the
        /// same.
        /// </summary>
        private const string VerifitConfiguratorViewName = "VerifitConfiguratorView";

        [ImportingConstructor]
        public VerifitConfiguratorModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.VerifitAs200SD))
            {
                RegisterViewFactory<VerifitConfiguratorView, VerifitConfiguratorViewModel>(
                    VerifitConfiguratorViewName, "ReusablePartRegion", vm => { vm.VerifitConfiguratorViewName = VerifitConfiguratorViewName; });
            }
            else
            {
                RegisterViewFactory<VerifitConfiguratorOldView, VerifitConfiguratorViewModel>(
                    VerifitConfiguratorViewName, "ReusablePartRegion", vm => { vm.VerifitConfiguratorViewName = VerifitConfiguratorViewName; });
            }
        }
    }
}
