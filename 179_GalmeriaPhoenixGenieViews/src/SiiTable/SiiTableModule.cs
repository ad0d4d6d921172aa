/*
 * Registers the SII table command and views. The OpenAutoFitSiiTable command can always execute
 * and activates AutoFitSiiTableView. Two view names, VerifitSiiTableView and AutoFitSiiTableView,
 * are registered in NonModalDialogRegion, each with a SiiTableViewModel configured with a
 * measurement manager and a levels key. The PredictedReal feature flag only decides whether
 * SiiTableView or SiiTableOldView is used.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.SiiTable
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SiiTableModule : Module
    {
        /// <summary>
        /// These are held as Lazy and read through Value only inside the view-model callbacks. The
        /// managers are therefore resolved when a view model is configured, not when the module is
        /// built.
        /// </summary>
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<IViewController> viewController;

        [ImportingConstructor]
        public SiiTableModule(
            IModuleSupport moduleSupport,
            Lazy<IClfsManager> clfsManager,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<IViewController> viewController)
            : base(moduleSupport)
        {
            this.clfsManager = clfsManager;
            this.viewController = viewController;
            this.autoFitManager = autoFitManager;
        }

        private void OpenAutoFitSiiTable(object obj)
        {
            viewController.Value.ActivateView("AutoFitSiiTableView");
        }

        public override void Initialize()
        {
            // The command ignores its parameter and the predicate always returns true, so the
            // command is never disabled.
            RegisterCommand(new PhoenixCommand(OpenAutoFitSiiTable, o => true)
            {
                Id = "OpenAutoFitSiiTable"
            });

            // Both branches register the same names, region and Configure calls; only the view
            // type differs. Keep the two blocks in step when changing either one.
            if (IsFeatureEnabled(FeatureName.PredictedReal))
            {
                RegisterViewFactory<SiiTableView, SiiTableViewModel>(
                    "VerifitSiiTableView",
                    "NonModalDialogRegion",
                       vm =>
                       {
                           vm.Configure(clfsManager.Value, "VerifitSiiTable.Levels");
                       });

                RegisterViewFactory<SiiTableView, SiiTableViewModel>(
                   "AutoFitSiiTableView",
                   "NonModalDialogRegion",
                      vm =>
                      {
                          vm.Configure(autoFitManager.Value, "AutoFitSiiTable.Levels");
                      });
            }
            else
            {
                RegisterViewFactory<SiiTableOldView, SiiTableViewModel>(
                    "VerifitSiiTableView",
                    "NonModalDialogRegion",
                       vm =>
                       {
                           vm.Configure(clfsManager.Value, "VerifitSiiTable.Levels");
                       });

                RegisterViewFactory<SiiTableOldView, SiiTableViewModel>(
                   "AutoFitSiiTableView",
                   "NonModalDialogRegion",
                      vm =>
                      {
                          vm.Configure(autoFitManager.Value, "AutoFitSiiTable.Levels");
                      });
            }
        }
    }
}
