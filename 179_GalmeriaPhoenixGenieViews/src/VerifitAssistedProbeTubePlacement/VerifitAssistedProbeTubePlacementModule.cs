/*
 * Singleton module that registers the assisted probe tube placement dialogs in the modal dialog
 * region and implements the display and simulation hooks of its base class. Initialize registers
 * three view names, choosing between two sets of view types by the RemoteSupport feature flag
 * while keeping the same names and view models, so the display methods open dialogs by name
 * whichever set was chosen. DisplayAPTPDialog activates the main view through the view controller.
 * DisplayAPTPNotAvailableDialog shows the not-available view modally through the confirmation
 * service. IsInSimulationMode defers to Verifit support. The injected services are Lazy and are
 * resolved on first use, not at construction.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitAssistedProbeTubePlacement;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Verifit;
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class VerifitAssistedProbeTubePlacementModule : VerifitAssistedProbeTubePlacementModuleBase
    {
        // Resolved only when the main dialog is displayed.
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IVerifitSupport> verifitSupport;

        [ImportingConstructor]
        public VerifitAssistedProbeTubePlacementModule(IModuleSupport moduleSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IProbeTubePlacementManager> probeGuide,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IVerifitConfigurationFlow> verifitConfigurator,
            Lazy<IViewController> viewController,
            Lazy<IVerifitSupport> verifitSupport) :
            base(moduleSupport, confirmationService, preferenceManager, probeGuide, provideFittingSession, verifitConfigurator)
        {
            this.viewController = viewController;
            this.verifitSupport = verifitSupport;
        }

        public override void Initialize()
        {
            // Base initialization runs before the views are registered. The display methods below
            // look views up by the names registered here.
            base.Initialize();

            if (IsFeatureEnabled(FeatureName.RemoteSupport))
            {
                // These string names are shared with ActivateView and UseConfirmationView below,
                // so renaming one requires renaming the other.
                RegisterViewFactory<VerifitAssistedProbeTubePlacementView, VerifitAssistedProbeTubePlacementViewModel>("VerifitAssistedProbeTubePlacementView", RegionNames.ModalDialogRegion);
                RegisterViewFactory<DisclaimerDialogAPTPView, DisclaimerDialogAPTPViewModel>("DisclaimerDialogAPTPView", RegionNames.ModalDialogRegion);
                RegisterViewFactory<NotAvailableAPTPView, NotAvailableAPTPViewModel>("NotAvailableAPTPView", RegionNames.ModalDialogRegion);
            }
            else
            {
                // Only the view type changes between the two branches, so both branches use the
                // same view model classes.
                RegisterViewFactory<VerifitAssistedProbeTubePlacementOldView, VerifitAssistedProbeTubePlacementViewModel>("VerifitAssistedProbeTubePlacementView", RegionNames.ModalDialogRegion);
                RegisterViewFactory<DisclaimerDialogAPTPOldView, DisclaimerDialogAPTPViewModel>("DisclaimerDialogAPTPView", RegionNames.ModalDialogRegion);
                RegisterViewFactory<NotAvailableAPTPOldView, NotAvailableAPTPViewModel>("NotAvailableAPTPView", RegionNames.ModalDialogRegion);
            }
        }

        protected override void DisplayAPTPDialog()
        {
            viewController.Value.ActivateView("VerifitAssistedProbeTubePlacementView");
        }

        protected override void DisplayAPTPNotAvailableDialog()
        {
            // With RemoteSupport on, the view model adds its own Close command, so no commands are
            // passed to the builder.
            if (IsFeatureEnabled(FeatureName.RemoteSupport))
            {
                confirmationService.Value
                    .Builder()
                    .UseConfirmationView("NotAvailableAPTPView")
                    .ShowModal();
            }
            else
            {
                // Ok is mapped to an empty action, so pressing it runs no extra logic. The view
                // model adds no Close command in this configuration, so this gives the dialog its
                // button.
                confirmationService.Value
                    .Builder()
                    .UseConfirmationView("NotAvailableAPTPView")
                    .WithCommands(new Dictionary<string, Action>
                    {
                        [Constants.CommandCreateUiCommands.Ok] = () => { },
                    })
                    .ShowModal();
            }
        }

        // Reads the mode from Verifit support on each call instead of caching it.
        protected override bool IsInSimulationMode()
        {
            return verifitSupport.Value.IsInSimulationMode();
        }
    }
}
