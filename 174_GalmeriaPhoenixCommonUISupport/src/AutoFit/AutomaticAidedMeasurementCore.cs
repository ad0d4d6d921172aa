/*
 * Aided measurement core for automatic gain adjustment. It passes AdjustAutomatically both as the
 * mode sent with each measurement request and as the mode used to ask the manager which sides may
 * be started. Everything else comes from the base class, including the pinched-tube warning
 * dialog.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using GainAdjustmentMode = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.GainAdjustmentMode;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class AutomaticAidedMeasurementCore : AidedMeasurementCore
    {
        public AutomaticAidedMeasurementCore(Lazy<IAutoFitManager> autoFitManager, Lazy<IAutoFitPreferenceManager> preferenceManager, Lazy<IConfirmationService> confirmationService, Lazy<IAutoFitRemProcedureProvider> remProcedureProvider)
            : base(autoFitManager, preferenceManager, confirmationService, remProcedureProvider)
        {
        }

        protected override GainAdjustmentMode GainAdjustmentMode => GainAdjustmentMode.AdjustAutomatically;

        protected override StrictSide[] CanStartAidedMeasurement(string sessionId)
        {
            // The base class caches this result in Activate and RestoreToDefaults.
            return this.AutoFitManager.Value.CanStartAidedMeasurement(sessionId, GainAdjustmentMode.AdjustAutomatically);
        }
    }
}
