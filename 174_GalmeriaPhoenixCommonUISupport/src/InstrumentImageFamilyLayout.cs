/*
 * XML-serializable model that groups instrument family names under named image-family groups. The
 * XmlElement attributes make each group and family a repeated element directly inside its parent,
 * with no wrapper element, and names come from XML attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [System.Serializable]
    public class InstrumentImageFamilyLayout
    {
        [XmlElement("ImageFamilyGroup")]
        public List<ImageFamilyGroup> ImageGroups { get; private set; } = new List<ImageFamilyGroup>();
    }
    
    [System.Serializable]
    public class ImageFamilyGroup
    {
        [XmlAttribute("GroupName")]
        public string GroupName { get; set; }
        
        [XmlElement("InstrumentFamily")]
        public List<InstrumentFamily> Families { get; private set; } = new List<InstrumentFamily>();
    }
    
    [System.Serializable]
    public class InstrumentFamily
    {
        [XmlAttribute("FamilyName")]
        public string FamilyName { get; set; }
    }
}
