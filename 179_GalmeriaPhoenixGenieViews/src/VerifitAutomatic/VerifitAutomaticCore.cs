/*
 * Shows the confirmation dialog for a gain adjustment warning, picking its title and text by the
 * Zentatra feature toggle and by the warning kind. The singleton core overrides
 * ShowDialogBasedOnModel from VerifitAutomaticCoreBase, and each branch builds one modal through
 * the confirmation service's builder and ends in ShowModal. Every branch passes the given severity
 * and commands through unchanged, so only the texts and the banner differ between branches.
 */
namespace Galmeria.Phoenix.GenieViews.VerifitAutomatic
{
    using System;

    using JetBrains.Annotations;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.AutoFit;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.Verifit;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// The VerifitAutomaticCore class
    /// </summary>
    [Export(typeof(IVerifitAutomaticCore), IsSingleton = true)]
    [UsedImplicitly]
    public class VerifitAutomaticCore : VerifitAutomaticCoreBase
    {
        /// <summary>
        /// Initializes a new instance of the VerifitAutomaticCore class.
        /// </summary>
        /// <param name="confirmationService">ConfirmationService</param>
        /// <param name="stateManager">StateManager</param>
        /// <param name="clfsManager">The clfs manager</param>
        /// <param name="fittingSupport">The fitting support</param>
        /// <param name="featureTogglesConfiguration">Query the state of a feature toggle</param>
        [ImportingConstructor]
        public VerifitAutomaticCore(
            Lazy<IConfirmationService> confirmationService,
            Lazy<IVerifitStateManager> stateManager,
            Lazy<IClfsManager> clfsManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration) : base(confirmationService, stateManager, clfsManager, fittingSupport, featureTogglesConfiguration)
        {

        }

        /// <inheritdoc />
        protected override void ShowDialogBasedOnModel(GainAdjustmentWarning gainAdjustmentWarning, Severity severity, IUICommand[] commands)
        {
            // The toggle is queried on each call rather than stored at construction, and the Lazy
            // confirmation service is resolved on first use.
            if (FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.Zentatra))
            {
                // Under the toggle only PinchedTube has its own keys; every other warning value
                // falls through to the high-frequency high-gain text.
                if (gainAdjustmentWarning == GainAdjustmentWarning.PinchedTube)
                {
                    // Title and content are passed as lambdas, so the GetString lookups run only
                    // when the builder invokes them.
                    this.ConfirmationService.Value.Builder()
                        .WithTitleAndContent(() => "String.Verifit.Confirmation.PinchedTube.Title".GetString(),
                            () => "String.Verifit.Confirmation.PinchedTube.Message".GetString())
                        .WithSeverity(severity)
                        .WithCommands(commands)
                        .ShowModal();
                }
                else
                {
                    // With the toggle on, the message is split between the content and an info
                    // banner at the bottom, using the ".Zentatra.1" and ".Zentatra.2" keys.
                    this.ConfirmationService.Value.Builder()
                        .WithTitleAndContent(() => "String.Verifit.Confirmation.HighFrequencyHighGainAdjustment.Title".GetString(),
                            () => "String.Verifit.Confirmation.HighFrequencyHighGainAdjustment.Message.Zentatra.1".GetString())
                        .WithSeverity(severity)
                        .WithBottomInlineBanner(Severity.Info, "String.Verifit.Confirmation.HighFrequencyHighGainAdjustment.Message.Zentatra.2")
                        .WithCommands(commands)
                        .ShowModal();
                }
            }
            else
            {
                // Without the toggle the keys come from the enum name, e.g. PinchedTube gives
                // String.Verifit.Confirmation.PinchedTube.Title and .Message. Each warning value
                // therefore needs its own pair of string keys.
                this.ConfirmationService.Value.Builder()
                    .WithTitleAndContent(() => $"String.Verifit.Confirmation.{gainAdjustmentWarning}.Title".GetString(),
                        () => $"String.Verifit.Confirmation.{gainAdjustmentWarning}.Message".GetString())
                    .WithSeverity(severity)
                    .WithCommands(commands)
                    .ShowModal();

            }
        }

    }
}
