// using ApplicationCore.GenieCommon.Views;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Utility.Configuration;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    /// <summary>
    /// Registers two view factories, keyed "RecdView" and "ReugView", when the module is
    /// initialized, and is exported as a singleton IPhoenixModule. Each key pairs a view with its
    /// own view model, and the EASYMEAS feature toggle decides which view class backs both keys.
    /// </summary>
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class AudiometricRecdReugModule : CommonUI.Module
    {
        [ImportingConstructor]
        public AudiometricRecdReugModule(CommonUI.IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches register the same two keys with the same view models and differ only
            // in the view type, so anything resolving by key gets the current or old view without
            // changes.
            if (IsFeatureEnabled(FeatureName.EASYMEAS))
            {
                this.RegisterViewFactory<AudiometricRecdReugView, AudiometricRecdViewModel>("RecdView");
                this.RegisterViewFactory<AudiometricRecdReugView, AudiometricReugViewModel>("ReugView");
            }
            else
            {
                this.RegisterViewFactory<AudiometricRecdReugOldView, AudiometricRecdViewModel>("RecdView");
                this.RegisterViewFactory<AudiometricRecdReugOldView, AudiometricReugViewModel>("ReugView");
            }

        }
    }
}
