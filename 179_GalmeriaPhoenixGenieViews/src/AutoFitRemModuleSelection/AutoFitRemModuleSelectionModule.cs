/*
 * Registers the AutoFit REM module selection dialog in the modal dialog region. It uses the newer
 * view when the AutoFitIntermediate toggle is on and the older view otherwise. Both share the view
 * name "AutoFitRemModuleSelectionView" and the same view model, so code that activates the dialog
 * by name is unaffected by the toggle.
 */
using System.Reflection;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutoFitRemModuleSelection
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AutoFitRemModuleSelectionModule : Module
    {
        [ImportingConstructor]
        public AutoFitRemModuleSelectionModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.AutoFitIntermediate))
            {
                RegisterViewFactory<AutoFitRemModuleSelectionView, AutoFitRemModuleSelectionViewModel>("AutoFitRemModuleSelectionView", "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<AutoFitRemModuleSelectionOldView, AutoFitRemModuleSelectionViewModel>("AutoFitRemModuleSelectionView", "ModalDialogRegion");
            }
        }
    }
}
