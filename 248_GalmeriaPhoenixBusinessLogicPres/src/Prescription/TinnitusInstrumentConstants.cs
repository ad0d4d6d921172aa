/*
 * Supplies per-instrument frequency grids and corrections for tinnitus prescription, reading them
 * from the prescribe context and the constants model for the selected instrument's key. Each
 * getter computes its array on the first call and keeps it for the life of the instance. Later
 * calls return that same array object, so a caller that modifies a returned array changes what
 * later calls see. At construction, the number of fitting center frequencies decides which
 * band-dependent delta-G table is used.
 */
using Syrora.MpConfig;
using System;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    internal class TinnitusInstrumentConstants : ITinnitusInstrumentsConstantsForPrescription
    {
        #region private fields

        private readonly IPrescribeContext prescribeContext;
        private readonly IQueryConstantsModel constants;
        private readonly InstrumentSelectionData instrument;
        private readonly IFittingBandDependentConstants fittingBandDependentConstants;
        private double[] standardFrequencies;

        #endregion

        #region constructor

        public TinnitusInstrumentConstants(IPrescribeContext prescribeContext, InstrumentSelectionData instrument,
            IQueryConstantsModel constants)
        {
            this.prescribeContext = prescribeContext;
            this.constants = constants;
            this.instrument = instrument;
            // Only 16 or 24 fitting center frequencies are accepted; any other count makes the
            // constructor throw ArgumentOutOfRangeException.
            var count = prescribeContext.FittingCenterFrequencies(constants, instrument.InstrumentKey).Length;
            this.fittingBandDependentConstants = this.GetFittingBandDependentConstants(count);
        }
        
        #endregion

        #region public methods

        public double[] GetStandardFrequencies()
        {
            // Stores whatever AudiologicalConstants.StandardSpecificationFrequencies returns on
            // the first call and serves that same array afterwards.
            return standardFrequencies ?? (standardFrequencies = AudiologicalConstants.StandardSpecificationFrequencies);
        }

        #endregion

        #region private helpers

        /// <summary>
        /// Multiplies each frequency by the configured factor and converts the product to dB.
        /// Example: with a factor of 0.25, 1000 Hz gives 10·log10(250), about 24.0 dB.
        /// </summary>
        private double[] GetBandwidthCorrection(double[] frequencies)
        {
            var bw3Factor = constants.GetConstant<double>(ConfigNames.Bw3FactorKey, instrument.InstrumentKey.ToHearingDeviceConfiguration());
            return frequencies.Map(x => 10.0 * Math.Log10(x * bw3Factor));
        }

        #endregion

        #region ITinnitusInstrumentsConstantsForPrescription Members
        
        private double[] fitBandwidthCorrection;
        private double[] stdBandwidthCorrection;
        public double[] GetFitBandwidthCorrection()
        {
            // The fit and standard corrections are cached separately because they are built from
            // different frequency grids.
            return fitBandwidthCorrection ?? (fitBandwidthCorrection = this.GetBandwidthCorrection(this.GetFitFrequencies()));
        }

        public double[] GetStandardBandwidthCorrection()
        {
            return stdBandwidthCorrection ?? (stdBandwidthCorrection = this.GetBandwidthCorrection(this.GetStandardFrequencies()));
        }

        private double[] fitFrequencies;
        public double[] GetFitFrequencies()
        {
            return fitFrequencies ?? (fitFrequencies = prescribeContext.FittingCenterFrequencies(constants, instrument.InstrumentKey));
        }

        private double[] fitCrossoverFrequencies;
        public double[] GetFitCrossoverFrequencies()
        {
            // The crossover borders are read from configuration, not derived from the fit
            // frequencies.
            return fitCrossoverFrequencies ?? (fitCrossoverFrequencies = constants.GetConstant<double[]>(ConfigNames.FitCrossOverFreqKey, instrument.InstrumentKey.ToHearingDeviceConfiguration()));
        }

        private double[] aWeighting;
        public double[] GetAWeighting()
        {
            return aWeighting ?? (aWeighting = this.constants.GetConstant<double[]>(ConfigNames.AWeightingKey, instrument.InstrumentKey.ToHearingDeviceConfiguration()));
        }

        /// <summary>
        /// Not cached here; the band-dependent class builds a new array on every call.
        /// </summary>
        public double[] GetDeltaGTinnitus()
        {
            return this.fittingBandDependentConstants.GetDeltaGTinnitus();
        }
        
        private IFittingBandDependentConstants GetFittingBandDependentConstants(int numberOfFittingBands)
        {
            switch (numberOfFittingBands)
            {
                case 16:
                    return new FittingBandDependentConstants16();
                case 24:
                    return new FittingBandDependentConstants24();
                default:
                    throw new ArgumentOutOfRangeException(nameof(numberOfFittingBands),
                        numberOfFittingBands,
                        "Could Not find Fitting Band Dependent Constants for the number of fitting frequencies.");
            }
        }
        #endregion
    }
}
