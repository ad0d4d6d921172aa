/*
 * Registers the view factory for the Quick Tools confirmation dialog, choosing one of two view
 * classes by a feature toggle while keeping the same view model, view name and region.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.QuickToolsConfirmationDialog
{
    /// <summary>
    /// <para>
    /// Module responsible for registering views and view models related to the quick tools confirmation dialog.
    /// </para>
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class QuickToolsConfirmationDialogModule : Module
    {
        [ImportingConstructor]
        public QuickToolsConfirmationDialogModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches register under the same name and region, so code that opens the dialog
            // by name works under either toggle state; only the view class differs.
            if (IsFeatureEnabled(FeatureName.UiGenieExpose4000))
            {
                RegisterViewFactory<QuickToolsConfirmationDialogView, QuickToolsConfirmationDialogViewModel>("QuickToolsConfirmationDialogView", "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<QuickToolsConfirmationDialogOldView, QuickToolsConfirmationDialogViewModel>("QuickToolsConfirmationDialogView", "ModalDialogRegion");
            }
        }
    }
}
