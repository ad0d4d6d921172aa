/*
 * Builds transfer function providers by configuration tag and hands each one the engine, constants
 * model or vent calculator it needs. The composition container creates a single factory instance
 * and fills its constructor. Each Create call then returns a new provider bound to the caller's
 * cache key, standard frequencies and configuration, so per-model inputs live in the providers
 * while the dependencies are shared.
 */
using System;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.Hipc.PluginApi;
// using Galmeria.Phoenix.BusinessLogic.PluginApi;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    [Export(typeof(ITransferFunctionProviderFactory), IsSingleton = true)]
    internal class TransferFunctionProviderFactory : ITransferFunctionProviderFactory, ILoggable
    {
        private readonly IRealEarEngine realEarEngine;
        private readonly IQueryConstantsModel constantsModel;
        private readonly VentResponseCalculator ventResponseCalculator;
        private readonly Lazy<ILogging<TransferFunctionProviderFactory>> logging;

        /// <summary>
        /// Null when no logger was supplied, because the optional lazy defaults to null; otherwise
        /// the logger is created only on first access.
        /// </summary>
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Importing constructor.
        /// </summary>
        [ImportingConstructor]
        public TransferFunctionProviderFactory(IRealEarEngine realEarEngine, IQueryConstantsModel constantsModel, VentResponseCalculator ventResponseCalculator,
            [Instance(IsOptional = true)] Lazy<ILogging<TransferFunctionProviderFactory>> logging = null)
        {
            this.realEarEngine = realEarEngine;
            this.constantsModel = constantsModel;
            this.ventResponseCalculator = ventResponseCalculator;
            this.logging = logging;
        }

        /// <summary>
        /// Creates a new transfer function provider based on tag name
        /// </summary>
        /// <param name="transferFunctionProviderType"></param>
        /// <param name="acousticalModelCacheKey"></param>
        /// <param name="standardFrequencies"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public ITransferFunctionProvider Create(string transferFunctionProviderType, AcousticalModelCacheKey acousticalModelCacheKey, double[] standardFrequencies, TransferFunctionProviderCollection config)
        {
            // The tag must match one of the three names exactly, including case. Anything else,
            // null included, throws InvalidOperationException naming the tag.
            switch (transferFunctionProviderType)
            {
                case "ClinicalPatientTransferFunctionProvider":
                    return new ClinicalPatientTransferFunctionProvider(realEarEngine, acousticalModelCacheKey, config);
                case "ConstantTransferFunctionProvider":
                    // Only the constant and vent providers receive standardFrequencies; the
                    // clinical provider resamples engine spectra directly onto the model
                    // frequencies.
                    return new ConstantTransferFunctionProvider(constantsModel, acousticalModelCacheKey, standardFrequencies, config);
                case "VentTransferFunctionProvider":
                    return new VentTransferFunctionProvider(ventResponseCalculator, constantsModel, acousticalModelCacheKey, standardFrequencies, config);
                default:
                    throw new InvalidOperationException($"Factory does not support TransferFunctionProvider with tagName '{transferFunctionProviderType}'");
            }
        }
    }
}
