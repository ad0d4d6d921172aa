/*
 * Computes vent compensation for one side and writes it into the VentCompensation register unit.
 * PrescribeVentCompensation first obtains the end-step gain unit and derives knee point levels
 * from it. It then selects the one IVentCompensationCalculation whose HearingDeviceType matches
 * the instrument. The calculation shown here handles HIPC.HearingDeviceType.BAHS devices and
 * returns zeros sized by the knee point levels and fitting bands, shared by all three properties
 * of the VentCompensation result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Hipc = Galmeria.Phoenix.HipcConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Selected for instruments whose device type is HIPC.HearingDeviceType.BAHS; the configuration
    /// supplies the fitting center frequencies.
    /// </summary>
    [Export(typeof(IVentCompensationCalculation), IsSingleton = true)]
    class BCVentCompensationCalculation : IVentCompensationCalculation
    {
        private readonly IQueryConstantsModel configuration;
        public string HearingDeviceType => "HIPC.HearingDeviceType.BAHS";

        [ImportingConstructor]
        public BCVentCompensationCalculation(IQueryConstantsModel configuration)
        {
            this.configuration = configuration;
        }

        public IVentCompensation Calculate(IPrescribeContext prescribeContext, double[][] kneePointLevels,
            ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelectionData, StrictSide side)
        {
            // Only kneePointLevels is null-checked; its length sets the row count of the result.
            if (kneePointLevels == null)
            {
                throw new ArgumentNullException(nameof(kneePointLevels));
            }

            var idag = instrumentSelectionData.Value(side);
            var reducableKneepointLevelsDim = kneePointLevels.Length;
            var expectedBands = prescribeContext.FittingCenterFrequencies(configuration, idag.InstrumentKey);

            // The jagged array only supplies the row count; each row becomes a fresh zero array,
            // e.g. 3 knee point levels and 12 bands give 3 rows of 12 zeros.
            double[][] ventCompensation = new double[reducableKneepointLevelsDim][]
                .Select(inputLevel => Enumerable.Repeat(0.0, expectedBands.Length).ToArray())
                .ToArray();

            // All three properties reference the same array, so writing into one changes the
            // others.
            return new VentCompensation()
            {
                FullCompensation = ventCompensation,
                LinearCompensation = ventCompensation,
                NonLinearCompensation = ventCompensation
            };
        }
    }

    /// <summary>
    /// Holds the three compensation matrices; the setters are internal, so only this assembly fills
    /// them.
    /// </summary>
    public class VentCompensation : IVentCompensation
    {
        public double[][] FullCompensation { get; internal set; }
        public double[][] LinearCompensation { get; internal set; }
        public double[][] NonLinearCompensation { get; internal set; }
    }

    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    class PrescribeVentCompensation : IPrescribeUnit
    {
        private readonly IKneepointLevelsProvider kneepointLevelsProvider;
        private readonly IEnumerable<IVentCompensationCalculation> ventCompensations;
        /// <summary>
        /// This is the gain unit injected under the "EndStepGain" instance name; its output feeds
        /// the knee point levels.
        /// </summary>
        private readonly IPrescribeUnit gainPrescribeUnit;

        [ImportingConstructor]
        public PrescribeVentCompensation(IEnumerable<IVentCompensationCalculation> ventCompensations,
            IKneepointLevelsProvider kneepointLevelsProvider,
            [Instance("EndStepGain")] IPrescribeUnit gainPrescribeUnit)
        {
            this.ventCompensations = ventCompensations;
            this.kneepointLevelsProvider = kneepointLevelsProvider;
            this.gainPrescribeUnit = gainPrescribeUnit;
        }

        public string ProdRegsUnitName => "VentCompensation";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            Hipc instrumentId = prescribeContext.SideInstrument().InstrumentKey;
            // The gain unit must be obtained first because the knee point levels are derived from
            // it.
            var gainUnit = prescribeContext.GetOrPrescribe(gainPrescribeUnit);
            
            double[][] kneePointLevels = kneepointLevelsProvider.GetKPLevels(prescribeContext, gainUnit);
            // A null device type counts as HIPC.HearingDeviceType.HI; Single throws if no
            // calculation matches or if more than one does.
            var correctVentCompensation = ventCompensations.Single(cal => cal.HearingDeviceType == (instrumentId.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI"));
            var ventCompensation = correctVentCompensation.Calculate(prescribeContext, kneePointLevels, prescribeContext.ClinicalPatient, prescribeContext.InstrumentSelectionData, prescribeContext.Side);

            // Full, AppliedLinear and AppliedNonLinear receive the three compensation matrices
            // from the chosen calculation.
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["Full", false] = ventCompensation.FullCompensation,
                ["AppliedLinear", false] = ventCompensation.LinearCompensation,
                ["AppliedNonLinear", false] = ventCompensation.NonLinearCompensation
            }.ToProdRegsUnit();
        }
    }
}
