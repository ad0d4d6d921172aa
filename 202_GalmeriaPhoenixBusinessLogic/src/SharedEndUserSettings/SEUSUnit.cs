/*
 * Describes a named unit that carries a scope string and an array of property mappings, in a form
 * that both the DataContract and XML serializers accept.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.SharedEndUserSettings
{
    [Serializable]
    [DataContract]
    public class SEUSUnit
    {
        [DataMember(EmitDefaultValue = false, Order = 10)]
        [XmlAttribute("ProdRegsUnitName")]
        public string ProdRegsUnitName { get; set; }

        /// <summary>
        /// XmlArray and XmlArrayItem write this as a Properties element holding one Property
        /// element per entry.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 20)]
        [XmlArray("Properties")]
        [XmlArrayItem("Property")]
        public SeusProperty[] Properties { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 30)]
        [XmlAttribute("SEUSScope")]
        public string SEUSScope { get; set; }
    }
}
