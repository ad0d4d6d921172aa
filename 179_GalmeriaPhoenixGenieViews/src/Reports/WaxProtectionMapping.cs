/*
 * XML container whose FilterTypes array is written as repeated WaxFilter elements with no wrapping
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.Reports
{
    [Serializable]
    public class WaxProtectionMapping
    {
        [XmlElement("WaxFilter", typeof(WaxFilter))]
        public WaxFilter[] FilterTypes { get; set; }
    }
}
