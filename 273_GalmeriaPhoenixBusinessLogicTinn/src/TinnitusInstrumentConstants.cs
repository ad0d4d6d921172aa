/*
 * Supplies per-instrument constants for the tinnitus calculation. Each one is read from the
 * constants model, keyed by the instrument's hearing-device configuration. The constructor reads
 * the fit frequency array only to count its entries, and picks the fitting-band table from that
 * count. The other arrays are fetched on first request and kept in fields. Later calls therefore
 * return the same array instance, and a caller that changes its contents changes what every later
 * caller sees.
 */
using System;

using Syrora.MpConfig;

using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    internal class TinnitusInstrumentConstants
    {
        private readonly IQueryConstantsModel constants;
        private readonly InstrumentSelectionData instrument;
        private readonly IFittingBandDependentConstants fittingBandDependentConstants;

        /// <summary>
        /// The lazily filled caches below use null to mean that nothing has been fetched or
        /// computed yet.
        /// </summary>
        private double[] standardFrequencies;
        private double[] stdBandwidthCorrection;

        private double[] fitFrequencies;
        private double[] fitCrossoverFrequencies;

        private double[] aWeighting;

        public TinnitusInstrumentConstants(InstrumentSelectionData instrument, IQueryConstantsModel constants)
        {
            this.constants = constants;
            this.instrument = instrument;

            // Only the length is used here. A count of 16 or 24 selects a delta-G table, and any
            // other count makes the constructor throw. GetFitFrequencies fetches this array again
            // on its own first call.
            int numberOfFrequencies = constants.GetConstant<double[]>(ConfigNames.FitFreqKey, instrument.InstrumentKey.ToHearingDeviceConfiguration()).Length;

            this.fittingBandDependentConstants = this.GetFittingBandDependentConstants(numberOfFrequencies);
        }

        /// <summary>
        /// Gets the standard frequencies used as base for the tinnitus sounds.
        /// </summary>
        /// <returns></returns>
        public double[] GetStandardFrequencies()
        {
            if (this.standardFrequencies == null)
            {
                this.standardFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
            }

            return this.standardFrequencies;
        }

        private double[] GetBandwidthCorrection(double[] frequencies)
        {
            // bw3Factor is read from the constants model on every call. The only caller is
            // GetStandardBandwidthCorrection, which caches the result, so in practice the read
            // happens once.
            double bw3Factor = this.constants.GetConstant<double>(ConfigNames.Bw3FactorKey, this.instrument.InstrumentKey.ToHearingDeviceConfiguration());

            // Each frequency becomes 10·log10(frequency·bw3Factor). For example, 1000 with a
            // factor of 0.1 gives 10·log10(100) = 20. A product of zero gives negative infinity,
            // and a negative product gives NaN.
            return frequencies.Map(x => 10 * Math.Log10(x * bw3Factor));
        }

        public double[] GetFitFrequencies()
        {
            if (this.fitFrequencies == null)
            {
                this.fitFrequencies = this.constants.GetConstant<double[]>(ConfigNames.FitFreqKey, this.instrument.InstrumentKey.ToHearingDeviceConfiguration());
            }

            return this.fitFrequencies;
        }

        /// <summary>
        /// Gets the non-logged (real frequency numbers) versions of crossover frequencies.
        /// </summary>
        /// <returns></returns>
        public double[] GetFitCrossoverFrequencies()
        {
            if (this.fitCrossoverFrequencies == null)
            {
                this.fitCrossoverFrequencies = this.constants.GetConstant<double[]>(ConfigNames.FitCrossOverFreqKey, this.instrument.InstrumentKey.ToHearingDeviceConfiguration());
            }

            return this.fitCrossoverFrequencies;
        }

        public double[] GetAWeighting()
        {
            if (this.aWeighting == null)
            {
                this.aWeighting = this.constants.GetConstant<double[]>(ConfigNames.AWeightingKey, this.instrument.InstrumentKey.ToHearingDeviceConfiguration());
            }

            return this.aWeighting;
        }

        /// <summary>
        /// Gets the Delta GTinnitus from a class.
        /// </summary>
        /// <returns></returns>
        public double[] GetDeltaGTinnitus()
        {
            // The table classes build their array inside the method, so every call returns a new
            // array. The 16-band table has 15 entries and the 24-band table has 23, one fewer than
            // the band count.
            return fittingBandDependentConstants.GetDeltaGTinnitus();
        }

        /// <summary>
        /// Obtains the fitting band dependent constants corresponding to the number of fitting bands. 
        /// </summary>
        /// <param name="numberOfFittingBands"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the parameter numberOfFittingBands is invalid.</exception>
        private IFittingBandDependentConstants GetFittingBandDependentConstants(int numberOfFittingBands)
        {
            // Only these two band counts are supported. Adding a new count needs a new table class
            // and a case here, or construction fails with the band count in the exception.
            switch (numberOfFittingBands)
            {
                case 16:
                    return new FittingBandDependentConstants16();
                case 24:
                    return new FittingBandDependentConstants24();
                default:
                    throw new ArgumentOutOfRangeException(nameof(numberOfFittingBands), numberOfFittingBands,
                        "Could Not find Fitting Band Dependent Constants for the number of fitting frequencies.");
            }
        }

        public double[] GetStandardBandwidthCorrection()
        {
            if (this.stdBandwidthCorrection == null)
            {
                // Computing this also fills the standard frequency cache, so both are set after
                // the first call.
                this.stdBandwidthCorrection = this.GetBandwidthCorrection(this.GetStandardFrequencies());
            }

            return this.stdBandwidthCorrection;
        }
    }
}
