using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpConfig
{
    /// <summary>
    /// EPDS settings keyed by subsystem uid.
    /// </summary>
    public class EpdsConfiguration
    {
        /// <summary>
        /// Dictionary of EPS subsystem uids and their corresponding EPDS configuration
        /// </summary>
        public IReadOnlyDictionary<uint, uint> Properties { get; set; }

        /// <summary>
        /// Formats as "key:value" pairs joined by ';' in dictionary order, e.g. {1:2, 5:7} gives
        /// "1:2;5:7". An empty dictionary gives "". A null Properties throws.
        /// </summary>
        public string ToFeatureString()
        {
            return string.Join(";", Properties.Select(kvp => $"{kvp.Key.ToString()}:{kvp.Value.ToString()}"));
        }
    }
}
