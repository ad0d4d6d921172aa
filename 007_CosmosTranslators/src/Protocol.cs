/*
 * Declares Protocol as a class with no members of its own.
 */
using System.Xml.Serialization ;

namespace CosmosTranslators
{
	public class Protocol
	{
	}
}
