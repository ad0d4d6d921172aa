/*
 * Holds the inputs for prescribing one side of a fitting and remembers results, so each prescribe
 * unit runs at most once per context. A unit asks for another unit's result through PrescribeUnit.
 * That call finds the unit by name and pediatric flag in GetUnit, then goes through
 * GetOrPrescribe, which calls the unit's Prescribe with this context and stores the result under
 * that unit instance. Center frequencies, kneepoint levels, corrected RECD and REUG are fetched on
 * first request and kept in fields. Nothing clears these fields or the unit cache, so every result
 * reflects the inputs given at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Caches prescribeunits
    /// </summary>
    class PrescribeContext : IPrescribeContext
    {
        /// <summary>
        /// Each of these stays null until its matching method first runs, then keeps that first
        /// result for the life of the context.
        /// </summary>
        private double[] fittingCenterFrequencies;
        private double[][] kneepointsConstant;
        private Spectrum correctedRecdd;
        private Spectrum reug;

        /// <summary>
        /// Maps a unit instance to the result of its first Prescribe call; lookups use the default
        /// equality comparer of the unit type.
        /// </summary>
        private readonly Dictionary<IPrescribeUnit, ProdRegsUnit> cache = new Dictionary<IPrescribeUnit, ProdRegsUnit>();
        public PrescribeContext(ClinicalPatientData clientData, StrictSide side,
            Sideable<InstrumentSelectionData> instrumentSelectionData, PreferenceData preferenceData,
            AdaptationStep adaptationStep =  AdaptationStep.Fine, 
            ProgramSetup programSetup = null, // Must have for most instruments
            PrescriptionExternalInfo externalInfo = null,
            IEnumerable<IPrescribeUnit> unitInstances = null, // Must have
            IEnumerable<UnitSpec> unitSpecs = null // Highly recommended
            )
        {
            ClinicalPatient = clientData;
            Side = side;
            InstrumentSelectionData = instrumentSelectionData;
            ProgramSetup = programSetup;
            PrescriptionExternalInfo = externalInfo;
            AdaptationStep = adaptationStep;
            PreferenceData = preferenceData;
            PrescribeUnits = unitInstances;
            // ToDictionary throws on two specs with the same Name. A null unitSpecs leaves
            // UnitSpecs null, so a unit that indexes it, such as PrescribeVolumeControl, then
            // fails.
            UnitSpecs = unitSpecs?.ToDictionary(k => k.Name);
        }

        IEnumerable<IPrescribeUnit> PrescribeUnits { get;  }
        public IReadOnlyDictionary<string, UnitSpec> UnitSpecs { get; }
        
        public ClinicalPatientData ClinicalPatient { get; }
        public StrictSide Side { get; }
        public Sideable<InstrumentSelectionData> InstrumentSelectionData { get; }
        public ProgramSetup ProgramSetup { get; }
        public PrescriptionExternalInfo PrescriptionExternalInfo { get; }
        public AdaptationStep AdaptationStep { get; }
        public PreferenceData PreferenceData { get; }

        public ProdRegsUnit GetOrPrescribe(IPrescribeUnit prescribeUnit)
        {
            ProdRegsUnit prescribedUnit;
            // A cache hit returns the stored result itself, not a Copy, unlike the lazily fetched
            // constants below.
            if (cache.TryGetValue(prescribeUnit, out prescribedUnit))
            {
                return prescribedUnit;
            }
            
            // Prescribe receives this context, so it may request and cache other units, for
            // example Gain, before its own result is stored.
            prescribedUnit = prescribeUnit.Prescribe(this);
            cache.Add(prescribeUnit, prescribedUnit);
            return prescribedUnit;
        }

        public ProdRegsUnit PrescribeUnit(string unitName, PrescriptionProperty prescriptionProperty)
        {
            var unit = GetUnit(unitName, prescriptionProperty);
            return unit != null ? GetOrPrescribe(unit) : null;
        }

        /// <summary>
        /// Exactly one unit must match the name in the chosen group, or Single throws
        /// InvalidOperationException. Pediatric requests search only IPediatricPrescribeUnit
        /// implementations, and every other property value searches only the rest. A null
        /// unitInstances makes this throw as well.
        /// </summary>
        public IPrescribeUnit GetUnit(string name, PrescriptionProperty prescriptionProperty)
        {
            if (prescriptionProperty == PrescriptionProperty.Pediatric)
            {
                return PrescribeUnits.Single(pb => pb.ProdRegsUnitName == name  && pb is IPediatricPrescribeUnit);
            }
            return PrescribeUnits.Single(pb => pb.ProdRegsUnitName == name && !(pb is IPediatricPrescribeUnit));
        }

        public double[] FittingCenterFrequencies(Syrora.MpConfig.IQueryConstantsModel constantsModel, HipcConfiguration hipcConfiguration)
        {
            // Only the first call's constantsModel and hipcConfiguration are used; later calls
            // return the cached array whatever arguments they pass.
            if (fittingCenterFrequencies == null)
            {
                fittingCenterFrequencies = constantsModel.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies",
                    hipcConfiguration.ToHearingDeviceConfiguration());
            }

            return fittingCenterFrequencies.Copy();
        }

        public double[][] KneepointsConstant(Syrora.MpConfig.IQueryConstantsModel constantsModel, HipcConfiguration hipcConfiguration)
        {
            if (kneepointsConstant == null)
            {
                // Both candidate constant names are handed over in this order. As with the
                // frequencies, only the first call's arguments matter.
                kneepointsConstant = constantsModel.GetFirstExistingConstant<double[][]>(hipcConfiguration,
                    "CCP.PR_KPLevels",
                    "FSPlatform.PR_KPLevels");
            }
            return kneepointsConstant.Copy();
        }

        public Spectrum CorrectedRecdd(IRealEarEngine realEarEngine)
        {
            if (correctedRecdd == null)
            {
                // ProgramSetup is dereferenced here, so a context built with the default null
                // ProgramSetup fails on this call.
                correctedRecdd = realEarEngine.GetCorrectedRECDD(InstrumentSelectionData.Value(Side).InstrumentKey, ClinicalPatient.GetRealEarData(Side), 
                    ClinicalPatient.AgeInMonths, ClinicalPatient.Gender, ProgramSetup.RationaleName);
            }
            return correctedRecdd.Copy();
        }

        public Spectrum Reug(IRealEarEngine realEarEngine, string rationaleName = "")
        {
            if (reug == null)
            {
                // A null or empty rationaleName falls back to the program's rationale. The
                // argument only matters on the first call, because later calls return the cached
                // REUG even if they pass a different rationale.
                var rationale = string.IsNullOrEmpty(rationaleName) ? ProgramSetup.RationaleName : rationaleName;
                reug = realEarEngine.GetREUG(InstrumentSelectionData.Value(Side).InstrumentKey, ClinicalPatient.GetRealEarData(Side), 
                    ClinicalPatient.AgeInMonths,
                    rationale);
            }

            return reug.Copy();
        }
    }
}
