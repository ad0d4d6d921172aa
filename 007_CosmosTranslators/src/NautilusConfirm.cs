/*
 * XML-mapped confirm block holding the list of its repeated "arg" elements.
 */
using System.Collections.Generic ;
using System.Xml.Serialization ;

namespace CosmosTranslators
{
	public class NautilusConfirm
	{
		[ XmlElement( "arg" ) ]
		public List< NautilusArg > Args ;
	}
}
