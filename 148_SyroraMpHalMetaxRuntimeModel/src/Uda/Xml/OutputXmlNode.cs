/*
 * Output parameter element, using the shared parameter mapping unchanged.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

public class OutputXmlNode : UdaParameterXmlNode
{
}
