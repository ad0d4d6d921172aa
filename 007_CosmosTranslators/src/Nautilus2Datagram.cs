using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace CosmosTranslators
{
    /// <summary>
    /// One decoded frame: 0xBEEF sync word, header, payload and a trailing CRC-8. Valid and
    /// DecodingStatus together say whether the rest can be trusted.
    /// </summary>
    public class Nautilus2Datagram : NautilusDatagram
    {
        public enum DecodingStatusType
        {
            DatagramIncomplete,     // Again, not enough bytes yet in the datagram so that is is complete (e.g. it can all the header bytes, but not all payload bytes)
            DatagramComplete,       // Datagram is complete
            InvalidSize,            // The length is wrong
            CRCError,               // CRC does not match
            FirstSegNoNotZero,      // If this is the first segment, the segment number should be 0
            SegmentOrderBroken,     // If this is a second segment, the segment number should be 1, for the third 2, and so on.
            UnsupportedCompressionType, // The payload data is compressed but the decoding algorithm is not implemented
            DecompressionFailed     // RLE decompression failed because the source buffer has too few bytes to decode or the destination buffer cannot store all the decompressed bytes.
        }
        /// <summary>
        /// Only meaningful once the decoder has finished with this instance. DatagramIncomplete
        /// means it never reached a verdict.
        /// </summary>
        public DecodingStatusType DecodingStatus;               // if the datagram is invalid, then this states why

        public Nautilus2DatagramHeader Header = new Nautilus2DatagramHeader();
        /// <summary>
        /// Indexed by the low three bits of Header.Info, so it must keep exactly eight entries in
        /// this order.
        /// </summary>
        string[] DatagramInfoStrings = new string[] { "CMD", "RSP", "EVT", "CFM", "UNS", "UNK", "RS1", "RS2" };
             

        public const uint SyncWord = 0xBEEF;
        /// <summary>
        /// Upper bound for an RLE-expanded payload. The decoder sizes its decompression buffer from
        /// this, and a payload that would expand past it is rejected.
        /// </summary>
        public const int MAX_NAUTILIUS_LENGTH = 292;
        /// <summary>
        /// Holds the decompressed bytes once the decoder has passed the DecompressPayload state, so
        /// the CRC in CRC8CheckSum covers the bytes as received, not this content.
        /// </summary>
        public byte[] Payload;              // may also contain the 'D' strings for G3-Telemetry and G3-Alarms
        public byte CRC8CheckSum;

        


        public Nautilus2Datagram()
        {
            DecodingStatus = DecodingStatusType.DatagramIncomplete; // <-- this needs to be changed inside Nautilus2Decoder if the datagram is invalid and even not incomplete.
        }

        /// <summary>
        /// Does not touch DecodingStatus, so a reset datagram still reports its previous status.
        /// </summary>
        public override void Reset()
        {
            Valid = false;
            Header.Reset();
            Payload = null;
            CRC8CheckSum = 0;
        }

        /// <summary>
        /// Raw hex dump of the frame in wire order. Payload must be non-null here, or the loop
        /// below throws.
        /// </summary>
        public override string ToString()
        {
            StringBuilder DatagramString = new StringBuilder();
           

            // BitConverter follows machine byte order; on little-endian hosts 0xBEEF prints as "EF
            // BE", the reverse of the decoder's SyncBytes.
            byte[] SyncWordBytes = BitConverter.GetBytes(SyncWord);

            DatagramString.Append(SyncWordBytes[0].ToString("X2") + " ");
            DatagramString.Append(SyncWordBytes[1].ToString("X2") + " ");

            // Header.Size goes through BitConverter, so the number of bytes it yields depends on
            // its declared type. Only the two lowest-addressed ones are printed.
            byte[] SizeBytes = BitConverter.GetBytes(Header.Size);
            DatagramString.Append(SizeBytes[0].ToString("X2") + " ");
            DatagramString.Append(SizeBytes[1].ToString("X2") + " ");

            DatagramString.Append(Header.Info.ToString("X2") + " ");
            DatagramString.Append(Header.ID.ToString("X2") + " ");
            DatagramString.Append(Header.Src.ToString("X2") + " ");
            DatagramString.Append(Header.Dest.ToString("X2") + " ");
            DatagramString.Append(Header.SegCnt.ToString("X2") + " ");
            DatagramString.Append(Header.SegNo.ToString("X2") + " ");

            for (int i = 0; i < Payload.Length; i++)
            {
                DatagramString.Append(Payload[i].ToString("X2") + " ");
            }

            DatagramString.Append(CRC8CheckSum.ToString("X2"));

            return DatagramString.ToString();
        }

        /// <summary>
        /// Create a nicely formatted string of the datagrams where message definition types are replaced and enums are decoded.
        /// </summary>
        /// <param name="Protocol">Nautilus protocol must be:
        ///   <list type="bullet">
        ///       <item>
        ///         <description><tt>null</tt>: no message definition type replacement and no enum decoding.</description>
        ///       </item>
        ///       <item>
        ///         <description><tt>valid</tt>: message definition type replacement and enum decoding support.</description>
        ///       </item>
        ///   </list>
        /// </param>
        /// <returns>A string of all the parsed datagrams.</returns>
        public string ToString(NautilusProtocol Protocol)
        {
            // The order of these early exits matters: invalid datagrams may have a null Payload,
            // and unconcatenated segments carry no module/opcode prefix.
            if (!Valid)
            {
                return "Invalid Datagram. Decoding Status = " + DecodingStatus.ToString();
            }

            if (Header.SegCnt > 1)              // there is no module id (nor opcode) for this datagram
            {
                return "Segment";
            }

            if (Protocol == null)
            {
                return "No protocol";
            }

            StringBuilder DatagramString = new StringBuilder();

            // Info bits 0-2 select the datagram kind (0..7) and bits 3-4 the compression type
            // (0..3). For example, Info 0x0A gives type 2 (EVT) and compression 1.
            int DatagramType = Header.Info & 7;
            int CompressionType = (Header.Info & 24) >> 3;

            DatagramString.Append(String.Format("[{4} {0, -3}: ({3:D3}) {1:D3}>{2:D3}] ", DatagramInfoStrings[DatagramType], Header.Src, Header.Dest, Header.ID, Nautilus2DatagramHeader.CompressionTypeNames[CompressionType]));

            int PayloadIndex = 0;
            List<NautilusModule> Modules = Protocol.Modules;
            NautilusModule CurrentModule = null;

            // Walks the nested module tree. Each payload byte picks a child module until a module
            // with no children is reached; that leaf owns the commands and events.
            while (Modules != null)
            {
                if (PayloadIndex >= Payload.Length)
                {
                    DatagramString.Append("<Not enough payload data>");
                    break;
                }

                byte ModuleOpcode = Payload[PayloadIndex++];

                CurrentModule = Modules.Find(m => m.OpCode == ModuleOpcode);

                if (CurrentModule != null)
                {
                    DatagramString.Append(CurrentModule.ID);

                    Modules = CurrentModule.Modules;

                    // A module whose child list is empty counts as a leaf and ends the walk.
                    if (Modules.Count == 0)
                    {
                        Modules = null;
                    }

                    DatagramString.Append(".");
                }
                else
                {
                    // The parameterless ToString appends a hex dump, so the raw bytes still reach
                    // the output when decoding stops here.
                    DatagramString.Append("<Unknown Module, opcode = " + ModuleOpcode + ">: " + ToString());
                    break;
                }
            }

            // Also reached when Protocol.Modules is null, because the loop never runs.
            if (CurrentModule == null)
            {
                return DatagramString.ToString();
            }


            if (PayloadIndex >= Payload.Length)
            {
                DatagramString.Append("<Not enough payload data>");
                return DatagramString.ToString();
            }

            byte OpCode = Payload[PayloadIndex++];

            // The reader sees only the bytes after the module path and opcode, so argument offsets
            // start at 0.
            BinaryReader ArgumentReader = new BinaryReader(new MemoryStream(Payload, PayloadIndex, Payload.Length - PayloadIndex));


            switch (DatagramType)
            {
                case 0:     // commands
                    HandleCommands(CurrentModule, OpCode, Protocol.Typedef, ArgumentReader, ref DatagramString);
                    break;

                case 1:     // command responses
                    HandleResponses(CurrentModule, OpCode, Protocol.Typedef, ArgumentReader, ref DatagramString);
                    break;

                case 2:     // events
                    HandleEvents(CurrentModule, OpCode, Protocol.Typedef, ArgumentReader, ref DatagramString);
                    break;

                case 3:     // event confirms
                    HandleEventConfirms(CurrentModule, OpCode, Protocol.Typedef, ArgumentReader, ref DatagramString);
                    break;

                case 4:     // unsupported
                    HandleUnsupported(CurrentModule, OpCode, ref DatagramString);
                    break;

                case 5:     // unknown
                    HandleUnknown(CurrentModule, OpCode, ref DatagramString);
                    break;

                case 6:     // reserved
                case 7:     // reserved
                    HandleReserved(CurrentModule, OpCode, ref DatagramString);
                    break;
            }


            return DatagramString.ToString();
        }


        /// <summary>
        /// Reads arguments in declaration order, so every argument's size must be right for the
        /// ones after it to line up. If the payload runs out, the resulting exception is caught and
        /// a marker is appended in place of the remaining arguments.
        /// </summary>
        private void HandleArguments(List<NautilusArg> Arguments, NautilusTypedef TypeDefs, BinaryReader ArgumentReader, ref StringBuilder DatagramString)
        {
            try
            {
                foreach (NautilusArg Argument in Arguments)
                {
                    DatagramString.Append(Argument.ID + " = ");

                    NautilusTypedefType ReferencedType = TypeDefs.Types.Find(t => t.ID == Argument.Type);

                    if (ReferencedType == null)
                    {
                        DatagramString.Append("<Unknown Type, TypeID = " + Argument.Type + ">: " + ToString());
                    }
                    else
                    {
                        // Arrays (Size > 1) are wrapped in braces. A single value is not.
                        if (Argument.Size > 1)
                        {
                            DatagramString.Append("{");
                        }

                        // Types other than integers and char write only the "ID = " prefix and
                        // consume no bytes, so every later argument is read from a shifted offset.
                        switch (ReferencedType.ID)
                        {
                            case NautilusType.s8:
                            case NautilusType.s16:
                            case NautilusType.s32:
                            case NautilusType.u8:
                            case NautilusType.u16:
                            case NautilusType.u32:
                                HandleIntegerTypes(ReferencedType, ref DatagramString, Argument, ArgumentReader);
                                break;

                            case NautilusType.character:
                                HandleCharacterType(ReferencedType, ref DatagramString, ArgumentReader, Argument);
                                break;
                        }

                        if (Argument.Size > 1)
                        {
                            DatagramString.Append("} ");
                        }


                    }
                }
            }
            catch
            {
                DatagramString.Append("<Not enough payload data for the arguments>");
            }
        }

        /// <summary>
        /// Reads Argument.Size elements of the declared width. The view mismatch only adds a note
        /// and decoding still proceeds. A Width other than 8/16/32 consumes nothing.
        /// </summary>
        private void HandleIntegerTypes(NautilusTypedefType NType, ref StringBuilder DatagramString, NautilusArg Argument, BinaryReader ArgumentReader)
        {
            if (NType.View != NautilusTypedefViewType.Dec)
            {
                DatagramString.Append("<Only the Decimal view is support for the integer types>");
            }

            for (int i = 0; i < Argument.Size; i++)
            {
                switch (NType.Sign)
                {
                    case NautilusTypedefSignType.Unsigned:
                        switch (NType.Width)
                        {
                            case 8:
                                // Every value is widened to long so that unsigned 32-bit values
                                // and negative values can both be matched against enum values.
                                DatagramString.Append((ConvertArgumentValueToString(Argument, (long)ArgumentReader.ReadByte())));
                                break;
                            case 16:
                                DatagramString.Append((ConvertArgumentValueToString(Argument, (long)ArgumentReader.ReadUInt16())));
                                break;
                            case 32:
                                DatagramString.Append((ConvertArgumentValueToString(Argument, (long)ArgumentReader.ReadUInt32())));
                                break;
                        }
                        break;

                    case NautilusTypedefSignType.Signed:
                        switch (NType.Width)
                        {
                            case 8:
                                DatagramString.Append((ConvertArgumentValueToString(Argument, (long)ArgumentReader.ReadSByte())));
                                break;
                            case 16:
                                DatagramString.Append((ConvertArgumentValueToString(Argument, (long)ArgumentReader.ReadInt16())));
                                break;
                            case 32:
                                DatagramString.Append((ConvertArgumentValueToString(Argument, (long)ArgumentReader.ReadInt32())));
                                break;
                        }
                        break;
                }

                if (i != Argument.Size - 1)
                {
                    DatagramString.Append(", ");
                }
            }
            DatagramString.Append(" ");
        }

        /// <summary>
        /// If no enum list is given, or no entry matches, the plain decimal value is used.
        /// Otherwise the first matching name is returned.
        /// </summary>
        private string ConvertArgumentValueToString(NautilusArg Argument, long Value)
        {
            if (Argument.Enums == null)
            {
                return Value.ToString();
            }

            if (Argument.Enums.Count == 0)
            {
                return Value.ToString();
            }

            // Enum values are uint. A negative signed argument never matches, because a widened
            // uint is never negative. For example, -1 stays "-1".
            NautilusEnum ReferencedEnum = Argument.Enums.Find(e => (long)e.Value == Value);

            if (ReferencedEnum == null)
            {
                return Value.ToString();
            }

            return ReferencedEnum.Name;
        }

        /// <summary>
        /// Reads Size chars from the payload and strips trailing NULs, so a fixed-width field such
        /// as "AB\0\0" prints as "AB". Non-trailing NULs are kept.
        /// </summary>
        private void HandleCharacterType(NautilusTypedefType NType, ref StringBuilder DatagramString, BinaryReader ArgumentReader, NautilusArg Argument)
        {
            if (NType.View != NautilusTypedefViewType.String)
            {
                DatagramString.Append("<Only the String view is supported for the type char>");
            }

            DatagramString.Append("\"");

            DatagramString.Append((new String(ArgumentReader.ReadChars(Argument.Size))).TrimEnd(new char[] { (char)0 }));

            DatagramString.Append("\"");
        }

        private void HandleCommands(NautilusModule Module, byte OpCode, NautilusTypedef TypeDefs, BinaryReader ArgumentReader, ref StringBuilder DatagramString)
        {
            NautilusCommand Command = Module.Commands.Find(c => c.OpCode == OpCode);

            if (Command != null)
            {
                DatagramString.Append(Command.ID + " ");

                if (Command.Send != null)
                {
                    HandleArguments(Command.Send.Args, TypeDefs, ArgumentReader, ref DatagramString);
                }
            }
            else
            {
                DatagramString.Append("<Unknown Command, opcode = " + OpCode + ">: " + ToString());
            }
        }

        private void HandleResponses(NautilusModule Module, byte OpCode, NautilusTypedef TypeDefs, BinaryReader ArgumentReader, ref StringBuilder DatagramString)
        {
            NautilusCommand Command = Module.Commands.Find(c => c.OpCode == OpCode);

            if (Command != null)
            {
                DatagramString.Append(Command.ID + " ");

                if (Command.Receive != null)
                {
                    HandleArguments(Command.Receive.Args, TypeDefs, ArgumentReader, ref DatagramString);
                }
            }
            else
            {
                DatagramString.Append("<Unknown Command Response, opcode = " + OpCode + ">: " + ToString());
            }
        }

        private void HandleEvents(NautilusModule Module, byte OpCode, NautilusTypedef TypeDefs, BinaryReader ArgumentReader, ref StringBuilder DatagramString)
        {
            NautilusEvent Event = Module.Events.Find(e => e.OpCode == OpCode);

            if (Event != null)
            {
                DatagramString.Append(Event.ID + " ");

                if (Event.Receive != null)
                {
                    HandleArguments(Event.Receive.Args, TypeDefs, ArgumentReader, ref DatagramString);
                }
            }
            else
            {
                DatagramString.Append("<Unknown Event, opcode = " + OpCode + ">: " + ToString());
            }
        }

        private void HandleEventConfirms(NautilusModule Module, byte OpCode, NautilusTypedef TypeDefs, BinaryReader ArgumentReader, ref StringBuilder DatagramString)
        {
            NautilusEvent Event = Module.Events.Find(e => e.OpCode == OpCode);

            if (Event != null)
            {
                DatagramString.Append(Event.ID + " ");

                if (Event.Confirm != null)
                {
                    HandleArguments(Event.Confirm.Args, TypeDefs, ArgumentReader, ref DatagramString);
                }
            }
            else
            {
                DatagramString.Append("<Unknown Event Confirm, opcode = " + OpCode + ">:" + ToString());
            }
        }

        private void HandleUnsupported(NautilusModule Module, byte OpCode, ref StringBuilder DatagramString)
        {
            DatagramString.Append("<Unsupported Command, opcode = " + OpCode + ">:" + ToString());
        }

        private void HandleUnknown(NautilusModule Module, byte OpCode, ref StringBuilder DatagramString)
        {
            DatagramString.Append("<Unknown Command, opcode = " + OpCode + ">:" + ToString());
        }

        private void HandleReserved(NautilusModule Module, byte OpCode, ref StringBuilder DatagramString)
        {
            DatagramString.Append("<Reserved, OpCode = " + OpCode + ">:" + ToString());
        }

        /// <summary>
        /// The CRC starts at 0xFF and runs over the header fields and then the payload; the sync
        /// word and CRC byte are not included. It uses whatever Payload holds at the time of the
        /// call.
        /// </summary>
        public override byte CalculateCRC8()
        {
            byte CRCValue = 0xFF;

            CRCValue = Header.CalcuateCRC8(CRCValue);
            CRCValue = CRC8.ComputeCrc8(Payload, CRCValue);
            
            return CRCValue;
        }

        /// <summary>
        /// Joins the segments into one datagram with SegCnt 1 and a recomputed Size and CRC.
        /// Returns false when Info/Src/Dest disagree, when SegCnt does not match the list length,
        /// or when SegNo values repeat or leave gaps.
        /// </summary>
        public static bool ConcatenateSegmentedDatagrams(List<Nautilus2Datagram> Segments, out Nautilus2Datagram ConcatenatedDatagram)
        {
            ConcatenatedDatagram = null;

            // check if all the received segments are valid with the same Size, Info, SegCnt, Src, Dest and a unique SegNo.

            // assuming the Segments has already been sorted in an ascending order based on their Header.SegNo (this is done in Nautilus2Decoder)
            // first count all the payload bytes of all the segments and make sure these fields match.
            SortedSet<byte> SegNoSet = new SortedSet<byte>();
            int SegCnt = Segments.Count;
            byte SegmentNo;
            // SegmentNo is a byte, so this loop assumes fewer than 256 segments.
            for (SegmentNo = 0; SegmentNo < SegCnt; SegmentNo++)
            {
                if ((Segments[SegmentNo].Header.Info != Segments[0].Header.Info) ||
                   (Segments[SegmentNo].Header.Src != Segments[0].Header.Src) ||
                   (Segments[SegmentNo].Header.Dest != Segments[0].Header.Dest) ||
                   (Segments[SegmentNo].Header.SegCnt != SegCnt) ||
                   (!SegNoSet.Add(Segments[SegmentNo].Header.SegNo)))
                {
                    break;
                }
            }

            // if all the SegNo are unique then these should contain all the segments.
            if(SegmentNo != SegCnt)
            {
                return false;
            }

            // also check that all the SegNo are found and there are no double segments.
            for (SegmentNo = 0; SegmentNo < SegCnt; SegmentNo++)
            {
                if (!SegNoSet.Contains(SegmentNo))
                {
                    break;
                }
            }

            if (SegmentNo != SegCnt)
            {
                return false;
            }

            // if the code reaches this far, then the SegmentNos are all unique and can be used to calculate the concatenated payload.

            // First create a new datagram header for the concatenated datagram.
            ConcatenatedDatagram = new Nautilus2Datagram();
            ConcatenatedDatagram.Valid = true;
            ConcatenatedDatagram.DecodingStatus = DecodingStatusType.DatagramComplete;
            ConcatenatedDatagram.Header.Info = Segments[0].Header.Info;                // Info is copied from the first segment (SegNo = 0)
            ConcatenatedDatagram.Header.ID = Segments[0].Header.ID;                    // ID is copied from the first segment (SegNo = 0)
            ConcatenatedDatagram.Header.SegNo = 0;                                     // this will be the concatenated datagram so set SegNo to 0
            ConcatenatedDatagram.Header.SegCnt = 1;                                     // this will be the concatenated datagram so set the segment count to 1
            ConcatenatedDatagram.Header.Src = Segments[0].Header.Src;                  // Src is copied from the first segment (SegNo = 0)
            ConcatenatedDatagram.Header.Dest = Segments[0].Header.Dest;                // Dest is copied from the first segment (SegNo = 0)


            int PayloadLength = 0;
            for (SegmentNo = 0; SegmentNo < SegCnt; SegmentNo++)
            {
                PayloadLength += Segments[SegmentNo].Payload.Length;
            }

            ConcatenatedDatagram.Payload = new byte[PayloadLength];

            int CurrentIndex = 0;
            for (SegmentNo = 0; SegmentNo < SegCnt; SegmentNo++)
            {
                // The lookup is by SegNo rather than list position, so payloads are joined in
                // segment order even if the list is unsorted.
                Nautilus2Datagram ReferencedDatagram = Segments.Find(d => d.Header.SegNo == SegmentNo);
                Buffer.BlockCopy(ReferencedDatagram.Payload, 0, ConcatenatedDatagram.Payload, CurrentIndex, ReferencedDatagram.Payload.Length);
                CurrentIndex += ReferencedDatagram.Payload.Length;
            }

            // From NAUTILUS-DS-S2K-37100-10 - Generic Nautilus 2.0 User manual
            //  Size=0x012A: Indicates the size of the whole STX-PDU above (starting from INFO, not from STX) in
            //               octets, except the CRC
            ConcatenatedDatagram.Header.Size = PayloadLength + (ConcatenatedDatagram.Header.HeaderSize - 2);

            // The CRC is recomputed over the joined payload, which is already decompressed, so it
            // will not match any CRC that came off the wire.
            ConcatenatedDatagram.CRC8CheckSum = ConcatenatedDatagram.CalculateCRC8();


            return true;
        }
    }
}
