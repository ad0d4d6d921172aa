/*
 * Converts RECD spectra for the Real Ear calculator, which is exported as the single
 * IRealEarCalculator. Two overrides move a RECD between an own mould and a foam plug by applying
 * the tubing correction and the mould-to-foam-plug correction with opposite signs. The third moves
 * a measured RECD onto the foam plug coupler setup by using the difference of two predicted RECDs.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    [Export(typeof(IRealEarCalculator), IsSingleton = true)]
    public class RealEarCalculator : RealEarCalculatorBase
    {
        [ImportingConstructor]
        public RealEarCalculator(
            IQueryConstantsModel configuration,
            IQueryRealEarConstants queryRealEarConstants,
            INativeRationaleApi nativeRationaleApi,
            [Instance(IsOptional = true)] ILogging<RealEarCalculator> logging = null)
            : base(configuration, queryRealEarConstants, nativeRationaleApi, logging)
        {
        }
    
        protected override Spectrum ITEOwnMouldToITEFoamPlug(HipcConfiguration hipcConfiguration, Spectrum recd, AcousticOption[] acousticOptions)
        {
            // Without a configuration no correction is made, and the input spectrum is returned
            // rather than a copy.
            if (hipcConfiguration == null) return recd;

            var newRecd = recd.Copy();
            var tubingCorrection = GetTubingCorrection(acousticOptions);
            var mouldToFoamPlugCorrection = GetMouldToFoamPlugCorrection(acousticOptions, hipcConfiguration);
            newRecd.Subtract(tubingCorrection);
            newRecd.Add(mouldToFoamPlugCorrection);
            return newRecd;
        }

        protected override Spectrum ITEFoamPlugToITEOwnMould(HipcConfiguration hipcConfiguration, Spectrum recd, AcousticOption[] acousticOptions)
        {
            if (hipcConfiguration == null) return recd;

            var newRecd = recd.Copy();
            var tubingCorrection = GetTubingCorrection(acousticOptions);
            var mouldToFoamPlugCorrection = GetMouldToFoamPlugCorrection(acousticOptions, hipcConfiguration);
            // This reverses the foam-plug conversion: the tubing correction is added back and the
            // mould-to-foam-plug correction is taken out.
            newRecd.Add(tubingCorrection);
            newRecd.Subtract(mouldToFoamPlugCorrection);
            return newRecd;
        }

        protected override Spectrum TransformToStandardMeasurementSetup(HipcConfiguration hipcConfiguration, Spectrum recdMeasured, int ageInMonths, GenderId gender, string rationaleName, RECDMeasurementSetup measurementSetup, AcousticOption[] measurementAcoustics)
        {
            // A measurement taken on the foam plug coupler is already in the standard setup.
            if (measurementSetup == RECDMeasurementSetup.FoamPlugCoupler) return recdMeasured;

            var newRecd = recdMeasured.Copy();
            // The two predictions differ only in setup, so their difference stands for the effect
            // of the setup.
            var predictedRecdMeasurement = GetPredictedRECD(hipcConfiguration, ageInMonths, gender, rationaleName, measurementSetup, measurementAcoustics);
            var predictedRecdAtFoamPlugCoupler = GetPredictedRECD(hipcConfiguration, ageInMonths, gender, rationaleName, RECDMeasurementSetup.FoamPlugCoupler, measurementAcoustics);
            // For example, a measured value of 12, a foam plug prediction of 9 and a setup
            // prediction of 10 give 12 + 9 - 10 = 11.
            newRecd.Add(predictedRecdAtFoamPlugCoupler);
            newRecd.Subtract(predictedRecdMeasurement);
            return newRecd;
        }
    }
}
