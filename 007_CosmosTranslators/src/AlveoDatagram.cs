/*
 * Holds one Alveo datagram: its two opcode bytes, the message description looked up from the
 * protocol, the bytes read for each argument and the received CRC byte. The constructor resolves
 * the opcodes against the protocol once, and the decoder then fills Arguments and CRC. ToString
 * checks the CRC by recomputing it over the opcodes and every stored byte array. It then renders
 * each argument by putting its bytes into the machine's byte order and passing them to the type
 * handler or to the argument's enum table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CosmosTranslators
{
    public class AlveoDatagram : IDatagram
    {
        /// <summary>
        /// One argument as received: its protocol description and the byte arrays read for it, one
        /// array per element, each still in wire byte order.
        /// </summary>
        public class Argument
        {
            public AlveoArg ArgumentInfo;                   //Note: If SizeType has value then the size bytes are ArgumentData[0]
                                                            //This is irrespective of if the size has endian byte order applied
            public List<byte[]> ArgumentData;               
                                                            
            public Argument(AlveoArg ArgumentInfo, List<byte[]> ArgumentData)
            {
                this.ArgumentInfo = ArgumentInfo;
                this.ArgumentData = ArgumentData;
            }
        }
   
        /// <summary>
        /// Checksum byte as read from the wire, set by the decoder after all arguments; IsValid
        /// compares it with the value recomputed from the other fields.
        /// </summary>
        public byte CRC;

        private byte ModuleOpCodeValue;
        private byte CommandOpCodeValue;
        public byte ModuleOpCode { get { return ModuleOpCodeValue; } }
        public byte CommandOpCode { get { return CommandOpCodeValue; } }
        
        private AlveoMessageInfo MessageInfoValue = null;
        public AlveoMessageInfo MessageInfo { get { return MessageInfoValue; } }
        public AlveoProtocol.MessageType MessageType { get { return MessageTypeValue; } }
        private AlveoProtocol.MessageType MessageTypeValue = AlveoProtocol.MessageType.Unknown;

        public List<Argument> Arguments = new List<Argument>();

        AlveoProtocol Protocol;
        ITypeHandler TypeHandler;
        AlveoProtocol.Direction Direction;

        /// <summary>
        /// Looks the opcodes up once. When the protocol has no module or message for them,
        /// MessageInfo stays null and MessageType is Unknown, and the decoder then skips parsing
        /// the body.
        /// </summary>
        public AlveoDatagram(byte ModuleOpCode, byte CommandOpCode, AlveoProtocol Protocol, AlveoProtocol.Direction Direction, ITypeHandler TypeHandler)
        {
            this.Protocol = Protocol;
            this.TypeHandler = TypeHandler;
            this.Direction = Direction;

            ModuleOpCodeValue = ModuleOpCode;
            CommandOpCodeValue = CommandOpCode;

            MessageInfoValue = Protocol.FindMessage(ModuleOpCodeValue, CommandOpCodeValue, Direction);
            if (MessageInfoValue == null)
            {
                MessageTypeValue = AlveoProtocol.MessageType.Unknown;
            }
            else
            {
                MessageTypeValue = MessageInfoValue.MessageType;
            }
        }

        /// <summary>
        /// Gives a single line of the form "Type: Module.Message arg=value ..." for display; an
        /// unknown message or a CRC mismatch is reported instead of the arguments.
        /// </summary>
        public override string ToString()
        {
            if (MessageInfo == null)
            {
                return "<Unknown>";
            }
            if (!IsValid())
            {
                return "<CRC error>";
            }
            else
            {
                StringBuilder builder = new StringBuilder();

                // Pads the message type name to twelve characters so the module and message names
                // line up across lines.
                builder.Append(string.Format("{0,-12}{1}", MessageType.ToString(), ": "));
                builder.Append(MessageInfoValue.Module.ID);
                builder.Append(".");
                builder.Append(MessageInfoValue.Message.ID);
                builder.Append(" ");
                foreach (Argument arg in Arguments)
                {
                    builder.Append(arg.ArgumentInfo.ID);
                    builder.Append("=");
                    // Braces are used for arrays and for every sized argument, even one holding a
                    // single element, so a size-typed argument is always shown as a list.
                    if (arg.ArgumentData.Count > 1 || arg.ArgumentInfo.SizeType != null)
                    {
                        builder.Append("{");

                        int StartIndex = 0;
                        if (arg.ArgumentInfo.SizeType != null)
                        {
                            StartIndex = 1; //The number of elements in the array is stored in this index so we don't print it
                        }

                        // All elements except the last are written with a trailing separator, and
                        // the last is written below without one. With size bytes plus three
                        // elements, Count is 4, this loop prints indices 1 and 2, and index 3
                        // follows.
                        for (int i = StartIndex; i < arg.ArgumentData.Count - 1; i++)
                        {
                            byte[] ArgValue = arg.ArgumentData[i];
                            byte[] ArgValueEndianOrder = ConvertToNativeEndian(ArgValue, arg.ArgumentInfo.Endian);
                            builder.Append(ConvertArgumentToString(arg, ArgValueEndianOrder));
                            
                            builder.Append(", ");
                        }

                        // When a sized argument holds only its size bytes (a count of zero), Count
                        // equals StartIndex and the braces stay empty.
                        if (arg.ArgumentData.Count > StartIndex)
                        {
                            builder.Append(GetEndianOrderedArgumentString(arg, arg.ArgumentData.Count - 1));
                        }
                        
                        builder.Append("}");
                    }
                    else if (arg.ArgumentData.Count > 0)
                    {
                        byte[] ArgValue = arg.ArgumentData[0];
                        byte[] ArgValueEndianOrder = ConvertToNativeEndian(ArgValue, arg.ArgumentInfo.Endian);
                        builder.Append(ConvertArgumentToString(arg, ArgValueEndianOrder));
                    }
                    else
                    {
                        builder.Append("<no argument data>");
                    }

                    // Compares references, so a space separates arguments and none follows the
                    // last one.
                    if (arg != Arguments.Last())
                    {
                        builder.Append(" ");
                    }
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Recomputes the checksum on each call, so it reflects any later change to Arguments or
        /// CRC.
        /// </summary>
        public bool IsValid()
        {
            return CRC == CalculateCRC();
        }

        /// <summary>
        /// CRC-8 seeded with 0xFF and chained over the two opcode bytes, then over every stored
        /// byte array in argument order, including the size bytes of sized arguments, which sit at
        /// index 0 of their ArgumentData.
        /// </summary>
        public byte CalculateCRC()
        {
            byte Crc = 0xFF;

            Crc = 0xFF;
            // The opcode bytes are checksummed as received, so the type bits in the module opcode
            // are included.
            Crc = CRC8.ComputeCrc8(new byte[]{ModuleOpCode, CommandOpCode}, Crc);

            foreach (Argument arg in Arguments)
            {
                foreach (byte[] data in arg.ArgumentData)
                {
                    Crc = CRC8.ComputeCrc8(data, Crc);
                }
            }

            return Crc;
        } 

        /// <summary>
        /// Returns the value in the running machine's byte order so the type handler can read it
        /// directly. When no swap is needed the same array is returned; otherwise a reversed copy
        /// is returned.
        /// </summary>
        private byte[] ConvertToNativeEndian(byte[] ArgValue, AlveoEndian ArgEndianess)
        {
           byte[] ArgValueEndianOrder;
           if (System.BitConverter.IsLittleEndian)
           {
               if (ArgEndianess == AlveoEndian.Big)
               {
                   //Reverse ArgValue
                   ArgValueEndianOrder = ArgValue.Reverse().ToArray();
               }
               else
               {
                   //Little endian
                   ArgValueEndianOrder = ArgValue;
               }
           }
           else
           {
               //Native is big endian
               if (ArgEndianess == AlveoEndian.Little)
               {
                   //Reverse ArgValue
                   ArgValueEndianOrder = ArgValue.Reverse().ToArray();
               }
               else
               {
                   //Big endian
                   ArgValueEndianOrder = ArgValue;
               }
           }

           return ArgValueEndianOrder;
        }

        /// <summary>
        /// An argument with an enum list is shown by the name whose value equals the element read
        /// as a uint32, or by a marker and the decimal number when no name matches. Any other
        /// argument is formatted by the type handler from its type and view.
        /// </summary>
        private string ConvertArgumentToString(Argument Arg, byte[] ArgValueEndianOrder)
        {
            string ReturnData;

            if (Arg.ArgumentInfo.Enums.Count > 0)
            {
                uint EnumValue;
                string EnumName = null;
                if(TypeHandler.ToUint32(ArgValueEndianOrder, out EnumValue))
                {
                    AlveoEnum FoundEnum = Arg.ArgumentInfo.Enums.Find(e => e.Value == EnumValue);
                    if (FoundEnum != null)
                    {
                        EnumName = FoundEnum.Name;
                    }
                    else
                    {
                        EnumName = "<Enum not found> " + EnumValue.ToString("D");
                    }
                }
                else
                {
                    // Reached when the type handler cannot read the bytes as a uint32.
                    EnumName = "<No value bytes available>";
                }

                ReturnData = EnumName;
            }
            else
            {
                ReturnData = TypeHandler.ToString(Arg.ArgumentInfo.Type, Arg.ArgumentInfo.View, ArgValueEndianOrder);
            }

            return ReturnData;
        }

        /// <summary>
        /// Formats element i of the argument after byte-order conversion, with the same steps as
        /// the loop in ToString.
        /// </summary>
        private string GetEndianOrderedArgumentString(Argument Arg, int i)
        {
            byte[] ArgValue = Arg.ArgumentData[i];
            byte[] ArgValueEndianOrder = ConvertToNativeEndian(ArgValue, Arg.ArgumentInfo.Endian);
            string ArgString = ConvertArgumentToString(Arg, ArgValueEndianOrder);
            return ArgString;
        }
    }
}
