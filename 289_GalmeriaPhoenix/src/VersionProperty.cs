/*
 * Named property holding a Version, carried as Value in data contracts and as a string element
 * named Value in XML.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NonPersonalData, Service = "Godzilla")]
    public class VersionProperty : PropertyBase
    {
        [DataMember(Order = 10)]
        [XmlIgnore]
        [DataDictionaryValidateIgnore("XmlIgnore prevents it from being transferred to Godzilla")]
        public Version Value { get; set; }

        /// <summary>
        /// XML serializers read and write this string instead of Value, under the element name
        /// Value.
        /// </summary>
        [XmlElement("Value")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        [IgnoreDataMember]
        public string ValueForXml
        {
            get => Value?.ToString();
            // Setting null or empty yields version 0.0 rather than null; other text goes through
            // Version.Parse, which throws on malformed input.
            set => Value = String.IsNullOrEmpty(value) ? new Version(0, 0) : Version.Parse(value);
        }

        public VersionProperty()
        { }

        public VersionProperty(string name, Version value) : base(name)
        {
            Value = value;
        }

        public override PropertyBase Copy()
        {
            // VersionExtensions.Copy keeps the component count, so 1.2 stays 1.2 rather than
            // gaining build or revision parts.
            return new VersionProperty(Name, Value == null ? null : Value.Copy());
        }

        public override string ToString()
        {
            if (Value == null)
            {
                return $"{Name}=null";
            }
            return $"{Name}='{Value}'";
        }
    }
}
