/*
 * XML-serializable group read from an element with an Id attribute, where each repeated FeatureKey
 * child element becomes one string in FeatureKeys, in document order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview
{
    [Serializable]
    public class FamilyFeatureGroup
    {
        #region Constructors

        public FamilyFeatureGroup()
        {
            // The list is created up front because its setter is private, so XmlSerializer fills
            // this existing list instead of assigning a new one.
            this.FeatureKeys = new List<string>();
        }

        #endregion

        #region API

        [XmlAttribute("Id")]
        public string Id { get; set; }

        [XmlElement("FeatureKey")]
        public List<string> FeatureKeys { get; private set; }

        #endregion
    }
}
