/*
 * XML-serializable mapping in which each Family child element becomes one FamilyToolTipMapping
 * entry in Families, in document order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    [Serializable]
    public class InstrumentToolTipMapping
    {
        public InstrumentToolTipMapping()
        {
            this.Families = new List<FamilyToolTipMapping>();
        }

        [XmlElement("Family")]
        public List<FamilyToolTipMapping> Families { get; private set; }
    }
}
