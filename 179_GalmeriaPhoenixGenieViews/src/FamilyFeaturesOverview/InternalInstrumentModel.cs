/*
 * XML-serializable entry that holds an Ids attribute as a single unparsed string and collects each
 * Feature child element, as a key/text pair, into Features.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview
{
    [Serializable]
    public class InternalInstrumentModel
    {
        #region Constructors

        public InternalInstrumentModel() 
        {
            // The list is created up front so a model with no Feature elements yields an empty
            // list, not null.
            this.Features = new List<Feature>();
        }

        #endregion

        #region API

        [XmlAttribute("Ids")]
        public string Ids { get; set; }  

        [XmlElement("Feature")]
        public List<Feature> Features { get; private set; }

        #endregion
    }
}
