/*
 * Maps a function root element onto the shared root fields.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

[XmlRoot(ElementName = "function", Namespace = "http://www.syrora.com/Corona")]
public class FunctionXmlRoot : UdaXmlRoot
{
}
