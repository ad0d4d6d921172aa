/*
 * Maps the XML kind values double, string, int and boolean to enum members for XmlSerializer.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    public enum KindType
    {
        [XmlEnum("double")]
        Double,
        [XmlEnum("string")]
        String,
        [XmlEnum("int")]
        Int,
        [XmlEnum("boolean")]
        Boolean,
    }
}
