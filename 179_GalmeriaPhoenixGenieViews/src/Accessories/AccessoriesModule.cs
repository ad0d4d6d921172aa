/*
 * Registers the accessories screen as "AccessoriesView" in "MainRegion". A feature toggle decides
 * which of two view classes is shown, and both use the same AccessoriesViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Accessories
{
   [Export(typeof(IPhoenixModule))]
   public class AccessoriesModule: Module
   {
      [ImportingConstructor]
      public AccessoriesModule(IModuleSupport moduleSupport)
         : base(moduleSupport)
      {
      }

      public override void Initialize()
      {
         // The toggle only picks the view class. The name and the region stay the same, so
         // navigation to "AccessoriesView" works in either case.
         if (IsFeatureEnabled(FeatureName.Feature2158473_DLabsLia4AccessoryFirmwareUpdate))
         {
            RegisterViewFactory<AccessoriesView, AccessoriesViewModel>("AccessoriesView",
               "MainRegion");
         }
         else
         {
            RegisterViewFactory<AccessoriesOldView, AccessoriesViewModel>("AccessoriesView",
               "MainRegion");
         }
      }
   }
}
