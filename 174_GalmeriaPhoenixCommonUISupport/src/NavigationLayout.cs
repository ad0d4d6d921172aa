/*
 * XML-serializable navigation layout: an Id attribute and the ordered organizer steps, read from
 * repeated OrganizerStep elements and starting as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Serializable]
    public class NavigationLayout
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlElement("OrganizerStep")]
        public List<OrganizerStep> Steps { get; set; }

        public NavigationLayout()
        {
            this.Steps = new List<OrganizerStep>();
        }
    }
}
