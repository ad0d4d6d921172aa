/*
 * Registers the broadband-sounds screens with the module system when it initializes. The two
 * factories, one for the current view and one for the old view, pair with the same
 * TinnitusBroadbandSoundsViewModel and target MainRegion, so they differ only in view type and
 * registration name.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.TinnitusBroadbandSounds
{
    /// <summary>
    /// Phoenix module where the tinnitus broadband sounds views are registered
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TinnitusBroadbandSoundsModule : Module
    {
        [ImportingConstructor]
        public TinnitusBroadbandSoundsModule(IModuleSupport moduleSupport)
         : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<TinnitusBroadbandSoundsView, TinnitusBroadbandSoundsViewModel>("TinnitusBroadbandSoundsView", "MainRegion");
            RegisterViewFactory<TinnitusBroadbandSoundsOldView, TinnitusBroadbandSoundsViewModel>("TinnitusBroadbandSoundsOldView", "MainRegion");
        }
    }
}
