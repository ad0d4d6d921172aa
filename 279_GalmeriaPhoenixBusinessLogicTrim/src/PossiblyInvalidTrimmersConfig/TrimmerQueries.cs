/*
 * XML-serializable list of query strings, one per Query element.
 */
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.PossiblyInvalidTrimmersConfig
{
	[XmlRoot]
	public class TrimmerQueries
	{
		[XmlElement("Query")]
		public string[] Queries { get; set; }
	}
}
