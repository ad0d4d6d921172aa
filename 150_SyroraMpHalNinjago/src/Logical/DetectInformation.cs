using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Result of a device detection. A null HiidVersion means nothing was detected.
    /// </summary>
    public class DetectInformation
    {
        public Version HiidVersion { get; set; }

        public int EsPlatformTargetUid { get; set; }

        /// <summary>
        /// Defaults to an empty sequence so callers can enumerate it without a null check.
        /// </summary>
        public IEnumerable<IVariable> Variables { get; set; } = Enumerable.Empty<IVariable>();

        public bool IsWfuInstrument { get; set; }

        /// <summary>
        /// Only HiidVersion is tested; the other properties may hold values even when this is
        /// false.
        /// </summary>
        public bool HasResult => HiidVersion != null;

        /// <summary>
        /// For future, additional information can be added here without making any breaking changes to the library
        /// Reason why IReadOnlyDictionary and not IDictionary, a dictionary can only be initialized once and cannot have additional info set.
        /// </summary>
        public IReadOnlyDictionary<string, object> AdditionalDetectInformation { get; set; }
    }
}
