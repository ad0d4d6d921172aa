/*
 * Maps the XML values scalar, vector, matrix and curve to enum members for XmlSerializer.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Definition
{
    public enum FormatType
    {
        [XmlEnum("scalar")]
        Scalar,
        [XmlEnum("vector")]
        Vector,
        [XmlEnum("matrix")]
        Matrix,
        [XmlEnum("curve")]
        Curve,
    }
}
