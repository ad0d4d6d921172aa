using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingRangesGraph
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class FittingRangesGraphGenieModule : FittingRangesGraphModule
    {
        [ImportingConstructor]
        public FittingRangesGraphGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Calls the base first so its own registrations come before the two per-ear graph views
        /// added here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // One view model is registered per ear, so left and right each get their own instance.
            this.Register<FittingRangesGraphViewModel>(StrictSide.Left);
            this.Register<FittingRangesGraphViewModel>(StrictSide.Right);
        }
    }
}
