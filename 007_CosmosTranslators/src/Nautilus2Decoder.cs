using System;
using System.Collections.Generic;

namespace CosmosTranslators
{
    /// <summary>
    /// A resumable state machine. Each state returns true to continue and false when it needs more
    /// bytes, so input can arrive split at any boundary.
    /// </summary>
    public class Nautilus2Decoder : NautilusDecoder
    {
        public enum DecodingStateType
        { 
            Initialize,
            SearchForSync,
            ReadHeader,
            ReadPayload,
            DecompressPayload,
            ReadCRC,
            ConcatenateAndStore
        }

        enum CompressionType { Uncompressed = 0, RLE = 1, Reserved1 = 2, Reserved2 = 3 };



        byte[] SyncBytes = { (byte)0xBE, (byte)0xEF };
        DecodingStateType DecodingState;
        /// <summary>
        /// Both valid and invalid datagrams go into this queue, and invalid ones carry a
        /// DecodingStatus.
        /// </summary>
        Queue<Nautilus2Datagram> DecodedDatagrams = new Queue<Nautilus2Datagram>();  // datagrams are decoded and added in a state machine so a queue is needed
        Nautilus2Datagram CurrentDatagram;
        List<Nautilus2Datagram> Segments;
        /// <summary>
        /// When false, every segment is emitted on its own and ToString shows it as "Segment".
        /// </summary>
        public bool ConcatenateSegments = true;
        int NextExpectedSegNo;
        int CurrentSegCnt;
        private readonly int DatagramBufferCapacity;


        public Nautilus2Decoder(int DatagramBufferSize)
            : base(DatagramBufferSize)
        {
            DatagramBufferCapacity = DatagramBufferSize;
            Reset();
        }

        public int GetNumberOfDatagrams()
        {
            return DecodedDatagrams.Count;
        }

        public override NautilusDatagram GetNextDatagram()
        {
            if (DecodedDatagrams.Count == 0)
            {
                return null;
            }
            else
            {
                return DecodedDatagrams.Dequeue();
            }
        }

        /// <summary>
        /// Clears any buffered bytes and restarts at sync search. Datagrams already queued are
        /// kept.
        /// </summary>
        public override void Reset()
        {
            DatagramBuffer.Reset();
            DecodingState = DecodingStateType.Initialize;
        }

        public override void DecodeDatagramBytes()
        {
            bool Repeat;

            do
            {
                Repeat = NextState();
            }
            while (Repeat);
        }


        private bool NextState()
        {
            switch(DecodingState)
            {
                case DecodingStateType.Initialize:          return DecodingStateInitialize();

                case DecodingStateType.SearchForSync:        return DecodingStateSearchForSync();

                case DecodingStateType.ReadHeader:         return DecodingStateReadHeader();

                case DecodingStateType.ReadPayload:        return DecodingStateReadPayload();

                case DecodingStateType.DecompressPayload:    return DecodingStateDecompressPayload();

                case DecodingStateType.ReadCRC:            return DecodingStateReadCRC();

                case DecodingStateType.ConcatenateAndStore:  return DecodingStateConcatenateAndStore();


                default:         return false;
            }
        }

        /// <summary>
        /// A fresh datagram object is needed for every frame, because the previous one may already
        /// be in the output queue.
        /// </summary>
        private bool DecodingStateInitialize()
        {
            CurrentDatagram = new Nautilus2Datagram();
            Segments = new List<Nautilus2Datagram>();
            DecodingState = DecodingStateType.SearchForSync;
            NextExpectedSegNo = 0;
            CurrentSegCnt = 0;
            return true;
        }

        /// <summary>
        /// DequeueUntilSequence consumes the two sync bytes, so the header read starts just after
        /// them.
        /// </summary>
        private bool DecodingStateSearchForSync()
        {
            if (DatagramBuffer.DequeueUntilSequence(SyncBytes))
            {
                DecodingState = DecodingStateType.ReadHeader;
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool DecodingStateReadHeader()
        {
            // HeaderSize counts the 2-byte Size field plus the six 1-byte fields. Nothing is
            // dequeued until all of them are present.
            if (DatagramBuffer.Count >= CurrentDatagram.Header.HeaderSize)
            {
                ushort Size;

                DatagramBuffer.DequeueUInt16(out Size);
                CurrentDatagram.Header.Size = Size;
                DatagramBuffer.DequeueByte(out CurrentDatagram.Header.Info);
                DatagramBuffer.DequeueByte(out CurrentDatagram.Header.ID);
                DatagramBuffer.DequeueByte(out CurrentDatagram.Header.Src);
                DatagramBuffer.DequeueByte(out CurrentDatagram.Header.Dest);
                DatagramBuffer.DequeueByte(out CurrentDatagram.Header.SegCnt);
                DatagramBuffer.DequeueByte(out CurrentDatagram.Header.SegNo);

                // Size counts from Info to the end of the payload. For example, if HeaderSize is 8
                // and Size is 10, the payload is 4 bytes.
                int PayloadLength = CurrentDatagram.Header.Size - (CurrentDatagram.Header.HeaderSize - 2); // The -2 means that the size field is not part of the size

                // check the size is correct (65529 is the maximum NCTRSDU or NCTRPDU), covers at least the header fields
                // and the payload fits into the datagram buffer.
                if ((CurrentDatagram.Header.Size > 65529) || (PayloadLength < 0) || (PayloadLength > DatagramBufferCapacity))
                {
                    CurrentDatagram.Valid = false;
                    CurrentDatagram.DecodingStatus = Nautilus2Datagram.DecodingStatusType.InvalidSize;
                    
                    // The datagram is complete, so no additional bytes should be read. The datagram has ben marked as invalid, so it can be added
                    // to decoded list and be transmitted.
                    DecodedDatagrams.Enqueue(CurrentDatagram);
                    DecodingState = DecodingStateType.Initialize;

                    return true;
                }

                // if the decoding is in the initial stage then the following values should be set
                if (CurrentSegCnt == 0)
                {
                    // CurrentSegCnt being 0 marks the start of a new message. A frame whose header
                    // says SegCnt 0 is treated the same as 1 later on.
                    CurrentSegCnt = CurrentDatagram.Header.SegCnt;

                    // the segment count must be 0. Otherwise is it not the first segment of the datagram.
                    if (CurrentDatagram.Header.SegNo == 0)
                    {
                        NextExpectedSegNo = 1;

                        DecodingState = DecodingStateType.ReadPayload;
                    }
                    else
                    {
                        CurrentDatagram.Valid = false;
                        CurrentDatagram.DecodingStatus = Nautilus2Datagram.DecodingStatusType.FirstSegNoNotZero;
                        
                        // The datagram is complete, so no additional bytes should be read. The datagram has ben marked as invalid, so it can be added
                        // to decoded list and be transmitted.
                        DecodedDatagrams.Enqueue(CurrentDatagram);
                        DecodingState = DecodingStateType.Initialize;
                    }
                }
                else
                {
                    // if not in the initial state, then the datagram is segmented and more bytes can be expected. Check that the new segment.
                    // if the segment count, the sync number and additional first header fields match and the segment count matches.
                    if ((CurrentDatagram.Header.SegNo == NextExpectedSegNo) &&
                        (CurrentDatagram.Header.Info == Segments[0].Header.Info) &&
                        (CurrentDatagram.Header.SegCnt == Segments[0].Header.SegCnt) &&
                        (CurrentDatagram.Header.Src == Segments[0].Header.Src) &&
                        (CurrentDatagram.Header.Dest == Segments[0].Header.Dest))
                    {
                        NextExpectedSegNo++;
                        DecodingState = DecodingStateType.ReadPayload;
                    }
                    else
                    {
                        CurrentDatagram.Valid = false;
                        CurrentDatagram.DecodingStatus = Nautilus2Datagram.DecodingStatusType.SegmentOrderBroken;

                        // The datagram is complete, so no additional bytes should be read. The datagram has ben marked as invalid, so it can be added
                        // to decoded list and be transmitted.
                        DecodedDatagrams.Enqueue(CurrentDatagram);
                        DecodingState = DecodingStateType.Initialize;
                    }
                }

                return true;
            }

            return false;
        }

        private bool DecodingStateReadPayload()
        {
            int PayloadLength = CurrentDatagram.Header.Size - (CurrentDatagram.Header.HeaderSize - 2); // The -2 means that the size field is not part of the size

            // Waits until the whole payload is buffered. The header already checked PayloadLength
            // against the buffer capacity.
            if (DatagramBuffer.Count >= PayloadLength)
            {
                DatagramBuffer.DequeueBytes(PayloadLength, out CurrentDatagram.Payload);
                DecodingState = DecodingStateType.ReadCRC;
                return true;
            }

            return false;
        }

        private bool DecodingStateReadCRC()
        {
            // can only read one byte, so the buffer must have more than 0 bytes in it.
            if (DatagramBuffer.Count > 0)
            {
                DatagramBuffer.DequeueByte(out CurrentDatagram.CRC8CheckSum);

                byte CalculatedCRCValue = CurrentDatagram.CalculateCRC8();

                // The CRC is checked before decompression because it covers the compressed bytes
                // as received.
                if (CalculatedCRCValue != CurrentDatagram.CRC8CheckSum)
                {
                    CurrentDatagram.Valid = false;
                    CurrentDatagram.DecodingStatus = Nautilus2Datagram.DecodingStatusType.CRCError;

                    // The datagram is complete, so no additional bytes should be read. The datagram has been marked as invalid, so it can be added
                    // to decoded list and be transmitted.
                    DecodedDatagrams.Enqueue(CurrentDatagram);
                    DecodingState = DecodingStateType.Initialize;
                }
                else
                { 
                    CurrentDatagram.Valid = true;
                    CurrentDatagram.DecodingStatus = Nautilus2Datagram.DecodingStatusType.DatagramComplete;
                    DecodingState = DecodingStateType.DecompressPayload;
                }

                return true;
            }

            return false;
        }

        private bool DecodingStateDecompressPayload()
        {
            CompressionType Algorithm = (CompressionType)((CurrentDatagram.Header.Info & 24) >> 3);

            switch (Algorithm)
            { 
                case CompressionType.Uncompressed :
                    // nothing to do as the data is uncompressed
                    break;

                case CompressionType.RLE :
                    // The output is limited to MAX_NAUTILIUS_LENGTH bytes. Larger expansions make
                    // the decoder report failure.
                    byte[] DecompressedBuffer = new byte[Nautilus2Datagram.MAX_NAUTILIUS_LENGTH];
                    int DecompressedIndex = 0;

                    if( Galmeria.Cosmos.RunLengthCodec.RunLengthDecoder(CurrentDatagram.Payload, 0, CurrentDatagram.Payload.Length, ref DecompressedBuffer, out DecompressedIndex, Nautilus2Datagram.MAX_NAUTILIUS_LENGTH) )
                    {
                        // Trims the result to the bytes actually produced, so the payload length
                        // matches the real content.
                        CurrentDatagram.Payload = new byte[DecompressedIndex];
                        Array.Copy(DecompressedBuffer, CurrentDatagram.Payload, DecompressedIndex);
                    }
                    else
                    { 
                        CurrentDatagram.Valid = false;
                        CurrentDatagram.DecodingStatus = Nautilus2Datagram.DecodingStatusType.DecompressionFailed;

                        // The error in the decompression is usually caused by an invalid (corupt) datagram that has been detected
                        // by the RLE decoder. The datagram is complete, the bytes in the buffer has been read, and the datagram is invalid.
                        // Mark the datagram with the appropriate decoding type and decode the next datagram.
                        DecodedDatagrams.Enqueue(CurrentDatagram);
                        DecodingState = DecodingStateType.Initialize;
                       
                        return true;
                    }

                    break;

                default :
                        CurrentDatagram.Valid = false;
                        CurrentDatagram.DecodingStatus = Nautilus2Datagram.DecodingStatusType.UnsupportedCompressionType;

                        // At this point the datagram has been decoded correctly, but the decompression 
                        // algorithm is unknown. The datagram is complete, the bytes in the buffer has been read, and the datagram is invalid.
                        // Mark the datagram with the appropriate decoding type and decode the next datagram.
                        DecodedDatagrams.Enqueue(CurrentDatagram);
                        DecodingState = DecodingStateType.Initialize;
                       
                        return true;
            }

            DecodingState = DecodingStateType.ConcatenateAndStore;
            return true;
        }

        private bool DecodingStateConcatenateAndStore()
        {
            // store all datagrams as separated datagrams. This depends on the flag ConcatenateSegments.
            if ((ConcatenateSegments == false) || (CurrentDatagram.Header.SegCnt <= 1))
            {
                DecodedDatagrams.Enqueue(CurrentDatagram);
                DecodingState = DecodingStateType.Initialize;

                return true;
            }

            // store every datagram until all segments has been received. A datagram needs to be stored to know the size of the 
            // concatenated datagram.
            Segments.Add(CurrentDatagram);

            // NextExpectedSegNo has already been advanced past this segment, so equality means the
            // last segment (SegNo SegCnt-1) has just arrived.
            if (NextExpectedSegNo == CurrentSegCnt)
            {
                // The segments were already checked frame by frame while their headers were read,
                // so the return value is not checked here.
                Nautilus2Datagram.ConcatenateSegmentedDatagrams(Segments, out CurrentDatagram);

                DecodedDatagrams.Enqueue(CurrentDatagram);
                DecodingState = DecodingStateType.Initialize;
            }
            else
            {
                CurrentDatagram = new Nautilus2Datagram();
                DecodingState = DecodingStateType.SearchForSync;
            }

            return true;
        }

        /// <summary>
        /// Get the internal decoding state. This is used for testing and verifying when a complete datagram has been
        /// decoded and added to the internal queue.
        /// </summary>
        public DecodingStateType CurrentDecodingState
        {
            get
            {
                return DecodingState;
            }
        }
    }
}
