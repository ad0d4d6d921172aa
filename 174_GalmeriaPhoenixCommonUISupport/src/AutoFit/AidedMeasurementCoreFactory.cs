/*
 * Builds the aided measurement core that matches a gain adjustment mode. The factory is exported
 * once as a singleton. Each Create call returns a new core that shares the same lazily resolved
 * manager, preference, confirmation and REM procedure services. Create also attaches the session
 * start action, which the core needs before any measurement starts.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IAidedMesurementCoreFactory), IsSingleton = true)]
    public class AidedMeasurementCoreFactory : IAidedMesurementCoreFactory
    {
        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;

        [ImportingConstructor]
        public AidedMeasurementCoreFactory(Lazy<IAutoFitManager> autoFitManager, Lazy<IAutoFitPreferenceManager> preferenceManager, Lazy<IConfirmationService> confirmationService, Lazy<IAutoFitRemProcedureProvider> remProcedureProvider)
        {
            this.autoFitManager = autoFitManager;
            this.preferenceManager = preferenceManager;
            this.confirmationService = confirmationService;
            this.remProcedureProvider = remProcedureProvider;
        }

        public AidedMeasurementCore Create(GainAdjustmentMode adjustmentMode, Action startMeasurementAction)
        {
            // Rejected here because StartAidedMeasurement calls the action without checking it,
            // which would otherwise fail only when a measurement is started.
            if (startMeasurementAction == null)
            {
                throw new ArgumentException("Missing action responsible for starting clean measurement session.");
            }

            AidedMeasurementCore core;

            // Only AdjustAutomatically selects the automatic core; every other mode value falls
            // through to the manual core.
            if (adjustmentMode == GainAdjustmentMode.AdjustAutomatically)
            {
                core = new AutomaticAidedMeasurementCore(autoFitManager, preferenceManager, confirmationService, remProcedureProvider);
            }
            else
            {
                core = new ManualAidedMeasurementCore(autoFitManager, preferenceManager, confirmationService, remProcedureProvider);
            }

            // Set after construction through the internal setter; the core's constructor does not
            // take it.
            core.StartMeasurementSessionAction = startMeasurementAction;

            return core;
        }
    }
}
