/*
 * Registers the volume control logging view under one fixed name when the module initializes. The
 * LRManagement feature flag picks the newer or the Old view class, and the view model type is the
 * same either way.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.VolumeControlLogging
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VolumeControlLoggingModule : Module
    {
        /// <inheritdoc />
        [ImportingConstructor]
        public VolumeControlLoggingModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // Same flag check as the noise suppression module; it is read once per Initialize
            // call.
            if (this.IsFeatureEnabled(FeatureName.LRManagement))
            {
                this.RegisterViewFactory<VolumeControlLoggingView, VolumeControlLoggingViewModel>("VolumeControlLoggingView");
            }
            else
            {
                this.RegisterViewFactory<VolumeControlLoggingOldView, VolumeControlLoggingViewModel>("VolumeControlLoggingView");
            }
        }
    }
}
