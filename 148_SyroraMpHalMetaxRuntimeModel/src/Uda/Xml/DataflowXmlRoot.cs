/*
 * Maps a dataflow root element onto the shared root fields.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

[XmlRoot(ElementName = "dataflow", Namespace = "http://www.syrora.com/Corona")]
public class DataflowXmlRoot : UdaXmlRoot
{
}
