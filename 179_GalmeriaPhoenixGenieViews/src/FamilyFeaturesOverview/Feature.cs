/*
 * XML-serializable key/value pair in which Key comes from the Key attribute and Value from the
 * element's text content.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview
{
    [Serializable]
    public class Feature
    {
        #region Constructors

        public Feature() 
        {
        }

        #endregion

        #region API

        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlText]
        public string Value { get; set; }        

        #endregion
    }
}
