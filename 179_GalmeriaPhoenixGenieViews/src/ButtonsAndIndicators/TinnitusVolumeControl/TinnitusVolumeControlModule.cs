/*
 * Registers the tinnitus volume control view and its view model in MainRegion under the name
 * TinnitusVolumeControlView.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.TinnitusVolumeControl
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TinnitusVolumeControlModule : Module
    {
        [ImportingConstructor]
        public TinnitusVolumeControlModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The CanvasRefresh toggle picks only the view class, either the newer view or the old
            // one. The name, region and view model type stay the same in both branches.
            if (this.IsFeatureEnabled(FeatureName.CanvasRefresh))
            {
                this.RegisterViewFactory<TinnitusVolumeControlView, TinnitusVolumeControlViewModel>(
                "TinnitusVolumeControlView",
                "MainRegion");
            }
            else
            {
                this.RegisterViewFactory<TinnitusVolumeControlOldView, TinnitusVolumeControlViewModel>(
                    "TinnitusVolumeControlView",
                    "MainRegion");
            }
        }
    }
}
