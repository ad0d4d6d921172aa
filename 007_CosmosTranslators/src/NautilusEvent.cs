/*
 * XML-mapped event with an id, opcode text, optional description, and receive and confirm blocks;
 * OpCode parses the text as hex and writes a byte back as two hex digits, so 10 becomes "0x0A".
 */
using System;
using System.Xml.Serialization;

namespace CosmosTranslators
{
	public class NautilusEvent
	{
		[ XmlAttribute( "id" ) ]
		public String ID ;
		[ XmlAttribute( "opcode" ) ]
		public String OpCodeString ;

		[ XmlIgnore ]
		public Byte OpCode
		{
			get { return Convert.ToByte( OpCodeString, 16 ) ; }
			set { OpCodeString = string.Format( "0x{0:X2}", value ) ; }
		}

		[ XmlElement( "description", IsNullable = true ) ]
		public String Description ;
		[ XmlElement( "receive" ) ]
		public NautilusSend Receive ;
		[ XmlElement( "confirm" ) ]
		public NautilusConfirm Confirm ;
	}
}
