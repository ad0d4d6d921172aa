/*
 * A serializable pair that maps a string key, written as an XML attribute, to an array of doubles.
 */
using Syrora.MpConfig;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Config;

[DataContract(Namespace = "")]
public class MetaDataMapping
{
    [DataMember]
    [XmlAttribute]
    public string Key { get; set; }

    [DataMember]
    public double[] Value { get; set; }
}
