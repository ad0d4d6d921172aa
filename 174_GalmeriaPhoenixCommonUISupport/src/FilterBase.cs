/*
 * Abstract filter whose subclasses decide whether an instrument mapping applies; XmlInclude lets
 * the serializer handle derived elements through this base type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Filter base used in instrument graphics mapping configuration file.
    /// </summary>
    [XmlInclude(typeof(CustomFilter))]
    [XmlInclude(typeof(ConfigurationFilter))]
    public abstract class FilterBase
    {
        public abstract bool Filter(HipcConfiguration configuration, KeyValuePair<string, string>[] customFilterConditions);

        /// <summary>
        /// Getter-only, so the XmlSerializer adds each FilterValue element to the returned list
        /// instead of replacing it.
        /// </summary>
        [XmlElement("FilterValue")]
        public List<string> FilterValues
        {
            get { return this.filterValues; }
        }

        private readonly List<string> filterValues = new List<string>();
    }
}
