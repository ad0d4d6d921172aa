/*
 * Moves a gain map from the current adaptation step toward the end step. CorrectGainWithAMStep
 * reads both steps from the global adaptation settings and returns the copied unit untouched when
 * they match. Otherwise, CalculateStepChange builds a per-step change already legalized against
 * kneepoint levels, scales it by the step distance, floors it and adds it to the map.
 * LegalizeAdaptationGainMap then legalizes the sum with vent compensation and gain limits and
 * writes it back as the copy's "Map".
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    using Phoenix.BusinessLogic.Legalizer;
    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IAdaptationManager), IsSingleton = true)]
    internal class AdaptationManager : IAdaptationManager
    {
        private readonly ILegalizerEngine legalizer;
        private readonly ILegalizerLimits legalizerLimits;
        private readonly IKneepointLevelsProvider kneepointLevelsProvider;
        private readonly ICalculateAmStepChange calculateAmStepChange;
        /// <summary>
        /// One calculation per hearing device type is expected; LegalizeAdaptationGainMap picks the
        /// one matching the current instrument.
        /// </summary>
        private readonly IEnumerable<IVentCompensationCalculation> ventCompensations;

        [ImportingConstructor]
        public AdaptationManager(ILegalizerEngine legalizer, ILegalizerLimits legalizerLimits, IKneepointLevelsProvider kneepointLevelsProvider, ICalculateAmStepChange calculateAmStepChange, IEnumerable<IVentCompensationCalculation> ventCompensations)
        {
            this.legalizer = legalizer;
            this.legalizerLimits = legalizerLimits;
            this.kneepointLevelsProvider = kneepointLevelsProvider;
            this.calculateAmStepChange = calculateAmStepChange;
            this.ventCompensations = ventCompensations;
        }

        /// <summary>
        /// This method will use the corrected gain as baseline and use the calculated adaption step to update the adapted gain.
        /// </summary>
        /// <param name="gainUnit">Input gainUnit</param>
        /// <param name="prescribeContext">Prescribe context</param>
        /// <returns>Updated gainUnit</returns>
        public ProdRegsUnit CorrectGainWithAMStep(ProdRegsUnit gainUnit, IPrescribeContext prescribeContext)
        {
            gainUnit = gainUnit.Copy();
            var fiveDecimal = new DoubleComparer(3);

            var globalSettings = prescribeContext.PrescribeUnit("AdaptationManagerGlobal", PrescriptionProperty.Standard);
            // Casting to int truncates toward zero, so a stored 2.7 is read as step 2.
            var finalStep = (int)ProdRegsUnitValues.DoubleValue(globalSettings, "EndStep");
            var currentStep = (int)ProdRegsUnitValues.DoubleValue(globalSettings, "CurrentStep");

            if (currentStep == finalStep)
            {
                return gainUnit;
            }

            if (fiveDecimal.Equals(currentStep, finalStep))
            {
                return gainUnit;
            }

            // The sign follows the direction between steps; for example, current 1 and end 4 give
            // -3, so the step change is multiplied by -3.
            var step = currentStep - finalStep;
            var stepChange = CalculateStepChange(gainUnit, prescribeContext);
            stepChange = stepChange.Multiply(step);
            // Flooring rounds down, so -2.5 becomes -3 and 2.5 becomes 2.
            stepChange = stepChange.ApplyOperation(System.Math.Floor);
            var gainMapFiltered = gainUnit.MatrixDoubleValue("Map").Add(stepChange);

            // The result is written into gainUnit's own "Map", which is why the method returns
            // gainUnit rather than a new value.
            LegalizeAdaptationGainMap(prescribeContext, gainUnit, gainMapFiltered);

            return gainUnit;
        }

        /// <summary>
        /// Public so a single step of change can be obtained without applying it; the raw AM change
        /// for this side's instrument and program is legalized against the current map and
        /// kneepoint levels.
        /// </summary>
        public double[][] CalculateStepChange(ProdRegsUnit gainUnit, IPrescribeContext prescribeContext)
        {
            var gainMap = gainUnit.MatrixDoubleValue("Map");
            var kpLevels = kneepointLevelsProvider.GetKPLevels(prescribeContext, gainUnit);
            var amStepChange = calculateAmStepChange.GetAMChange(prescribeContext, gainMap, prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side), prescribeContext.ProgramSetup.ProgramId);
            var legalizedAmStepChange = calculateAmStepChange.GetLegalizedStepChange(prescribeContext, amStepChange, gainMap, kpLevels);
            return legalizedAmStepChange;
        }

        private void LegalizeAdaptationGainMap(IPrescribeContext prescribeContext, ProdRegsUnit gainUnit, double[][] gainMap)
        {
            var instrumentId = prescribeContext.SideInstrument().InstrumentKey;
            var kneepointLevels = kneepointLevelsProvider.GetKPLevels(prescribeContext, gainUnit);
            // When the instrument reports no device type, the default HI type is used; Single
            // throws if zero or several calculations match.
            var ventCompensation = ventCompensations.Single(cal => cal.HearingDeviceType == (instrumentId.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI")).Calculate(prescribeContext, kneepointLevels, prescribeContext.ClinicalPatient, prescribeContext.InstrumentSelectionData, prescribeContext.Side);
            var limits = legalizerLimits.CreateLegalizerGainLimits(prescribeContext);
            var adaptationLegalizedGain = legalizer.LegalizeGain(instrumentId, limits, kneepointLevels, gainMap, ventCompensation.LinearCompensation, ventCompensation.NonLinearCompensation);
            // Single throws unless exactly one matrix is named "Map".
            gainUnit.MatrixDouble.Single(md => md.Name == "Map").Value = adaptationLegalizedGain;
        }
    }
}
