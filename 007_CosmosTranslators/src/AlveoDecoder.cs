/*
 * Turns a stream of bytes into AlveoDatagram objects with a state machine that resumes where it
 * stopped whenever more bytes arrive. Each datagram starts with two opcode bytes, which choose an
 * argument list for the resolved message type. Each argument is read either as a fixed MaxSize
 * count of elements or as a size field followed by that many elements, and one CRC byte ends the
 * datagram. A state handler returns false only when the buffer holds too few bytes, which ends the
 * loop in DecodeDatagramBytes. Finished datagrams wait in a queue until GetNextDatagram takes
 * them, and the Current fields hold the progress of the datagram being built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CosmosTranslators
{
    public class AlveoDecoder : Decoder
    {
        /// <summary>
        /// States of the decoder. Each call of NextState runs the handler for the current state,
        /// which either moves on or returns false to wait for more bytes.
        /// </summary>
        public enum DecodingStateType
        {
            Initialize,
            ReadHeader,
            ProcessNextArgument,
            ReadArgument,
            ReadVariablySizedArgumentsSize,
            ReadCRC
        };

        AlveoProtocol Protocol;
        ITypeHandler TypeHandler;
        /// <summary>
        /// Completed datagrams in arrival order, including header-only ones for unknown messages,
        /// kept until GetNextDatagram removes them.
        /// </summary>
        Queue<AlveoDatagram> DecodedDatagrams = new Queue<AlveoDatagram>();

        AlveoDatagram CurrentDatagram = null;
        DecodingStateType DecodingState = DecodingStateType.Initialize;
        List<AlveoArg> CurrentArguments = null;
        AlveoArg CurrentArgument = null;

        /// <summary>
        /// Bytes per element of the current argument's type.
        /// </summary>
        int CurrentTypeSize = 0;
        /// <summary>
        /// Index of the next entry in CurrentArguments to decode.
        /// </summary>
        int CurrentArgumentIndex = 0;

        int CurrentSizeTypeSize = 0;
        /// <summary>
        /// Raw size field of the current sized argument. It is stored as the first entry of that
        /// argument's data, so the CRC and ToString include it.
        /// </summary>
        byte[] CurrentSizeTypeBytes;

        /// <summary>
        /// Element count for the current argument: MaxSize for a fixed argument, or the value read
        /// from the size field.
        /// </summary>
        uint CurrentNumberOfArguments = 0;

        /// <summary>
        /// Capacity given to the buffer, used to reject a size field whose elements could never all
        /// be buffered at once.
        /// </summary>
        int DatagramBufferCapacity = 0;

        //We instantiate the object this way to allow for multiple decoders for the same port (one for each direction)
        AlveoProtocol.Direction Direction; 

        /// <summary>
        /// DatagramBufferSize sets both the byte queue capacity and the limit checked for sized
        /// arguments.
        /// </summary>
        public AlveoDecoder(int DatagramBufferSize, AlveoProtocol Protocol, AlveoProtocol.Direction Direction, ITypeHandler TypeHandler) : base(DatagramBufferSize)
        {
            DatagramBuffer = new ByteQueue(DatagramBufferSize);
            DatagramBufferCapacity = DatagramBufferSize;
            this.Protocol = Protocol;
            this.TypeHandler = TypeHandler;
            this.Direction = Direction;
        }

        /// <summary>
        /// Resets the byte buffer and restarts at Initialize; datagrams already decoded stay in the
        /// queue.
        /// </summary>
        public override void Reset()
        {
            DatagramBuffer.Reset();
            DecodingState = DecodingStateType.Initialize;
        }

        /// <summary>
        /// Runs states until one needs more bytes than are buffered, so one call may complete
        /// several datagrams or none.
        /// </summary>
        public override void DecodeDatagramBytes()
        {
            while (NextState());
        }

        public override IDatagram GetNextDatagram()
        {
            if (DecodedDatagrams.Count > 0)
            {
                return DecodedDatagrams.Dequeue();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true when the state advanced and another step can run at once, false when
        /// waiting for input.
        /// </summary>
        private bool NextState()
        {
            switch (DecodingState)
            {
                case DecodingStateType.Initialize:
                    {
                        return DecodingStateInitialize();
                    }
                case DecodingStateType.ReadHeader:
                    {
                        return DecodingStateReadHeader();
                    }
                case DecodingStateType.ProcessNextArgument:
                    {
                        return DecodingStateProcessNextArgument();
                    }
                case DecodingStateType.ReadArgument:
                    {
                        return DecodingStateReadArgument();
                    }
                case DecodingStateType.ReadVariablySizedArgumentsSize:
                    {
                        return DecodingStateReadVariablySizeArgumentsSize();
                    }
                case DecodingStateType.ReadCRC:
                    {
                        return DecodingStateReadCRC();
                    }
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Clears the progress of the previous datagram so no value carries into the next one; it
        /// consumes no bytes.
        /// </summary>
        private bool DecodingStateInitialize()
        {
            CurrentDatagram = null;
            CurrentArguments = null;
            CurrentArgument = null;

            CurrentTypeSize = 0;
            CurrentArgumentIndex = 0;

            CurrentSizeTypeSize = 0;
            CurrentSizeTypeBytes = null;

            CurrentNumberOfArguments = 0;

            DecodingState = DecodingStateType.ReadHeader;
            return true;
        }

        /// <summary>
        /// Waits for both opcode bytes before taking either, so a partial header stays in the
        /// buffer.
        /// </summary>
        private bool DecodingStateReadHeader()
        {
            if (DatagramBuffer.Count < 2)
            {
                return false;
            }

            byte CurrentModuleOpCode;
            byte CurrentCommandOpCode;

            DatagramBuffer.DequeueByte(out CurrentModuleOpCode);
            DatagramBuffer.DequeueByte(out CurrentCommandOpCode);

            CurrentDatagram = new AlveoDatagram(CurrentModuleOpCode, CurrentCommandOpCode, Protocol, Direction, TypeHandler);

            if (CurrentDatagram.MessageInfo == null)
            {
                //No info on this module / command so we skip it
                //We can still return the datagram but the bytes won't be parsed
                DecodedDatagrams.Enqueue(CurrentDatagram);
                CurrentDatagram = null;
                DecodingState = DecodingStateType.Initialize;
                // The buffer is reset because the body length of an unknown message cannot be
                // known; decoding continues with the next bytes that arrive.
                DatagramBuffer.Reset();

                return true;
            }

            // Each message type takes its argument list from a different part of the description:
            // responses from the request's Response, and confirmations from the indication's
            // Confirmation. Unknown and reserved types assign nothing, so CurrentArguments stays
            // null.
            switch (CurrentDatagram.MessageType)
            {
                case AlveoProtocol.MessageType.Command:
                    {
                        CurrentArguments = ((AlveoCommand)CurrentDatagram.MessageInfo.Message).Arguments;
                    }
                    break;
                case AlveoProtocol.MessageType.Notification:
                    {
                        CurrentArguments = ((AlveoNotification)CurrentDatagram.MessageInfo.Message).Arguments;
                    }
                    break;
                case AlveoProtocol.MessageType.Indication:
                    {
                        CurrentArguments = ((AlveoIndication)CurrentDatagram.MessageInfo.Message).Arguments;
                    }
                    break;
                case AlveoProtocol.MessageType.Confirmation:
                    {
                        CurrentArguments = ((AlveoIndication)CurrentDatagram.MessageInfo.Message).Confirmation.Arguments;
                    }
                    break;
                case AlveoProtocol.MessageType.Request:
                    {
                        CurrentArguments = ((AlveoRequest)CurrentDatagram.MessageInfo.Message).Arguments;
                    }
                    break;
                case AlveoProtocol.MessageType.Response:
                    {
                        CurrentArguments = ((AlveoRequest)CurrentDatagram.MessageInfo.Message).Response.Arguments;
                    }
                    break;
            }

            // With no argument list the datagram is not queued; only its two header bytes have
            // been consumed.
            if (CurrentArguments == null)
            {
                DecodingState = DecodingStateType.Initialize;
                return true;
            }

            // A message with no arguments goes straight to its CRC byte.
            if (CurrentArguments.Count == 0)
            {
                CurrentArgument = null;
                DecodingState = DecodingStateType.ReadCRC;
            }
            else
            {
                CurrentArgumentIndex = 0;
                DecodingState = DecodingStateType.ProcessNextArgument;
            }
            return true;
        }

        /// <summary>
        /// Selects the next argument description and decides how its element count is found; no
        /// bytes are read here.
        /// </summary>
        private bool DecodingStateProcessNextArgument()
        {
            if (CurrentArgumentIndex < CurrentArguments.Count)
            {
                CurrentArgument = CurrentArguments[CurrentArgumentIndex++];
            }
            else
            {
                CurrentArgument = null;
                DecodingState = DecodingStateType.ReadCRC;
                return true;
            }

            // A fixed argument reads exactly MaxSize elements, one by default. A sized argument
            // first reads a size field that is as wide as its SizeType.
            if (CurrentArgument.SizeType == null)
            {
                CurrentNumberOfArguments = CurrentArgument.MaxSize;

                DecodingState = DecodingStateType.ReadArgument;
            }
            else
            {
                CurrentSizeTypeSize = TypeHandler.SizeOf(CurrentArgument.SizeType);
                
                DecodingState = DecodingStateType.ReadVariablySizedArgumentsSize;
            }

            CurrentTypeSize = TypeHandler.SizeOf(CurrentArgument.Type);
            
            return true;
        }

        private bool DecodingStateReadArgument()
        {
            // Waits until all elements are buffered so the argument is read in one step. For
            // MaxSize 3 and a 2-byte type, at least 6 bytes must be present.
            if (DatagramBuffer.Count < CurrentNumberOfArguments * CurrentTypeSize)
            {
                //We need more data
                return false;
            }

            byte[] CurrentTypeBytes;
            List<byte[]> CurrentArgumentBytes = new List<byte[]>();
            // Puts the size bytes in front of the elements, in the layout that
            // AlveoDatagram.Argument describes.
            if (CurrentArgument.SizeType != null)
            {
               CurrentArgumentBytes.Add(CurrentSizeTypeBytes);
            }
            for (int i = 0; i < CurrentNumberOfArguments; i++)
            {
                DatagramBuffer.DequeueBytes(CurrentTypeSize, out CurrentTypeBytes);
                CurrentArgumentBytes.Add(CurrentTypeBytes);
            }

            CurrentDatagram.Arguments.Add(new AlveoDatagram.Argument(CurrentArgument, CurrentArgumentBytes));

            DecodingState = DecodingStateType.ProcessNextArgument;

            return true;
        }

        /// <summary>
        /// Reads the size field and takes its value as the element count for the following
        /// ReadArgument state.
        /// </summary>
        private bool DecodingStateReadVariablySizeArgumentsSize()
        {
            if (DatagramBuffer.Count < CurrentSizeTypeSize)
            {
                //We need more data
                return false;
            }

            DatagramBuffer.DequeueBytes(CurrentSizeTypeSize, out CurrentSizeTypeBytes);

            uint RepeatCount;

            //The size type field is in the byte order of the argument, so no additional conversion should be necessary

            if (TypeHandler.ToUint32(CurrentSizeTypeBytes, out RepeatCount) &&
                (long)RepeatCount * CurrentTypeSize <= DatagramBufferCapacity)
            {
                // Example: a size of 300 with 4-byte elements needs 1200 bytes and is accepted
                // only if the buffer capacity is at least 1200. The product is computed as long so
                // a large count cannot overflow.
                CurrentNumberOfArguments = RepeatCount;

                DecodingState = DecodingStateType.ReadArgument;
            }
            else
            {
                // If the size cannot be read as a uint32, or its bytes cannot fit in the buffer, the datagram in progress is abandoned
                // unqueued. Its consumed bytes are not restored.
                DecodingState = DecodingStateType.Initialize;
            }

            return true;
        }

        /// <summary>
        /// Stores the trailing checksum in the datagram without checking it; AlveoDatagram.IsValid
        /// judges it later.
        /// </summary>
        private bool DecodingStateReadCRC()
        {
            if (DatagramBuffer.Count < 1)
            {
                //We need more data
                return false;
            }

            DatagramBuffer.DequeueByte(out CurrentDatagram.CRC);

            //Completed datagram
            DecodedDatagrams.Enqueue(CurrentDatagram);
            CurrentDatagram = null;

            DecodingState = DecodingStateType.Initialize;

            return true;
        }
    }
}
