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
    public class CustomFilter : FilterBase
    {
        /// <summary>
        /// Gets or sets the property name whose value will be matched against the configured values.
        /// </summary>
        [XmlAttribute]
        public string Property { get; set; }

        /// <summary>
        /// Determines whether one of the custom values matches the active values for the <see cref="Property"/> name.
        /// </summary>
        /// <param name="configuration">Not used by this filter validator.</param>
        /// <param name="customFilterConditions">The set of custom conditionn properties and values.</param>
        /// <returns></returns>
        public override bool Filter(HipcConfiguration configuration, KeyValuePair<string, string>[] customFilterConditions)
        {
            // With no conditions supplied the filter always fails; otherwise any condition with
            // this key whose value is in the list is enough, and duplicate keys are all tried.
            return customFilterConditions != null && customFilterConditions.Where(fc => fc.Key == this.Property).Any(fc => this.FilterValues.Contains(fc.Value));
        }
    }
}
