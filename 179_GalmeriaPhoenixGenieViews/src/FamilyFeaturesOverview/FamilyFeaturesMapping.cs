/*
 * XML-serializable mapping in which each InternalInstrumentModel child element becomes one entry
 * in ProductModels, so the element name and the property name differ.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview
{
    [Serializable]
    public class FamilyFeaturesMapping
    {
        public FamilyFeaturesMapping() 
        {
            // The list is created here because the private setter keeps XmlSerializer from
            // assigning one.
            ProductModels = new List<InternalInstrumentModel>();
        }

        [XmlElement("InternalInstrumentModel")]
        public List<InternalInstrumentModel> ProductModels { get; private set; }
    }
}
