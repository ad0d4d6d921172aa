/*
 * Describes the Alveo protocol as an object tree that is loaded from XML, saved back to XML and
 * searched. After loading, argument block references are expanded so that every message, response
 * and confirmation has a flat argument list in wire order. FindMessage splits the first header
 * byte into a module opcode and three type bits, finds the module and message, and chooses the
 * message type from the configured direction. FindMatch picks the first match entry whose regular
 * expression fits a descriptor string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Text.RegularExpressions;

namespace CosmosTranslators
{
    /// <summary>
    /// Result of a lookup: the module and message found and the message type chosen for the
    /// direction and type bits.
    /// </summary>
    public class AlveoMessageInfo
    {
        public AlveoModule Module = null;
        public AlveoMessage Message = null;
        public AlveoProtocol.MessageType MessageType = AlveoProtocol.MessageType.Unknown;

        public AlveoMessageInfo(AlveoModule Module, AlveoMessage Message, AlveoProtocol.MessageType MessageType)
        {
            this.Module = Module;
            this.Message = Message;
            this.MessageType = MessageType;
        }
    }

    /// <summary>
    /// The XML root element is named protocol; its attributes and child elements map onto the
    /// fields below.
    /// </summary>
    [XmlRoot("protocol")]
    public class AlveoProtocol : Protocol
    {
        /// <summary>
        /// Values 0 to 7 are exactly those that three type bits can hold, so UseTypeBits maps the
        /// bits straight onto this enum; Unknown lies outside that range.
        /// </summary>
        public enum MessageType
        {
            Request = 0,
            Response = 1,
            Command = 2,
            Notification = 3,
            Confirmation = 4,
            Indication = 5,
            Reserved1 = 6,
            Reserved2 = 7,
            Unknown = 8,

        }

        /// <summary>
        /// ToServer and ToClient fix how a message's declared kind is read. UseTypeBits takes the
        /// type from the top three bits of the module opcode byte instead.
        /// </summary>
        public enum Direction
        {
            [XmlEnum(Name = "ToServer")]
            ToServer,
            [XmlEnum(Name = "ToClient")]
            ToClient,
            [XmlEnum(Name = "UseTypeBits")]
            UseTypeBits
        }

        /// <summary>
        /// The first header byte carries the module opcode in its low five bits and the message
        /// type in its high three.
        /// </summary>
        private const byte ModuleOpCodeBitMask = 0x1F;
        private const byte MessageTypeBitMask = 0xE0;
        private const int MessageTypeBitShift = 5;

        [XmlAttribute("id")]
        public string Id;

        [XmlAttribute("version")]
        public string Version;

        /// <summary>
        /// Match entries in document order; FindMatch returns the first whose pattern fits.
        /// </summary>
        [XmlElement("match")]
        public List<AlveoMatch> Matches;

        [XmlElement("description")]
        public string Description;

        [XmlElement("argblockdef")]
        public List<AlveoArgBlockDef> ArgBlockDefs;
        
        [XmlElement("module")]
        public List<AlveoModule> Modules;

        /// <summary>
        /// Writes the tree as XML. The namespace list with a single empty entry keeps the
        /// serializer from adding the default xsi and xsd declarations to the root.
        /// </summary>
        public static void Save(string FileName, AlveoProtocol Protocol)
        {
            StreamWriter ProtocolSaveFile = new StreamWriter(FileName);

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            XmlSerializer ProtocolXmlSerializer = new XmlSerializer(typeof(AlveoProtocol));
            ProtocolXmlSerializer.Serialize(ProtocolSaveFile, Protocol, ns);
            ProtocolSaveFile.Close();
        }

        /// <summary>
        /// Reads the XML and then expands argument block references, so callers get flat argument
        /// lists ready for decoding.
        /// </summary>
        public static AlveoProtocol Load(string FileName)
        {
            StreamReader ProtocolLoadFile = new StreamReader(FileName);

            XmlSerializer ProtocolXmlSerializer = new XmlSerializer(typeof(AlveoProtocol));
            AlveoProtocol Protocol = (AlveoProtocol)ProtocolXmlSerializer.Deserialize(ProtocolLoadFile);
            ProtocolLoadFile.Close();

            Protocol.ResolveArgblockReferences();

            return Protocol;
        }

        //Replaces all argblock references with the actual data structure and adds the arguments to the lists
        public void ResolveArgblockReferences()
        {
            // Each call appends to the Arguments lists of every message, response and
            // confirmation, so it must run once per loaded tree; a second call would add each
            // argument again.
            foreach (AlveoModule Module in Modules)
            {
                foreach (AlveoMessage Message in Module.Messages)
                {
                    foreach (AlveoArgType ArgType in Message.ArgumentStructure) //Either AlveoArg or AlveoArgBlockRef
                    {
                        ResolveArgument(Message.Arguments, ArgType);
                    }
                }

                // Responses and confirmations have their own argument structures, nested in
                // requests and indications, and are flattened separately.
                IEnumerable<AlveoRequest> Requests = Module.Messages.OfType<AlveoRequest>(); //Module has Messages: List<AlveoMessage>
                foreach (AlveoRequest Request in Requests)
                {
                    foreach (AlveoArgType ArgType in Request.Response.ArgumentStructure) //Either AlveoArg or AlveoArgBlockRef
                    {
                        ResolveArgument(Request.Response.Arguments, ArgType);
                    }
                }

                IEnumerable<AlveoIndication> Indications = Module.Messages.OfType<AlveoIndication>(); //Module has Messages: List<AlveoMessage>
                foreach (AlveoIndication Indication in Indications)
                {
                    foreach (AlveoArgType ArgType in Indication.Confirmation.ArgumentStructure) //Either AlveoArg or AlveoArgBlockRef
                    {
                        ResolveArgument(Indication.Confirmation.Arguments, ArgType);
                    }
                }
            }
        }

        /// <summary>
        /// Block names are qualified by their definition: a reference written as "defs.header"
        /// matches the block with ID header inside the argblockdef with ID defs. Returns null when
        /// nothing matches.
        /// </summary>
        private AlveoArgBlock FindArgBlock(string ArgBlockName)
        {
            foreach (AlveoArgBlockDef ArgBlockDef in ArgBlockDefs)
            {
                foreach (AlveoArgBlock ArgBlock in ArgBlockDef.ArgBlocks)
                {
                    if ((ArgBlockDef.ID + "." + ArgBlock.ID) == ArgBlockName)
                    {
                        return ArgBlock;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A block reference is replaced by that block's arguments in their listed order, and a
        /// plain argument is added as it is, so the flat list follows the XML order. A reference
        /// with no matching block adds nothing.
        /// </summary>
        private void ResolveArgument(List<AlveoArg> Arguments, AlveoArgType ArgType)
        {
            if (ArgType is AlveoArgBlockRef)
            {
                AlveoArgBlockRef ArgBlockRef = (AlveoArgBlockRef)ArgType;
                // The resolved block is kept on the reference as well.
                ArgBlockRef.ArgBlockReference = FindArgBlock(ArgBlockRef.ArgBlockRefName);
                if (ArgBlockRef.ArgBlockReference != null)
                {
                    foreach (AlveoArg Argument in ArgBlockRef.ArgBlockReference.Arguments)
                    {
                        Arguments.Add(Argument);
                    }
                }
            }
            else
            {
                Arguments.Add((AlveoArg)ArgType);
            }
        }

        /// <summary>
        /// Only the low five bits of the first byte select the module, while the message opcode is
        /// compared as the full second byte. Example: header 0x43 0x10 looks up module 0x03 and
        /// message 0x10 with type bits 2, which means Command under UseTypeBits.
        /// </summary>
        public AlveoMessageInfo FindMessage(byte ModuleOpCode, byte MessageOpCode, Direction Direction)
        {
            //Find Module
            byte ModuleOpCodeValue = (byte)(ModuleOpCode & ModuleOpCodeBitMask);
            // OpCode parses the hex string on each access.
            AlveoModule Module = Modules.Find(m => m.OpCode == ModuleOpCodeValue);
            if (Module == null)
            {
                return null;
            }

            //Find Message
            AlveoMessage Message = Module.Messages.Find(m => m.OpCode == MessageOpCode);
            if (Message == null)
            {
                return null;
            }

            byte TypeBitsValue = (byte)((ModuleOpCode & MessageTypeBitMask) >> MessageTypeBitShift);
            MessageType MessageType = DetermineMessageType(Message, Direction, TypeBitsValue);

            return new AlveoMessageInfo(Module, Message, MessageType);
        }

        /// <summary>
        /// With a fixed direction the type follows from the declared kind: toward the server an
        /// indication stands for its confirmation, and toward the client a request stands for its
        /// response. Kinds that do not travel in that direction give Unknown.
        /// </summary>
        private MessageType DetermineMessageType(AlveoMessage Message, Direction Direction, byte TypeBitsValue)
        {
            switch (Direction)
            {
                case AlveoProtocol.Direction.ToServer:
                    {
                        switch (Message.MessageType)
                        {
                            case MessageType.Command:
                                {
                                    return MessageType.Command;
                                }
                            case MessageType.Request:
                                {
                                    return MessageType.Request;
                                }
                            case MessageType.Indication:
                                {
                                    return MessageType.Confirmation;
                                }
                            default:
                                {
                                    return MessageType.Unknown;
                                }
                        }
                    }
                case AlveoProtocol.Direction.ToClient:
                    {
                        switch (Message.MessageType)
                        {
                            case MessageType.Request:
                                {
                                    return MessageType.Response;
                                }
                            case MessageType.Notification:
                                {
                                    return MessageType.Notification;
                                }
                            case MessageType.Indication:
                                {
                                    return MessageType.Indication;
                                }
                            default:
                                {
                                    return MessageType.Unknown;
                                }
                        }
                    }
                case AlveoProtocol.Direction.UseTypeBits:
                    {
                        if (TypeBitsValue <= (byte)AlveoProtocol.MessageType.Reserved2)
                        {
                            return (AlveoProtocol.MessageType)TypeBitsValue;
                        }
                        else
                        {
                            return AlveoProtocol.MessageType.Unknown;
                        }
                    }
                default:
                    {
                        return MessageType.Unknown;
                    }
            }
        }

        /// <summary>
        /// Returns null for a null, empty or whitespace descriptor without testing any pattern.
        /// </summary>
        public AlveoMatch FindMatch(string Descriptor)
        {
            if (string.IsNullOrWhiteSpace(Descriptor))
            {
                return null;
            }

            foreach (AlveoMatch Option in Matches)
            {
                // Regex.Match finds the pattern anywhere in the descriptor unless the pattern
                // itself is anchored.
                if (Regex.Match(Descriptor, Option.Regex).Success)
                {
                    return Option;
                }
            }

            return null;
        }
    }

    public class AlveoMatch
    {
        [XmlAttribute("regex")]
        public string Regex;

        /// <summary>
        /// Keeps UseTypeBits when the attribute is absent.
        /// </summary>
        [XmlAttribute("direction")]
        public AlveoProtocol.Direction Dir = AlveoProtocol.Direction.UseTypeBits;
    }
    public class AlveoArgBlockDef
    {
        [XmlAttribute("id")]
        public string ID;

        [XmlElement("argblock")]
        public List<AlveoArgBlock> ArgBlocks;
    }

    public class AlveoArgBlock
    {
        [XmlAttribute("id")]
        public string ID;

        [XmlElement("arg")]
        public List<AlveoArg> Arguments;
    }

    /// <summary>
    /// Common base so one list can hold both arguments and block references.
    /// </summary>
    public abstract class AlveoArgType
    {
        
    }

    /// <summary>
    /// One protocol argument: its element type, optional size field type, byte order, display view,
    /// optional enum names and fixed element count.
    /// </summary>
    public class AlveoArg : AlveoArgType
    {
        [XmlElement("description")]
        public string Description;

        [XmlAttribute("id")]
        public string ID;

        [XmlAttribute("type")]
        public String Type;

        //If set, this is the type of the size field that precedes the elements in the binary serialisation
        //and holds the actual number of elements
        [XmlAttribute("sizetype")]
        public String SizeType;

        //If the type is a uint32 then this value provides the correct endianess for the serialisation
        [XmlAttribute("endian")]
        public AlveoEndian Endian;

        [XmlAttribute("view")]
        public String View;

        //If this is set then the AlveoArg should be interpreted using the enum list, as it is a uint32
        [XmlElement("enum")]
        public List<AlveoEnum> Enums;

        //Number of elements read when no size type is specified
        //If not specified then it is set to 1
        [XmlAttribute("maxsize")]
        public uint MaxSize = 1;
    }

    /// <summary>
    /// Name shown for an enum-typed argument whose value, read as a uint32, equals Value.
    /// </summary>
    public class AlveoEnum
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("value")]
        public uint Value;
    }

    /// <summary>
    /// Reference to a named argument block, written as the element text; ArgBlockReference is
    /// filled during resolution and is not serialized.
    /// </summary>
    public class AlveoArgBlockRef : AlveoArgType
    {
        [XmlText]
        public string ArgBlockRefName;

        [XmlIgnore]
        public AlveoArgBlock ArgBlockReference;
    }
    
    public class AlveoModule
    {
        [XmlAttribute("id")]
        public string ID;

        [XmlAttribute("opcode")]
        public string OpCodeString;

        /// <summary>
        /// Backed by hex text such as "0x1F"; Convert.ToByte with base 16 accepts the 0x prefix,
        /// and the setter writes two upper-case hex digits.
        /// </summary>
        [XmlIgnore]
        public byte OpCode
        {
            get
            {
                return Convert.ToByte(OpCodeString, 16);
            }
            set
            {
                OpCodeString = string.Format("0x{0:X2}", value);
            }
        }

        /// <summary>
        /// The element name decides which subclass is created, and each subclass constructor sets
        /// its MessageType.
        /// </summary>
        [XmlElement("command", Type = typeof(AlveoCommand))]
        [XmlElement("request", Type = typeof(AlveoRequest))]
        [XmlElement("notification", Type = typeof(AlveoNotification))]
        [XmlElement("indication", Type = typeof(AlveoIndication))]
        public List<AlveoMessage> Messages;
    }

    public class AlveoMessage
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
                OpCodeString = string.Format("0x{0:X2}", value);
            }
        }

        [XmlElement("description")]
        public string Description;

        /// <summary>
        /// The argument structure as written in XML, mixing arguments and block references;
        /// Arguments holds the flattened result.
        /// </summary>
        [XmlElement("arg", Type = typeof(AlveoArg))]
        [XmlElement("argblockref", Type = typeof(AlveoArgBlockRef))]
        public List<AlveoArgType> ArgumentStructure;

        [XmlIgnore]
        public List<AlveoArg> Arguments = new List<AlveoArg>();

        [XmlIgnore]
        public AlveoProtocol.MessageType MessageType = AlveoProtocol.MessageType.Unknown;
    }

    public class AlveoCommand : AlveoMessage
    {
        public AlveoCommand ()
	    {
            MessageType = AlveoProtocol.MessageType.Command;
	    }
    }

    public class AlveoRequest : AlveoMessage
    {
        /// <summary>
        /// Arguments of the reply, resolved separately from the request's own structure.
        /// </summary>
        [XmlElement("response")]
        public AlveoResponse Response;

        public AlveoRequest ()
	    {
            MessageType = AlveoProtocol.MessageType.Request;
	    }
    }

    public class AlveoResponse
    {
        [XmlElement("arg", Type = typeof(AlveoArg))]
        [XmlElement("argblockref", Type = typeof(AlveoArgBlockRef))]
        public List<AlveoArgType> ArgumentStructure;

        [XmlIgnore]
        public List<AlveoArg> Arguments = new List<AlveoArg>();

        /// <summary>
        /// Fixed type for replies; the decoder uses the response arguments when FindMessage yields
        /// Response.
        /// </summary>
        [XmlIgnore]
        public AlveoProtocol.MessageType MessageType = AlveoProtocol.MessageType.Response;
    }

    public class AlveoNotification : AlveoMessage
    {
        public AlveoNotification ()
	    {
            MessageType = AlveoProtocol.MessageType.Notification;
	    }
    }

    public class AlveoIndication : AlveoMessage
    {
        /// <summary>
        /// Arguments of the confirmation that travels toward the server for this indication.
        /// </summary>
        [XmlElement("confirmation")]
        public AlveoConfirmation Confirmation;

        public AlveoIndication ()
	    {
            MessageType = AlveoProtocol.MessageType.Indication;
	    }
    }

    public class AlveoConfirmation
    {
        [XmlElement("arg", Type = typeof(AlveoArg))]
        [XmlElement("argblockref", Type = typeof(AlveoArgBlockRef))]
        public List<AlveoArgType> ArgumentStructure;

        [XmlIgnore]
        public List<AlveoArg> Arguments = new List<AlveoArg>();

        [XmlIgnore]
        public AlveoProtocol.MessageType MessageType = AlveoProtocol.MessageType.Confirmation;
    }
}
