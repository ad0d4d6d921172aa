/*
 * Aided measurement core for manual gain adjustment. It queries the manager with AdjustManually,
 * so the base class sets the manual-measurement-valid preference to true while measuring. It
 * refuses gain adjustment warnings, makes no input level mandatory, and can offer an extra 90
 * level.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using GainAdjustmentMode = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.GainAdjustmentMode;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class ManualAidedMeasurementCore : AidedMeasurementCore
    {
        public ManualAidedMeasurementCore(Lazy<IAutoFitManager> autoFitManager, Lazy<IAutoFitPreferenceManager> preferenceManager, Lazy<IConfirmationService> confirmationService, Lazy<IAutoFitRemProcedureProvider> remProcedureProvider)
            : base(autoFitManager, preferenceManager, confirmationService, remProcedureProvider)
        {
        }

        protected override GainAdjustmentMode GainAdjustmentMode => GainAdjustmentMode.AdjustManually;

        protected override StrictSide[] CanStartAidedMeasurement(string sessionId)
        {
            return AutoFitManager.Value.CanStartAidedMeasurement(sessionId, GainAdjustmentMode.AdjustManually);
        }

        public override void ShowGainAdjustmentWarning(AutoFitGainAdjustmentWarningOccurredEvent e, Severity severity = Severity.Warning)
        {
            // The confirmation dialog in the base class applies only to automatic measurement, so
            // it is blocked here.
            throw new InvalidOperationException("PinchedTube warning is not supported in manual measurement");
        }

        public override int[] GetInputLevels(string sessionId)
        {
            var generatorCapability = AutoFitManager.Value.GetAutoFitCapabilityValue(sessionId, AutoFitCapability.AudiometricSignalGenerator);
            var softInputLevel = this.PreferenceManager.Value.GetSoftInputLevel();
            var loudInputLevel = this.PreferenceManager.Value.GetLoudInputLevel();
            var loudnessCalculatorCapabilities = new List<int> { softInputLevel, 65, loudInputLevel };

            // The 90 level is added only when both conditions hold. Example: soft 50, loud 80,
            // Loudness procedure and a supported generator give [50, 65, 80, 90]; otherwise [50,
            // 65, 80].
            if (RemProcedure == RemProcedure.Loudness && generatorCapability == AutoFitCapabilityValue.Supported)
            {
                loudnessCalculatorCapabilities.Add(90);
            }

            return loudnessCalculatorCapabilities.ToArray();
        }

        public override bool IsInputLevelMandatory(int inputLevel)
        {
            // Overrides the base rule that makes 65 required, so the user may deselect any level.
            return false;
        }
    }
}
