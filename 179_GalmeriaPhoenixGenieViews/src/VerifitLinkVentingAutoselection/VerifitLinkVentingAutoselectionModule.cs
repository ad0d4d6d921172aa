/*
 * Registers the venting autoselection dialogs and shows the measurement-may-not-be-accurate
 * warning, choosing views and dialog style by the Zentatra toggle. Initialize runs the base setup
 * first, then registers the disclaimer view under one name with one of two view classes, plus
 * MeasurementMayNotBeAccurateView, whose view model is given the affected sides. It overrides two
 * base hooks: IsInSimulationMode defers to the Verifit support service, and
 * DisplayMeasurementMayNotBeAccurateDialog hands the warning to the dispatcher, either as a
 * standard confirmation dialog with banner and link or as the registered custom view.
 */
namespace Galmeria.Phoenix.GenieViews.VerifitLinkVentingAutoselection
{
    using System;

    using JetBrains.Annotations;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using Galmeria.Phoenix.CommonUI.Support.Verifit;
    using Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitLinkVentingAutoselection;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.GenieViews.Verifit;

    /// <summary>
    /// Module for the VerifitLinkVentingAutoselectionModule
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    [UsedImplicitly]
    public class VerifitLinkVentingAutoselectionModule : VerifitLinkVentingAutoselectionModuleBase
    {
        /// <summary>
        /// Resolved only inside IsInSimulationMode.
        /// </summary>
        private readonly Lazy<IVerifitSupport> verifitSupport;
        /// <summary>
        /// Used only to resolve the link target when the toggle-on warning dialog is built.
        /// </summary>
        private readonly Lazy<IPhoenixStringResolver> stringResolver;

        /// <summary>
        /// Initializes a new instance of the VerifitLinkVentingAutoselectionModule class.
        /// </summary>
        /// <param name="moduleSupport">The ModuleSupport.</param>
        /// <param name="confirmationService">The confirmation service</param>
        /// <param name="preferenceManager">Manages the preferences</param>
        /// <param name="provideFittingSession">Provides fitting session</param>
        /// <param name="verifitConfigurator">The VerifitConfigurator</param>
        /// <param name="verifitSupport">The VerifitSupport</param>
        /// <param name="instrumentSelectionManager">The InstrumentSelectionManager</param>
        /// <param name="stringResolver">Phoenix strings access</param>
        [ImportingConstructor]
        public VerifitLinkVentingAutoselectionModule(
            IModuleSupport moduleSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IVerifitConfigurationFlow> verifitConfigurator,
            Lazy<IVerifitSupport> verifitSupport,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IPhoenixStringResolver> stringResolver) : base(moduleSupport, confirmationService, preferenceManager, provideFittingSession, verifitConfigurator, instrumentSelectionManager)
        {
            // Both are kept here because the base constructor takes neither; the confirmation
            // service used below comes from the base.
            this.verifitSupport = verifitSupport;
            this.stringResolver = stringResolver;
        }

        /// <summary>
        /// Initializes the VerifitLinkVentingAutoselectionModule class.
        /// </summary>
        public override void Initialize()
        {
            // The base registrations run before the ones added below.
            base.Initialize();

            // Both branches use the name DisclaimerImprovedMeasurementAccuracyView and the same
            // view model, so only the view class depends on the toggle.
            if (IsFeatureEnabled(FeatureName.Zentatra))
            {
                this.RegisterViewFactory<DisclaimerImprovedMeasurementAccuracyView, DisclaimerImprovedMeasurementAccuracyViewModel>("DisclaimerImprovedMeasurementAccuracyView", "ModalDialogRegion");
            }
            else
            {
                this.RegisterViewFactory<DisclaimerImprovedMeasurementAccuracyOldView, DisclaimerImprovedMeasurementAccuracyViewModel>("DisclaimerImprovedMeasurementAccuracyView", "ModalDialogRegion");
            }

            // Registered whatever the toggle's state. The initializer is a lambda, so
            // GetNotAccurateSide is evaluated when the factory runs it, not here at Initialize.
            this.RegisterViewFactory<MeasurementMayNotBeAccurateView, MeasurementMayNotBeAccurateViewModel>("MeasurementMayNotBeAccurateView", "ModalDialogRegion", vm => vm.AffectedSides = this.GetNotAccurateSide());
        }

        /// <inheritdoc/>
        protected override bool IsInSimulationMode()
        {
            // Delegates entirely to the Verifit support service, whose Lazy is resolved on the
            // first call.
            return this.verifitSupport.Value.IsInSimulationMode();
        }

        /// <inheritdoc />
        protected override void DisplayMeasurementMayNotBeAccurateDialog()
        {
            // The dialog work is handed to the dispatcher at Normal priority instead of being run
            // inline.
            this.BeginInvoke(
                () =>
                {
                    // The toggle is read inside the queued action, so it is evaluated when the
                    // action runs.
                    if (IsFeatureEnabled(FeatureName.Zentatra))
                    {
                        // The banner key ends in the name of the GetNotAccurateSide result, so
                        // each side value needs its own Line1 string. The link text is given as a
                        // key, while its target is resolved to a string here. WithPrimaryOk gives
                        // the dialog its only command.
                        this.confirmationService.Value.Builder()
                            .WithTitleAndContentKeys(
                                "String.VerifitLinkVentingAutoselection.MeasurementMayNotBeAccurate.Title",
                                "String.VerifitLinkVentingAutoselection.MeasurementMayNotBeAccurate.Message")
                            .WithInlineBanner(
                                Severity.Warning,
                                $"String.VerifitLinkVentingAutoselection.MeasurementMayNotBeAccurate.Line1.{this.GetNotAccurateSide()}")
                            .WithLink(
                                "String.VerifitLinkVentingAutoselection.Hyperlink",
                                this.stringResolver.Value.GetString("String.VerifitLinkVentingAutoselection.Website.Link"))
                            .WithPrimaryOk()
                            .ShowModal();
                        // Returning here keeps the custom MeasurementMayNotBeAccurateView from
                        // being shown as a second dialog.
                        return;
                    }

                    // Display dialog for not actionable case for Link Venting measurement not accurate
                    this.confirmationService.Value.Builder().UseConfirmationView("MeasurementMayNotBeAccurateView").ShowModal();
                }, System.Windows.Threading.DispatcherPriority.Normal);
        }
    }
}
