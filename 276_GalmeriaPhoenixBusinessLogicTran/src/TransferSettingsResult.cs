using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    /// <summary>
    /// Contains the result of a settings transfer.
    /// Includes a list of transferred features and a list of transferred trimmer-paths.
    /// </summary>
    public class TransferSettingsResult
    {
        public IEnumerable<SingleFeatureTransferResult> Features { get; }

        /// <summary>
        /// The array is exposed as an enumerable without copying, so later changes to it are seen
        /// through Features.
        /// </summary>
        public TransferSettingsResult(SingleFeatureTransferResult[] allFeaturesResults)
        {
            Features = allFeaturesResults;
        }
    }
}
