/*
 * Maps one named setting between two naming and typing schemes, with a flag and an optional list
 * of allowed values, serializable as XML attributes or as a DataContract.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings
{
    [Serializable]
    [DataContract]
    [XmlRoot("Property")]
    public class SeusProperty
    {
        [DataMember(EmitDefaultValue = false, Order = 10)]
        [XmlAttribute("ProdRegsName")]
        public string ProdRegsName { get; set; }
        
        [DataMember(EmitDefaultValue = false, Order = 20)]
        [XmlAttribute("EndUserSettingName")]
        public string EndUserSettingName { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 30)]
        [XmlAttribute("ProdRegsType")]
        public string ProdRegsType { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 40)]
        [XmlAttribute("EndUserSettingType")]
        public string EndUserSettingType { get; set; }

        /// <summary>
        /// With EmitDefaultValue = false, a false flag is left out of DataContract output and reads
        /// back as false, so an omitted flag and a false flag mean the same.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 50)]
        [XmlAttribute("IsBinauralValue")]
        public bool IsBinauralValue { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 60)]
        [XmlArray("PossibleValues")]
        [XmlArrayItem("PossibleValue")]
        public string[] PossibleValues { get; set; }
    }
}
