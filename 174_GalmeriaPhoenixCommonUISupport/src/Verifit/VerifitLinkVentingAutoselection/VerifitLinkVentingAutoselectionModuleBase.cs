/*
 * Module base that registers one command to decide which venting dialog, if any, to show for a
 * SupportedVentings value. Nothing is shown in simulation mode or when the Verifit measurement
 * method is not test box. Ventings supported by the old library show nothing. Those supported by
 * the new library show the improved-accuracy disclaimer unless its suppress preference is set. Any
 * other value shows the "may not be accurate" dialog only when an instrument in the current
 * session has open acoustics. Subclasses supply the simulation check and that warning dialog, and
 * can call GetNotAccurateSide to find the sides it concerns.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using System.Windows.Threading;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitLinkVentingAutoselection
{
    public abstract class VerifitLinkVentingAutoselectionModuleBase : Module
    {
        protected readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IVerifitConfigurationFlow> verifitConfigurator;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        /// <summary>
        /// Same path the disclaimer view model writes when its Ok command runs.
        /// </summary>
        private readonly PreferencePath suppressDisclaimerDialogImprovedMeasurementAccuracy = new PreferencePath { Category = "DisclaimerImprovedMeasurementAccuracy", Element = "SuppressDisclaimerDialogImprovedMeasurementAccuracyHcp" };
        protected abstract bool IsInSimulationMode();
        protected abstract void DisplayMeasurementMayNotBeAccurateDialog();

        /// <summary>
        /// Read on each use, so it always follows the current fitting session.
        /// </summary>
        protected string SessionId => provideFittingSession.Value.SessionId;

        public VerifitLinkVentingAutoselectionModuleBase(
            IModuleSupport moduleSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IVerifitConfigurationFlow> verifitConfigurator,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager) : base(moduleSupport)
        {
            this.confirmationService = confirmationService;
            this.preferenceManager = preferenceManager;
            this.provideFittingSession = provideFittingSession;
            this.verifitConfigurator = verifitConfigurator;
            this.instrumentSelectionManager = instrumentSelectionManager;
        }

        public override void Initialize()
        {
            // CanExecute is always true, so all filtering happens inside the execute method.
            RegisterCommand(new PhoenixCommand(ExecuteOpenVerifitLinkVentingAutoselectionDialog, o => true)
            {
                Id = "UpdateStatusOfVerifitLinkVentingAutoselectionDialog",
            });
        }

        private void ExecuteOpenVerifitLinkVentingAutoselectionDialog(object parameter)
        {
            if (IsInSimulationMode()) return;
            if (!IsMeasurementMethodModeTestBox()) return;

            // A null parameter or any value that is not a SupportedVentings is ignored.
            if (!(parameter is SupportedVentings supportedType)) return;

            if (supportedType == SupportedVentings.SupportedByOldLib) return;

            // Returns after the disclaimer so the open-acoustics warning is never shown for the
            // same call.
            if (supportedType == SupportedVentings.SupportedByNewLib)
            {
                DisplayImprovedMeasurementAccuracyDialog();
                return;
            }

            // Reaches here for any other SupportedVentings value; the warning is shown if at least
            // one side's instrument reports open acoustics.
            if (instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(SessionId).Select(InstrumentFeatures.IsAcousticsOpen).Any(x => x))
            {
                DisplayMeasurementMayNotBeAccurateDialog();
            }
        }

        private bool IsMeasurementMethodModeTestBox()
        {
            return verifitConfigurator.Value.CurrentMode == BusinessLogic.MeasurementMethod.TestBox;
        }
        protected Side GetNotAccurateSide()
        {
            // Uses the same open-acoustics test as the execute method and folds the matching sides
            // into one Side value.
            return SideHelper.ToSide(instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(SessionId)
                            .Select(InstrumentFeatures.IsAcousticsOpen)
                            .SidesWhere(x => x));
        }

        private void DisplayImprovedMeasurementAccuracyDialog()
        {
            // The preference is read on every call, so ticking the suppress box takes effect from
            // the next request.
            if (!preferenceManager.Value.GetPreference<bool>(suppressDisclaimerDialogImprovedMeasurementAccuracy))
            {
                // Queued on the dispatcher at Normal priority, so the modal dialog opens after the
                // command handler has returned, not inside it.
                BeginInvoke(() => { confirmationService.Value.Builder()
                    .UseConfirmationView("DisclaimerImprovedMeasurementAccuracyView")
                    .ShowModal(); }, DispatcherPriority.Normal);
            }
        }
    }
}
