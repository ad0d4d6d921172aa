using System;
using System.Collections.Generic;

namespace CosmosTranslators
{
    /// <summary>
    /// Byte FIFO that the decoders read datagrams from. It holds at most Capacity bytes; bytes
    /// enqueued beyond that push the oldest ones out. Multi-byte values are little endian.
    /// </summary>
    public class ByteQueue
    {
        private readonly Queue<byte> bytes = new Queue<byte>();

        public ByteQueue(int Capacity)
        {
            this.Capacity = Capacity;
        }

        public int Capacity { get; }

        public int Count => bytes.Count;

        public void Reset()
        {
            bytes.Clear();
        }

        public void EnqueueBytes(byte[] Data)
        {
            if (Data == null)
                return;
            foreach (byte b in Data)
            {
                if (bytes.Count >= Capacity)
                    bytes.Dequeue();
                bytes.Enqueue(b);
            }
        }

        public bool DequeueByte(out byte Value)
        {
            if (bytes.Count < 1)
            {
                Value = 0;
                return false;
            }
            Value = bytes.Dequeue();
            return true;
        }

        public bool DequeueBytes(int Length, out byte[] Value)
        {
            if (bytes.Count < Length)
            {
                Value = null;
                return false;
            }
            Value = new byte[Length];
            for (int i = 0; i < Length; i++)
                Value[i] = bytes.Dequeue();
            return true;
        }

        public bool DequeueUInt16(out ushort Value)
        {
            Value = 0;
            if (!DequeueBytes(2, out byte[] b))
                return false;
            Value = (ushort)(b[0] | (b[1] << 8));
            return true;
        }

        /// <summary>
        /// Drops bytes up to and including the first occurrence of Sequence. When the sequence is
        /// not found, only the bytes that could still start it are kept.
        /// </summary>
        public bool DequeueUntilSequence(byte[] Sequence)
        {
            while (bytes.Count >= Sequence.Length)
            {
                int i = 0;
                foreach (byte b in bytes)
                {
                    if (b != Sequence[i])
                        break;
                    if (++i == Sequence.Length)
                        break;
                }
                if (i == Sequence.Length)
                {
                    for (int k = 0; k < Sequence.Length; k++)
                        bytes.Dequeue();
                    return true;
                }
                bytes.Dequeue();
            }
            return false;
        }

        public byte[] GetAvailableBytes()
        {
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// Base of the byte-stream decoders: bytes go into DatagramBuffer (through the optional
    /// deframer), DecodeDatagramBytes turns them into datagrams, GetNextDatagram hands them out.
    /// </summary>
    public abstract class Decoder
    {
        public IDeframer DataDeframer;
        protected ByteQueue DatagramBuffer;

        protected Decoder(int DatagramBufferSize)
        {
            DatagramBuffer = new ByteQueue(DatagramBufferSize);
        }

        public virtual void AddDatagramBytes(byte[] DatagramBytes)
        {
            if (DataDeframer != null)
            {
                DatagramBytes = DataDeframer.Deframe(DatagramBytes);
            }

            DatagramBuffer.EnqueueBytes(DatagramBytes);
        }

        public abstract void Reset();

        public abstract void DecodeDatagramBytes();

        public abstract IDatagram GetNextDatagram();

        public byte[] GetAvailableBytes()
        {
            return DatagramBuffer.GetAvailableBytes();
        }
    }
}
