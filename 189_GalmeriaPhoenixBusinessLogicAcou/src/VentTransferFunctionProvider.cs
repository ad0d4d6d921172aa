/*
 * Produces vent transfer functions on the model frequency grid from the shared vent response
 * calculator. GetTransferFunction finds the named entry in the vent section of the provider
 * configuration. GetVentResponse first reads an age-dependent vent length from the constants
 * model, then asks the calculator for an internal or external response chosen by the entry's
 * source text. BuildTransferFunction resamples that response onto the model frequencies.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.PluginApi;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Reads vent response from database.
    /// </summary>
    internal class VentTransferFunctionProvider : ITransferFunctionProvider
    {
        private readonly VentResponseCalculator ventResponseCalculator;
        private readonly IQueryConstantsModel constantsModel;
        private readonly AcousticalModelCacheKey acousticalModelCacheKey;
        /// <summary>
        /// Only shapes the zero OEG spectrum passed to the external calculation; the calculator
        /// itself is called without a frequency argument and falls back to its own default.
        /// </summary>
        private readonly double[] standardFrequencies;
        private readonly TransferFunctionProviderCollection transferFunctionProviderCollection;

        public VentTransferFunctionProvider(VentResponseCalculator ventResponseCalculator, IQueryConstantsModel constantsModel,
            AcousticalModelCacheKey acousticalModelCacheKey, double[] standardFrequencies, TransferFunctionProviderCollection transferFunctionProviderCollection)
        {
            this.ventResponseCalculator = ventResponseCalculator;
            this.constantsModel = constantsModel;
            this.acousticalModelCacheKey = acousticalModelCacheKey;
            this.standardFrequencies = standardFrequencies;
            this.transferFunctionProviderCollection = transferFunctionProviderCollection;
        }

        /// <summary>
        /// Builds and returns a transfer function
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public TransferFunction GetTransferFunction(string name)
        {
            // The name match is exact and case-sensitive; Single throws when the name is absent or
            // repeated.
            var transferFunctionConfig = transferFunctionProviderCollection.VentTransferFunctionProvider.TransferFunction.Single(c => c.Name == name);
            return BuildTransferFunction(acousticalModelCacheKey, standardFrequencies, transferFunctionConfig);
        }

        public IEnumerable<string> TransferFunctionNames => transferFunctionProviderCollection.VentTransferFunctionProvider.TransferFunction.Select(tf => tf.Name);

        /// <summary>
        /// This method builds the transfer function
        /// </summary>
        /// <param name="acousticalModel"></param>
        /// <param name="frequencies"></param>
        /// <param name="transferFunctionConfig"></param>
        /// <returns></returns>
        private TransferFunction BuildTransferFunction(AcousticalModelCacheKey acousticalModel, double[] frequencies, TransferFunctionXmlConfig transferFunctionConfig)
        {
            var ventResponse = GetVentResponse(acousticalModel.SimulationEnvironment, acousticalModel.AgeInMonths, frequencies, transferFunctionConfig);
            // ToFrequencies resamples the calculator's spectrum onto ModelFrequencies.
            var tf = new TransferFunction
            {
                InnerName = transferFunctionConfig.Name,
                Values = ventResponse.ToFrequencies(acousticalModel.ModelFrequencies)
            };
            return tf;
        }

        private PhaseSpectrum GetVentResponse(SimulationEnvironment env, int ageInMonths, double[] frequencies, TransferFunctionXmlConfig transferFunctionConfig)
        {
            PhaseSpectrum spec;
            // The vent length is read before the source text is checked, so an unknown source
            // still performs that lookup before throwing.
            double ventLength = GetAgeDependentVentLength(env, ageInMonths);
            // Unlike the clinical provider, source texts here match with case, so 'ventexternal'
            // falls through to the exception.
            switch (transferFunctionConfig.Source.Data)
            {
                case "VentExternal":
                    // A zero OEG spectrum is passed, so the OEG contributes only zeros to the
                    // external vent curve.
                    spec = new PhaseSpectrum(ventResponseCalculator.GetExternalVentResponse(env.InstrumentKey, ZeroOegSpectrum(frequencies), ventLength));
                    break;
                case "VentInternal":
                    // The leak stays included because excludeLeak keeps its default of false.
                    spec = new PhaseSpectrum(ventResponseCalculator.GetInternalVentResponse(env.InstrumentKey, ventLength));
                    break;
                default:
                    throw new System.NotImplementedException($"No spectrum found for {transferFunctionConfig.Source.Data}");
            }
            return spec;
        }

        private static Galmeria.Phoenix.Spectrum ZeroOegSpectrum(double[] standardFrequencies)
        {
            return new Galmeria.Phoenix.Spectrum { Frequencies = standardFrequencies, Values = new double[standardFrequencies.Length] };
        }

        private double GetAgeDependentVentLength(SimulationEnvironment env, int ageInMonths)
        {

            // A single integer gate selects the vent length for the patient's age; for example,
            // ageInMonths 24 filters ASTHI.VentLength by AgeInMonths = 24.
            SelectionGate[] selectionGates = new SelectionGate[]
            {
                new SelectionGateInt { Name = "ASTHI.AgeInMonths", Value = ageInMonths },
            };

            return constantsModel.GetConstant<double>("ASTHI.VentLength", env.InstrumentKey.ToHearingDeviceConfiguration(), selectionGates);
        }

    }
}
