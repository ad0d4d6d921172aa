/*
 * Registers the development-mode dialog in the modal dialog region. A feature toggle picks which
 * of two confirmation view types is used, and both are paired with DevelopmentModelDialogViewModel
 * under the same view name.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Confirmation;

namespace Galmeria.Phoenix.GenieViews.DevelopmentModeDialog
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class DevelopmentModelDialogModule : Module
    {
        [ImportingConstructor]
        public DevelopmentModelDialogModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The early return keeps a single factory registered for DevelopmentModeDialogView;
            // without it the old view would be registered as well.
            if (IsFeatureEnabled(FeatureName.NewConfirmationDialog))
            {
                RegisterViewFactory<ConfirmationView, DevelopmentModelDialogViewModel>("DevelopmentModeDialogView", "ModalDialogRegion");
                return;
            }

            RegisterViewFactory<ConfirmationOldView, DevelopmentModelDialogViewModel>("DevelopmentModeDialogView", "ModalDialogRegion");
        }
    }
}
