/*
 * Builds two per-frequency real-ear spectra for the side being prescribed by collecting patient
 * and instrument data from a prescribe context and passing it to the injected real-ear engine.
 * Each path resolves the side's instrument, the patient's real-ear data for that side, the age in
 * months and the rationale name of program P1, and asks the engine for a curve. It then resamples
 * that curve onto the fitting center frequencies that the constants model gives for the instrument
 * key. The context-only GetCorrectedRECDD overload forwards to the explicit overload, while
 * GetREUGD gathers its inputs inline and passes no gender. The class is a singleton and keeps no
 * per-call state beyond its two injected dependencies.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IGeneralScopeRealEarDataProvider), IsSingleton = true)]
    internal class GeneralScopeRealEarDataProvider : IGeneralScopeRealEarDataProvider
    {
        private readonly IQueryConstantsModel constantsModel;
        private readonly IRealEarEngine realEarEngine;

        [ImportingConstructor]
        public GeneralScopeRealEarDataProvider(IQueryConstantsModel constantsModel,IRealEarEngine realEarEngine)
        {
            this.constantsModel = constantsModel;
            this.realEarEngine = realEarEngine;
        }

        /// <summary>
        /// Lets callers that hold only a context reach the same computation as callers that supply
        /// patient, instrument and side themselves.
        /// </summary>
        public Spectrum GetCorrectedRECDD(IPrescribeContext prescribeContext)
        {
            ClinicalPatientData clinicalPatient = prescribeContext.ClinicalPatient;
            InstrumentSelectionData instrument = prescribeContext.SideInstrument();
            StrictSide side = prescribeContext.Side;
            return GetCorrectedRECDD(clinicalPatient, instrument, prescribeContext, side);
        }

        public Spectrum GetCorrectedRECDD(ClinicalPatientData clientData, InstrumentSelectionData instrument, IPrescribeContext prescribeContext, StrictSide side)
        {
            // The rationale comes from program P1 whatever program the context describes, so every
            // program on a side gets the same corrected curve.
            string rationaleName = instrument.Programs[ProgramId.P1].RationaleName;
            HipcConfiguration instrumentKey = instrument.InstrumentKey;
            RealEarData realEarData = clientData.GetRealEarData(side);
            int ageInMonths = clientData.AgeInMonths;
            GenderId gender = clientData.Gender;
            // Target frequencies depend on the instrument key, and ToFrequencies maps the engine's
            // curve onto them.
            double[] fittingCenterFrequencies = prescribeContext.FittingCenterFrequencies(constantsModel, instrumentKey);

            Spectrum spectrum = realEarEngine.GetCorrectedRECDD(
                 instrumentKey, realEarData, ageInMonths, gender, rationaleName)
                .ToFrequencies(fittingCenterFrequencies);
            return spectrum;
        }

        public Spectrum GetREUGD(IPrescribeContext prescribeContext)
        {
            ClinicalPatientData clientData = prescribeContext.ClinicalPatient;
            InstrumentSelectionData instrument = prescribeContext.SideInstrument();
            string rationaleName = instrument.Programs[ProgramId.P1].RationaleName;
            HipcConfiguration instrumentKey = instrument.InstrumentKey;
            RealEarData realEarData = clientData.GetRealEarData(prescribeContext.Side);
            int ageInMonths = clientData.AgeInMonths;
            double[] fittingCenterFrequencies = prescribeContext.FittingCenterFrequencies(constantsModel, instrumentKey);


            // Unlike the corrected curve, no gender is passed to the engine here, and the side
            // comes straight from the context.
            Spectrum spectrum = realEarEngine.GetREUGD(
                instrumentKey, realEarData, ageInMonths, rationaleName)
                .ToFrequencies(fittingCenterFrequencies);
            return spectrum;
        }
    }
}
