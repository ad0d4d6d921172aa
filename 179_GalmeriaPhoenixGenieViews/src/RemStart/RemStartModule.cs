/*
 * Registers RemStartView with RemStartViewModel under the name RemStartView in ReusablePartRegion.
 * Each created view model is configured with the StartRemAutoFit label key, which
 * RemStartViewModel shows when CLFS is not available.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.RemStart
{
    [Export(typeof(Application.ApplicationCore.IPhoenixModule), IsSingleton = true)]
    public class RemStartModule : Module
    {
        [ImportingConstructor]
        public RemStartModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<RemStartView, RemStartViewModel>(
                "RemStartView",
                "ReusablePartRegion",
               vm =>
               {
                   vm.Configure("String.AutoFitStart.StartRemAutoFit.Label");
               });
        }
    }
}
