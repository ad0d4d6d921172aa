/*
 * Maps a workflow root element onto the shared root fields.
 */
using System.Xml.Serialization;

namespace Syrora.MpHal.MetaxRuntimeModel.Uda.Xml;

[XmlRoot(ElementName = "workflow", Namespace = "http://www.syrora.com/Corona")]
public class WorkflowXmlRoot : UdaXmlRoot
{
}
