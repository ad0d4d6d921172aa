/*
 * Turns a named clinical transfer function into a decibel spectrum on the model frequency grid by
 * asking the real-ear engine for a measured or predicted ear response. GetTransferFunction finds
 * the named entry in the clinical section of the provider configuration. BuildTransferFunction
 * then takes the environment, age, gender, real-ear data and model frequencies from the cache key.
 * GetSpectrum picks the engine call from the entry's source text. The provider keeps no mutable
 * state, so each call recomputes from the stored key and engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Hearing curve provider returning clinical measured patient hearing transfer function
    /// This provider reads from RealEar data measured on a patient
    /// </summary>
    internal class ClinicalPatientTransferFunctionProvider : ITransferFunctionProvider
    {
        private readonly IRealEarEngine realEarEngine;
        /// <summary>
        /// Supplies every patient input to the engine calls: simulation environment, age in months,
        /// gender, measured real-ear data and the model frequencies that the result is resampled
        /// onto.
        /// </summary>
        private readonly AcousticalModelCacheKey acousticalModelCacheKey;
        private readonly TransferFunctionProviderCollection transferFunctionProviderCollection;

        public ClinicalPatientTransferFunctionProvider(IRealEarEngine realEarEngine, AcousticalModelCacheKey acousticalModelCacheKey, TransferFunctionProviderCollection transferFunctionProviderCollection)
        {
            this.realEarEngine = realEarEngine;
            this.acousticalModelCacheKey = acousticalModelCacheKey;
            this.transferFunctionProviderCollection = transferFunctionProviderCollection;
        }

        /// <summary>
        /// Builds and returns a transfer function
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public TransferFunction GetTransferFunction(string name)
        {
            // The name match is exact and case-sensitive. Single throws InvalidOperationException
            // when no entry or more than one entry carries the name, so configuration names must
            // be unique.
            var transferFunctionConfig = transferFunctionProviderCollection.ClinicalPatientTransferFunctionProvider.TransferFunction.Single(c => c.Name == name);
            return BuildTransferFunction(acousticalModelCacheKey.SimulationEnvironment, acousticalModelCacheKey.AgeInMonths,
                acousticalModelCacheKey.Gender, acousticalModelCacheKey.RealEarData, acousticalModelCacheKey.ModelFrequencies, transferFunctionConfig);
        }

        /// <summary>
        /// Lists names in configuration order from the same list that GetTransferFunction searches;
        /// a name listed twice here makes that lookup throw.
        /// </summary>
        public IEnumerable<string> TransferFunctionNames => transferFunctionProviderCollection.ClinicalPatientTransferFunctionProvider.TransferFunction.Select(tf => tf.Name);

        /// <summary>
        /// Builds the transfer function
        /// </summary>
        /// <param name="env"></param>
        /// <param name="ageInMonths"></param>
        /// <param name="gender"></param>
        /// <param name="realEarData"></param>
        /// <param name="modelFrequencies"></param>
        /// <param name="transferFunctionConfig"></param>
        /// <returns></returns>
        private TransferFunction BuildTransferFunction(SimulationEnvironment env, int ageInMonths, GenderId gender, RealEarData realEarData,
            double[] modelFrequencies, TransferFunctionXmlConfig transferFunctionConfig)
        {
            var spec = GetSpectrum(env, ageInMonths, gender, realEarData, transferFunctionConfig);
            // The engine spectrum comes on its own frequency grid. ToFrequencies maps it onto
            // modelFrequencies, the same grid the constant and vent providers resample to, and the
            // result is wrapped in a PhaseSpectrum tagged as decibels.
            var tf = new TransferFunction
            {
                InnerName = transferFunctionConfig.Name,
                Values = new PhaseSpectrum(spec.ToFrequencies(modelFrequencies)),
                Unit = AcousticalUnit.Decibel
            };
            return tf;
        }

        /// <summary>
        /// Returns spectrum associated with the name of a transfer function
        /// </summary>
        /// <param name="env"></param>
        /// <param name="ageInMonths"></param>
        /// <param name="gender"></param>
        /// <param name="realEarData"></param>
        /// <param name="transferFunctionConfig"></param>
        /// <returns></returns>
        private Spectrum GetSpectrum(SimulationEnvironment env, int ageInMonths, GenderId gender, RealEarData realEarData, TransferFunctionXmlConfig transferFunctionConfig)
        {
            Spectrum spec;
            // Source.Data is compared case-insensitively with the invariant culture, so 'reug' and
            // 'Reug' select the same branch; the texts tested are all distinct, so at most one
            // branch can match.
            if (string.Equals("REUG", transferFunctionConfig.Source.Data, StringComparison.InvariantCultureIgnoreCase))
            {
                // REUG, RECD and CorrectedRECDD draw on the measured realEarData; only the latter
                // two also pass gender.
                spec = realEarEngine.GetREUG(env.InstrumentKey, realEarData, ageInMonths, env.FittingRationaleName);
            }
            else if (string.Equals("RECD", transferFunctionConfig.Source.Data, StringComparison.InvariantCultureIgnoreCase))
            {
                spec = realEarEngine.GetRECD(env.InstrumentKey, realEarData, ageInMonths, gender, env.FittingRationaleName);
            }
            else if (string.Equals("CorrectedRECDD", transferFunctionConfig.Source.Data, StringComparison.InvariantCultureIgnoreCase))
            {
                spec = realEarEngine.GetCorrectedRECDD(env.InstrumentKey, realEarData, ageInMonths, gender, env.FittingRationaleName);
            }
            else if (string.Equals("REUGpredicted_0deg", transferFunctionConfig.Source.Data, StringComparison.InvariantCultureIgnoreCase))
            {
                // The predicted variants ignore realEarData and gender and differ only in the
                // free-field angle passed to the engine, 0 or 45 degrees.
                spec = realEarEngine.GetPredictedREUG(env.InstrumentKey, ageInMonths, env.FittingRationaleName, FreeFieldAngle.FreeField0Deg);
            }
            else if (string.Equals("REUGpredicted_45deg", transferFunctionConfig.Source.Data, StringComparison.InvariantCultureIgnoreCase))
            {
                spec = realEarEngine.GetPredictedREUG(env.InstrumentKey, ageInMonths, env.FittingRationaleName, FreeFieldAngle.FreeField45Deg);
            }
            else if (string.Equals("REUGpredicted_Adult", transferFunctionConfig.Source.Data, StringComparison.InvariantCultureIgnoreCase))
            {
                // The adult prediction uses only the instrument and fitting rationale, so age,
                // gender and real-ear data have no effect on this branch.
                spec = realEarEngine.GetPredictedREUGAdult(env.InstrumentKey, env.FittingRationaleName);
            }
            else
            {
                // Any other source text, including null, ends here with NotImplementedException
                // instead of returning a spectrum.
                throw new NotImplementedException($"No spectrum found for {transferFunctionConfig.Source.Data}");
            }

            return spec;
        }
    }
}
