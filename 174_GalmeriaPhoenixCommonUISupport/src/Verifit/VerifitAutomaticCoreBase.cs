/*
 * Handles two kinds of Verifit events for the active fitting session: gain-adjustment warnings and
 * feedback-limit warnings. A gain warning during an external measurement asks the user, through a
 * dialog chosen by the derived class, whether to resume the automatic adjustment or stop the
 * measurement. Other measurement methods resume at once. A feedback warning records the affected
 * sides in the state manager and then runs an optional callback.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit
{
    /// <summary>
    /// Verifit automatic core base implementation.
    /// </summary>
    public abstract class VerifitAutomaticCoreBase : IVerifitAutomaticCore
    {
        private readonly Lazy<IVerifitStateManager> stateManager;
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        /// <summary>
        /// These two are protected so derived classes can use them to build their dialogs.
        /// </summary>
        protected readonly Lazy<IConfirmationService> ConfirmationService;
        protected readonly Lazy<IQueryFeatureTogglesConfiguration> FeatureTogglesConfiguration;

        /// <summary>
        /// The dependencies are held as Lazy and resolved on first use of Value.
        /// </summary>
        [ImportingConstructor]
        public VerifitAutomaticCoreBase(
            Lazy<IConfirmationService> confirmationService,
            Lazy<IVerifitStateManager> stateManager,
            Lazy<IClfsManager> clfsManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration)
        {
            ConfirmationService = confirmationService;
            this.stateManager = stateManager;
            this.clfsManager = clfsManager;
            this.fittingSupport = fittingSupport;
            FeatureTogglesConfiguration = featureTogglesConfiguration;
        }

        /// <inheritdoc />
        public Action StopMeasurement { get; set; }

        /// <inheritdoc />
        public void OnGainAdjustmentWarningOccurred(AutoFitGainAdjustmentWarningOccurredEvent e, Severity severity = Severity.Warning)
        {
            // Events from any other fitting session are ignored.
            if (e.FittingSessionId != fittingSupport.Value.SessionId)
                return;

            if (stateManager.Value.State.MeasurementMethod != MeasurementMethod.External)
            {
                // For any method other than External, the adjustment resumes without a dialog.
                clfsManager.Value.ResumeAutomaticAdjustment(fittingSupport.Value.SessionId);
                return;
            }

            // Continue resumes the adjustment and is the preferred button. Cancel calls
            // StopMeasurement, and does nothing if that is not set.
            IUICommand[] commands =
            {
                new UICommand(() => clfsManager.Value.ResumeAutomaticAdjustment(fittingSupport.Value.SessionId)) { Id = "Continue", LabelKey = "String.Common.Command.Continue.Label", IsPreferred = true },
                new UICommand(() => StopMeasurement?.Invoke()) { Id = "Cancel", LabelKey = "String.Common.Command.Cancel.Label" }
            };

            // The derived class decides how the warning is shown. It must attach these commands so
            // the user's choice takes effect.
            ShowDialogBasedOnModel(e.GainAdjustmentWarning, severity, commands);
        }

        /// <summary>
        /// Shows the dialog based on the <see cref="GainAdjustmentWarning"/> type.
        /// </summary>
        /// <param name="gainAdjustmentWarning">Warning type to show.</param>
        /// <param name="severity">Severity of the dialog.</param>
        /// <param name="commands">Buttons on the dialog.</param>
        protected abstract void ShowDialogBasedOnModel(GainAdjustmentWarning gainAdjustmentWarning, Severity severity, IUICommand[] commands);

        /// <inheritdoc /> 
        public void OnFeedbackLimitWarning(FeedbackLimitWarningEvent e, Side side, Action onFeedbackCallback = null)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                // The event's sides are recorded together with the side passed in, before the
                // callback runs.
                stateManager.Value.SetSidesWithGainLimitedToFeedback(e.Sides, side);
                onFeedbackCallback?.Invoke();
            }
        }
    }
}
