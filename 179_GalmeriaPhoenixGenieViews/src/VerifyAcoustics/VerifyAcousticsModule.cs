/*
 * Registers the verify acoustics dialog in the modal dialog region, choosing between two view
 * classes by the in-situ audiometry feature toggle.
 */
namespace Galmeria.Phoenix.GenieViews.VerifyAcoustics;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class VerifyAcousticsModule : Module
{
    [ImportingConstructor]
    public VerifyAcousticsModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        // The toggle is read once here. Both branches use the same view name and view model, so
        // callers need not know which view was registered.
        if (IsFeatureEnabled(FeatureName.InSituAudiometry))
        {
            RegisterViewFactory<VerifyAcousticsView, VerifyAcousticsViewModel>("VerifyAcousticsView", "ModalDialogRegion");
        }
        else
        {
            RegisterViewFactory<VerifyAcousticsOldView, VerifyAcousticsViewModel>("VerifyAcousticsView", "ModalDialogRegion");
        }
    }
}
