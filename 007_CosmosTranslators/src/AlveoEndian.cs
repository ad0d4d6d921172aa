/*
 * Byte order names, read from and written to XML as "little" or "big".
 */
using System.Xml.Serialization;

namespace CosmosTranslators
{
	public enum AlveoEndian
	{
		[ XmlEnum( "little" ) ]
		Little,
		[ XmlEnum( "big" ) ]
		Big
	} ;
}
