/*
 * Describes a Nautilus protocol as a tree of classes mapped to XML through XmlSerializer
 * attributes, and Save and Load convert between a file and that tree. A protocol holds one typedef
 * list and a list of modules. Modules may nest and carry commands and events, and commands carry
 * send and receive argument lists. Each argument names a type ID, which is looked up in the
 * typedef list, plus a repeat count and optional names for its values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace CosmosTranslators
{
    [XmlRoot( "protocol" )]
    public class NautilusProtocol
    {
        [XmlAttribute( "version" )]
        public string Version;

        [XmlElement( "typedef" )]
        public NautilusTypedef Typedef;

        [XmlElement( "module" )]
        public List<NautilusModule> Modules;

        public static void Save(string FileName, NautilusProtocol Protocol)
        {
            StreamWriter Writer = new StreamWriter( FileName );

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces( );
            // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding its
            // default xsi and xsd namespace declarations to the root element.
            ns.Add( "", "" );

            XmlSerializer Serializer = new XmlSerializer(typeof(NautilusProtocol));

            Serializer.Serialize( Writer, Protocol, ns);
            Writer.Close( );
        }

        public static NautilusProtocol Load(string FileName)
        {
            NautilusProtocol Protocol = new NautilusProtocol();
            StreamReader Reader = new StreamReader( FileName );

            XmlSerializer Serializer = new XmlSerializer( typeof( NautilusProtocol ) );

            XmlReaderSettings Settings = new XmlReaderSettings();
            // A file containing a DTD makes the reader throw instead of processing it, and with no
            // resolver no external resources are fetched.
            Settings.DtdProcessing = DtdProcessing.Prohibit;
            Settings.XmlResolver = null;
            XmlReader XmlSource = XmlReader.Create( Reader, Settings );

            Protocol = ( NautilusProtocol ) Serializer.Deserialize( XmlSource );
            Reader.Close( );

            return Protocol;
        }
    }

    public class NautilusTypedef
    {
        [XmlElement("type")]
        public List<NautilusTypedefType> Types;     
    }

    public class NautilusTypedefType
    {

        [XmlAttribute("id")]
        public NautilusType ID;

        /// <summary>
        /// The datagram formatter reads a value only for widths 8, 16 and 32; for any other width
        /// nothing is consumed from the payload.
        /// </summary>
        [XmlAttribute("width")]
        public uint Width;

        [XmlAttribute("sign")]
        public NautilusTypedefSignType Sign;

        [XmlAttribute("view")]
        public NautilusTypedefViewType View;
    }

    public class NautilusModule
    {
        /// <summary>
        /// The formatter consumes one payload opcode per nesting level and stops descending at a
        /// module whose child list is empty.
        /// </summary>
        [XmlElement("module", IsNullable=true)]
        public List<NautilusModule> Modules;

        [XmlAttribute("id")]
        public string ID;

        [XmlAttribute("opcode")]
        public string OpCodeString;

        [XmlIgnore]
        public byte OpCode
        {
            get
            {
                // Parses the attribute as base 16, with an optional 0x prefix, so "0x1A" gives 26.
                // Text above FF throws OverflowException.
                return Convert.ToByte(OpCodeString, 16);
            }
            set
            {
                // Writes 0x followed by two uppercase hex digits, so 26 becomes "0x1A" and the
                // getter reads it back unchanged.
                OpCodeString = String.Format("0x{0:X2}", value);
            }
        }

        [XmlElement("command")]
        public List<NautilusCommand> Commands;

        [XmlElement("event")]
        public List<NautilusEvent> Events;
    }

    public class NautilusCommand
    {
        [XmlAttribute("id")]
        public string ID;

        [XmlAttribute("opcode")]
        public string OpCodeString;

        [XmlIgnore]
        public byte OpCode
        {
            get
            {
                return Convert.ToByte(OpCodeString, 16);
            }
            set
            {
                OpCodeString = String.Format("0x{0:X2}", value);
            }
        }

        [XmlElement("description", IsNullable=true)]
        public string Description;

        /// <summary>
        /// Send arguments decode command datagrams, and Receive arguments decode command responses.
        /// </summary>
        [XmlElement("send")]
        public NautilusSend Send;

        [XmlElement("receive")]
        public NautilusReceive Receive;
    }

    public class NautilusSend
    {
        [XmlElement("arg")]
        public List<NautilusArg> Args;
    }

    public class NautilusReceive
    {
        [XmlElement("arg")]
        public List<NautilusArg> Args;
    }

    public class NautilusArg
    {
        /// <summary>
        /// Defaults to 1 when the attribute is absent. It is the number of consecutive values read
        /// for integers, or the number of characters for char; sizes above 1 are printed in braces.
        /// </summary>
        [XmlAttribute("size")]
        public int Size = 1;

        [XmlAttribute("id")]
        public string ID;

        [XmlAttribute("type")]
        public NautilusType Type;

        [XmlElement("description", IsNullable=true)]
        public string Description;

        [XmlElement("enum")]
        public List<NautilusEnum> Enums;
    }

    public class NautilusEnum
    {
        [XmlAttribute("name")]
        public string Name;

        /// <summary>
        /// Matched against the decoded value widened to long, so a negative signed value never
        /// matches any enum entry.
        /// </summary>
        [XmlAttribute("value")]
        public uint Value;
    }


}
