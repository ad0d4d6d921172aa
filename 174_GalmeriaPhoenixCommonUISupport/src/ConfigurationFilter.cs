using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Instrument graphics configuration confguration filter item type.
    /// </summary>
    [System.Serializable]
    public class ConfigurationFilter : FilterBase
    {
        /// <summary>
        /// Gets or sets the property name whose value will be matched against the configured values.
        /// </summary>
        [XmlAttribute]
        public string Property { get; set; }

        /// <summary>
        /// Determines whether one of the configured values matches the active configuration value for the <see cref="Property"/> name.
        /// </summary>
        /// <param name="configuration">Instrument hipc configuration.</param>
        /// <param name="customFilterConditions">Not used by this filter validator.</param>
        /// <returns></returns>
        public override bool Filter(HipcConfiguration configuration, KeyValuePair<string, string>[] customFilterConditions)
        {
            // Uses the first string property with the configured name; if none exists, the null
            // value is looked up in the list, which matches only if a null entry is present.
            return this.FilterValues.Contains(configuration.Properties.OfType<StringProperty>().FirstOrDefault(pb => pb.Name == this.Property)?.Value);
        }
    }
}
