/*
 * Enums that map typedef sign, view and field type names to and from their XML spellings; the
 * members marked XmlIgnore are aliases that share another member's underlying value.
 */
using System ;
using System.Xml.Serialization ;

namespace CosmosTranslators
{
	public enum NautilusTypedefSignType
	{
		[ XmlEnum( "unsigned" ) ]
		Unsigned,
		[ XmlEnum( "signed" ) ]
		Signed
	} ;
	public enum NautilusTypedefViewType
	{
		[ XmlEnum( "decimal" ) ]
		Decimal,
		[ XmlEnum( "string" ) ]
		String,
		[ XmlIgnore ] Dec = Decimal
	} ;
	public enum NautilusType
	{
		[ XmlEnum( "uint8_t" ) ]
		uint8_t,
		[ XmlEnum( "int8_t" ) ]
		int8_t,
		[ XmlEnum( "uint16_t" ) ]
		uint16_t,
		[ XmlEnum( "int16_t" ) ]
		int16_t,
		[ XmlEnum( "uint32_t" ) ]
		uint32_t,
		[ XmlEnum( "int32_t" ) ]
		int32_t,
		/// <summary>
		/// Because char is a C# keyword, the XML name "char" maps to the member named character.
		/// </summary>
		[ XmlEnum( "char" ) ]
		character,
		// Short names the decoders use.
		[ XmlIgnore ] u8 = uint8_t, [ XmlIgnore ] s8 = int8_t, [ XmlIgnore ] u16 = uint16_t,
		[ XmlIgnore ] s16 = int16_t, [ XmlIgnore ] u32 = uint32_t, [ XmlIgnore ] s32 = int32_t
	} ;
}
