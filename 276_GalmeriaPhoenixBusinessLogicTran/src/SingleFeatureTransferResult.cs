/*
 * Records one feature's transfer outcome: a Setting built from the feature name, the transferred
 * trimmer paths and a transferred flag. Two static factories choose between private constructors,
 * and both chain to the name-only constructor to build the Setting.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    [DebuggerDisplay("{Setting} with {TransferredTrimmerPaths.Count} trimmers, wasTransferred={IsTransferred}")]
    public class SingleFeatureTransferResult
    {
        public IReadOnlyCollection<string> TransferredTrimmerPaths { get; }
        public Setting Setting { get;}
        public bool IsTransferred { get; }

        public static SingleFeatureTransferResult CreateSingleFeatureTransferResult(string featureName, IReadOnlyCollection<string> transferredTrimmerPaths)
        {
            return new SingleFeatureTransferResult(featureName, transferredTrimmerPaths);
        }

        public static SingleFeatureTransferResult CreateSingleFeatureTransferResultWithoutTrimmers(string featureName, bool isTransferred)
        {
            return new SingleFeatureTransferResult(featureName, isTransferred);
        }

        private SingleFeatureTransferResult(string featureName, IReadOnlyCollection<string> transferredTrimmerPaths) : this(featureName)
        {
            TransferredTrimmerPaths = transferredTrimmerPaths;
            // The feature counts as transferred exactly when at least one trimmer path was
            // transferred, so an empty collection gives false and a null one throws from Any.
            IsTransferred = transferredTrimmerPaths.Any();
        }

        private SingleFeatureTransferResult(string featureName, bool isTransferred) : this(featureName)
        {
            IsTransferred = isTransferred;
            // An empty array keeps TransferredTrimmerPaths non-null for the debugger display's
            // Count, while the flag comes from the caller.
            TransferredTrimmerPaths = new string[0];
        }

        private SingleFeatureTransferResult(string featureName)
        {
            Setting = new Setting(featureName);
        }
    }
}
