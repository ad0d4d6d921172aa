/*
 * XML-serializable mapping from a style Id attribute to the tooltip keys listed in its repeated
 * ToolTipKey child elements, in document order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    [Serializable]
    public class StyleToolTipMapping
    {
        public StyleToolTipMapping()
        {
            this.ToolTipKeys = new List<string>();
        }

        [XmlAttribute("Id")]
        public string Id { get; set; }

        [XmlElement("ToolTipKey")]
        public List<string> ToolTipKeys { get; private set; }
    }
}
