using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HalDataTypes
{
    /// <summary>
    /// Hardware identifiers
    /// </summary>
    [DataContract]
    public class HiidData
    {
        /// <summary>
        /// The selection version.
        /// </summary>
        [DataMember]
        public System.Version Version { get; set; }

        /// <summary>
        /// The collection of properties for the HIID selection.
        /// One of them is OSIID.
        /// </summary>
        [DataMember]
        public IDictionary<string, PropertyBase> Properties { get; set; }

        /// <summary>
        /// Keys are shared and values are copied; null property values stay null. Duplicate keys
        /// cannot occur because the source is already a dictionary.
        /// </summary>
        public HiidData Copy()
        {
            return new HiidData
            {
                Version = Version == null ? null : Version.Copy(),
                Properties = Properties == null ? null : Properties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value?.Copy())
            };
        }
    }
}
