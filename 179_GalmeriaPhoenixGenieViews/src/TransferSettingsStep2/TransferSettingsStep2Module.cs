/*
 * Chooses which view class the second transfer-settings step shows, based on a feature toggle.
 * Both choices are registered under the same view name and the "ModalDialogRegion" region, and
 * both use TransferSettingsStep2ViewModel. The module is exported as a singleton, and its
 * constructor passes its dependencies straight to the base command module.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep2
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TransferSettingsStep2Module : MenuAndToolBarCommandModule
    {
        /// <summary>
        /// The logger is optional and defaults to null. `logging?.Value` then gives the base null,
        /// and when a logger is supplied it is created here rather than on first use.
        /// </summary>
        [ImportingConstructor]
        public TransferSettingsStep2Module(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] 
            Lazy<ILogging<TransferSettingsStep2Module>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
        {
        }

        public override void Initialize()
        {
            // The toggle is read only when Initialize runs, so the view class chosen then is the
            // one registered.
            if (IsFeatureEnabled(FeatureName.OptimizedRanging_v2))
            {
                RegisterViewFactory<TransferSettingsStep2View, TransferSettingsStep2ViewModel>(
                    "TransferSettingsStep2View",
                    "ModalDialogRegion");
            }
            else
            {
                // This uses the same name and region as the other branch, so callers that open the
                // view by name do not depend on the toggle.
                RegisterViewFactory<TransferSettingsStep2OldView, TransferSettingsStep2ViewModel>(
                    "TransferSettingsStep2View",
                    "ModalDialogRegion");
            }
        }
    }
}
