/*
 * Computes the volume-control min and max limits for one side. It combines the Gain unit's soft
 * gain, the legalizer's maximum gain, kneepoint levels and a vent compensation chosen by
 * hearing-device type. Gain, and VolumeControlGlobal when no external value is supplied, are
 * requested through the context, so they are prescribed or taken from its cache first. The
 * calculator reduces these inputs to "Min" and "Max" steps. Those steps are written into a new
 * VolumeControl unit built from its UnitSpec.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof (IPrescribeUnit), IsSingleton = true)]
    class PrescribeVolumeControl : IPrescribeUnit
    {
        private readonly IVolumeControlLimitCalculator volumeControlLimitCalculator;
        private readonly ILegalizerLimits legalizerLimits;
        private readonly IEnumerable<IVentCompensationCalculation> ventCompensations;
        private readonly IKneepointLevelsProvider kneepointLevelsProvider;

        [ImportingConstructor]
        public PrescribeVolumeControl(IKneepointLevelsProvider kneepointLevelsProvider,
                                   IVolumeControlLimitCalculator volumeControlLimitCalculator,
                                   ILegalizerLimits legalizerLimits,
                                   IEnumerable<IVentCompensationCalculation> ventCompensations)
        {
            this.volumeControlLimitCalculator = volumeControlLimitCalculator;
            this.legalizerLimits = legalizerLimits;
            this.ventCompensations = ventCompensations;
            this.kneepointLevelsProvider = kneepointLevelsProvider;
        }

        /// <summary>
        /// GetUnit matches on this name, and it is also the key into UnitSpecs when the result unit
        /// is built.
        /// </summary>
        public string ProdRegsUnitName
        {
            get { return "VolumeControl"; }
        }

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var instrumentSelectionData = prescribeContext.SideInstrument();
            var instrumentKey = instrumentSelectionData.InstrumentKey;

            // Requesting Gain through the context prescribes it first if it is not cached yet, so
            // this unit depends on Gain being available as a standard unit.
            var gainPrescribedStep = GetGainUnitPrescribedStep(prescribeContext);

            // Only the first row of the Gain unit's Map matrix is used as the soft gain vector.
            var softGain = gainPrescribedStep.MatrixDoubleValue("Map")[0];
            // An externally supplied VolumeControlGlobal wins. The VolumeControlGlobal unit is
            // prescribed only when the external info or its value is null.
            var volumeControlLimitsGlobal = prescribeContext.PrescriptionExternalInfo?.VolumeControlGlobal ??
                                           CreateVolumeControlLimitsGlobal(prescribeContext.PrescribeUnit("VolumeControlGlobal", PrescriptionProperty.Standard));
            var legalizerGainLimits = legalizerLimits.CreateLegalizerGainLimits(prescribeContext);

            var kneepointLevels = kneepointLevelsProvider.GetKPLevels(prescribeContext, gainPrescribedStep);
 
            // Exactly one vent compensation calculation must be registered for the device type, or
            // Single throws. An instrument key without a device type is treated as the HI type.
            var ventCompensation = ventCompensations
                .Single(cal => cal.HearingDeviceType == (instrumentKey.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI"))
                .Calculate(prescribeContext, kneepointLevels,
                    prescribeContext.ClinicalPatient,
                    prescribeContext.InstrumentSelectionData,
                    prescribeContext.Side);

            // Only element 0 of each vent compensation is used, matching the single soft gain row
            // taken above.
            var limitsArguments = new VolumeControlLimitsArguments
            {
                HipcConfiguration = instrumentKey,
                SoftGain = softGain,
                MaxGainLimit = legalizerGainLimits.MaximumGain,
                LinearVentCompensation = ventCompensation.LinearCompensation[0],
                NonLinearVentCompensation = ventCompensation.NonLinearCompensation[0]
            };
            var limits = volumeControlLimitCalculator.GetReserveGainLimits(limitsArguments, volumeControlLimitsGlobal);

            // UnitSpecs must contain a "VolumeControl" spec, or the indexer throws. The local and
            // global limit properties receive the same Min and Max values.
            var volumeControlUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["VolumeControlMinLimitLocal", false] = limits["Min"],
                ["VolumeControlMaxLimitLocal", false] = limits["Max"],
                ["VolumeControlMinLimitGlobal", false] = limits["Min"],
                ["VolumeControlMaxLimitGlobal", false] = limits["Max"],
            };

            return volumeControlUnit.ToProdRegsUnit();
        }

        /// <summary>
        /// Missing HCP limits default to double.MaxValue and double.MinValue, so the calculator's
        /// later Math.Min and Math.Max clamps leave the computed limits unchanged. A property name
        /// that appears twice makes SingleOrDefault throw. A missing ReserveGain passes null on,
        /// and the calculator rejects null as an unknown reserve gain.
        /// </summary>
        private static VolumeControlGlobal CreateVolumeControlLimitsGlobal(ProdRegsUnit volumeControlUnit)
        {
            return new VolumeControlGlobal(volumeControlUnit.StringValue?.SingleOrDefault(v => v.Name == "ReserveGain")?.Value,
                volumeControlUnit.StringValue?.SingleOrDefault(v => v.Name == "Type")?.Value,
                volumeControlUnit.DoubleValue?.SingleOrDefault(v => v.Name == "VolumeControlMaxLimitHCP")?.Value ?? double.MaxValue,
                volumeControlUnit.DoubleValue?.SingleOrDefault(v => v.Name == "VolumeControlMinLimitHCP")?.Value ?? double.MinValue);
        }
        
        /// <summary>
        /// Repackages the Gain unit's value lists into a GainUnitPrescribedStep, which supplies the
        /// Map matrix and is passed to the kneepoint provider.
        /// </summary>
        private GainUnitPrescribedStep GetGainUnitPrescribedStep(IPrescribeContext prescribeContext)
        {
            var unit = prescribeContext.PrescribeUnit("Gain", PrescriptionProperty.Standard);
            return new GainUnitPrescribedStep
            {
                DoubleValue = unit.DoubleValue,
                MatrixDouble = unit.MatrixDouble,
                VectorDouble = unit.VectorDouble,
                StringValue = unit.StringValue,
                Name = unit.Name
            };
        }
    }
}
