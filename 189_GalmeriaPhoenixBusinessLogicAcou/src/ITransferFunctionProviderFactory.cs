// using Galmeria.Phoenix.BusinessLogic.InstrumentConfigurationEngine;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    internal interface ITransferFunctionProviderFactory
    {
        /// <summary>
        /// Builds the provider selected by the type string, set up for the given model cache key,
        /// standard frequency grid and provider collection configuration.
        /// </summary>
        ITransferFunctionProvider Create(string transferFunctionProviderType,
                                         AcousticalModelCacheKey acousticalModelCacheKey,
                                         double[] standardFrequencies,
                                         TransferFunctionProviderCollection config);
    }
}
