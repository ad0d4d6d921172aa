using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Feataure node.
    /// </summary>
    [System.Serializable]
    public class FeaturesNode
    {
        /// <summary>
        /// Gets or sets the integer to start count at (e.g. 1 to start from 1).
        /// </summary>
        [XmlAttribute]
        public int CountFrom { get; set; } = 1;

        /// <summary>
        /// Gets or sets the Feature key suffix.
        /// </summary>
        [XmlAttribute]
        public string FeatureKeySuffix { get; set; }

        /// <summary>
        /// The private setter still lets the XML reader fill it, since the constructor supplies an
        /// empty list that repeated Feature elements are added to.
        /// </summary>
        [XmlElement("Feature", typeof(string))]
        public List<string> Features { get; private set; }

        public FeaturesNode()
        {
            Features = new List<string>();
        }
    }
}
