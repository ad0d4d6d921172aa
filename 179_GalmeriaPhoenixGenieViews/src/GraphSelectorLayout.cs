/*
 * XML-bound graph selector layout with identifying attributes and curve types read from repeated
 * "CurveType" elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews
{
    [Serializable]
    public class GraphSelectorLayout
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string PersistenceId { get; set; }

        [XmlAttribute]
        public string BasedOn { get; set; }

        /// <summary>
        /// Keeps "Default" when the XML has no SupportedCurveTypesContext attribute.
        /// </summary>
        [XmlAttribute]
        public string SupportedCurveTypesContext { get; set; } = "Default";

        [XmlElement("CurveType")]
        public List<GraphSelectorCurveType> CurveTypes { get; private set; }

        public GraphSelectorLayout()
        {
            // Created here so the list is never null and the serializer can add to it through the
            // getter.
            CurveTypes = new List<GraphSelectorCurveType>();
        }
    }
}
