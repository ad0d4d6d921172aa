/*
 * XML-serializable root that collects every FamilyFeatureGroup child element into Groups, in
 * document order, so each group's Id and feature keys can be looked up after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview
{
    [Serializable]
    public class FamilyFeatureGroups
    {
        #region Constructors

        public FamilyFeatureGroups()
        {
            // The list always exists, so an element with no groups deserializes to an empty list
            // rather than null.
            this.Groups = new List<FamilyFeatureGroup>();
        }

        #endregion

        #region API

        [XmlElement("FamilyFeatureGroup")]
        public List<FamilyFeatureGroup> Groups { get; private set; }

        #endregion
    }
}
