/*
 * Serializable XML model for one preference category: the Category attribute names it, and
 * repeated Element children hold its entries.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Preferences
{
    [Serializable]
    public class PreferenceLayout
    {
        #region Public Properties
        [XmlAttribute]
        public string Category { get; set; }

        /// <summary>
        /// With a private setter, XmlSerializer adds items to the list the constructor created, so
        /// the list is never null.
        /// </summary>
        [XmlElement("Element")]
        public List<PreferenceElement> Elements { get; private set; }
        #endregion

        #region Constructors
        public PreferenceLayout()
        {
            Elements = new List<PreferenceElement>();
        }
        #endregion
    }
}
