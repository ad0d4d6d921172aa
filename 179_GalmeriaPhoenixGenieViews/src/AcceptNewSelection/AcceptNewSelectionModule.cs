/*
 * Registers, at module initialization, a view factory for the AcceptNewSelection key in the modal
 * dialog region, choosing one of two views by feature toggle.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AcceptNewSelection
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AcceptNewSelectionModule : Module
    {
        public const string AcceptNewSelection = "AcceptNewSelection";

        [ImportingConstructor]
        public AcceptNewSelectionModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches use the same key and region, so code that opens this dialog need not
            // know which view the toggle chose.
            if (IsFeatureEnabled(FeatureName.HeaterSupportChangeType))
            {
                RegisterViewFactory<AcceptNewSelectionView, AcceptNewSelectionViewModel>(AcceptNewSelection, "ModalDialogRegion");
            }
            else 
            {
                RegisterViewFactory<AcceptNewSelectionOldView, AcceptNewSelectionViewModel>(AcceptNewSelection, "ModalDialogRegion");
            }
        }
    }
}
