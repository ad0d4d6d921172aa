using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Instrument to image mapping.
    /// </summary>
    [Serializable]
    public class InstrumentGraphicsMapping
    {
        [XmlElement("InstrumentMapping", typeof(InstrumentMapping))]
        public InstrumentMapping[] InstrumentMappings { get; set; }

        /// <summary>
        /// Find an instrument graphic mapping for the supplied instrument
        /// </summary>
        /// <param name="configuration">Instrument hipc configuration.</param>
        /// <param name="customFilterConditions">The condition values that would be matched against. Passed on to custom filter validators.</param>
        /// <returns>Instrument mapping which can be used to look up the graphics to display.</returns>
        /// <remarks>
        ///   If more than one instrument graphics mapping is found, the first one is chosen.
        /// </remarks>
        public InstrumentMapping FindMapping(HipcConfiguration configuration, KeyValuePair<string, string>[] customFilterConditions = null)
        {
            // A missing configuration yields no mapping rather than an exception.
            if (configuration == null)
            {
                return null;
            }

            // Mappings are tried in file order; the first one with a matching style whose filters
            // all pass wins. A mapping without filters passes for any configuration of its style,
            // so its position in the file matters.
            return InstrumentMappings.Where(m => m.Style == configuration.Style()).FirstOrDefault(m => m.Filters.All(f => f.Filter(configuration, customFilterConditions)));
        }
    }
}
