/*
 * Registers the confirmation dialog views for the modal dialog region when the module initializes,
 * picking the view set by the ExtendedConfirmationDialog feature toggle.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.CrossCutting.Confirmation;

namespace Galmeria.Phoenix.GenieViews.Confirmation;

[Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
public class ConfirmationModule : Module
{
    [ImportingConstructor]
    public ConfirmationModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    /// <inheritdoc/>
    public override void Initialize()
    {
        // With the toggle on, both dialog names are registered; with it off, this module registers
        // only "ConfirmationDialog".
        if(IsFeatureEnabled(FeatureName.ExtendedConfirmationDialog))
        {
            base.RegisterViewFactory<ExtendedConfirmationView, ExtendedConfirmationViewModel>("ExtendedConfirmationDialog", "ModalDialogRegion");
            base.RegisterViewFactory<ConfirmationView, ConfirmationDialogViewModelBase>("ConfirmationDialog", "ModalDialogRegion");
        }
        else
        {
            // This uses the same name and view model as the enabled branch, and only the view
            // differs, so callers need not check the toggle.
            base.RegisterViewFactory<ConfirmationOldView, ConfirmationDialogViewModelBase>("ConfirmationDialog", "ModalDialogRegion");
        }
    }
}
