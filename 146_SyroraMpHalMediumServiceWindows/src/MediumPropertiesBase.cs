/*
 * Maps an ArrayOfMediumProperty XML document for XmlSerializer: each repeated MediumProperty
 * element becomes one MediumPropertyBase with Name, Type and ReadOnly attributes.
 */
using System;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Windows
{
    [XmlRoot("ArrayOfMediumProperty")]
    public class MediumPropertiesBase
    {
        [XmlElement("MediumProperty")]
        public Collection<MediumPropertyBase> BaseProperties { get; set; }
    }


    public class MediumPropertyBase
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Type")]
        public string ValueType { get; set; }

        /// <summary>
        /// Element text, kept as a raw string; the Type attribute does not convert it.
        /// </summary>
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("ReadOnly")]
        public bool ReadOnly { get; set; }
    }
}
