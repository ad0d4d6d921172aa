/*
 * XML-serializable holder of two family identifiers, each read from a child element rather than an
 * attribute. A missing element leaves its property null.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.GenieViews.FamilySelection
{
    [Serializable]
    public class DefaultFamilySelection
    {
        #region Constructors

        public DefaultFamilySelection()
        {
        }

        #endregion

        #region API

        [XmlElement("FamilyId")]
        public string FamilyId { get; set; }

        [XmlElement("PediatricFamilyId")]
        public string PediatricFamilyId { get; set; }

        #endregion
    }
}
