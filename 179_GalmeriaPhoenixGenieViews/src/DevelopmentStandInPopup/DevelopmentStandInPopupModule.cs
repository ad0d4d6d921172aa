/*
 * Registers DevelopmentStandInPopupView with its view model under the name
 * DevelopmentStandInPopupView, so it can be placed in the modal dialog region.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DevelopmentStandInPopup
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class DevelopmentStandInPopupModule : Module
    {
        [ImportingConstructor]
        public DevelopmentStandInPopupModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            RegisterViewFactory<DevelopmentStandInPopupView, DevelopmentStandInPopupViewModel>("DevelopmentStandInPopupView", "ModalDialogRegion");
        }
    }
}
