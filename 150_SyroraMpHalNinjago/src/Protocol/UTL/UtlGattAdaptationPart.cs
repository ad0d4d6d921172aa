/*
 * Builds and parses frames of the UTL GATT adaptation layer. Control requests (open, close and the
 * two authentication steps) start with a control byte, then the current process ID as four bytes
 * and a channel number or key index, followed by their own fields. Data frames instead start with
 * one byte that packs credits and sequence number, then the payload. Static factory methods fill a
 * temporary instance with the needed properties and call the matching private builder, and
 * DecodeMessageNotification does the reverse for incoming messages.
 */
using System;
using System.Linq;
using System.Text;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal class UtlGattAdaptationPart
    {
        public byte[] Payload { get; set; }
        public uint SequenceNumber { get; set; }
        public uint Credits { get; set; }
        public uint ChannelNumber { get; set; }

        public byte ReasonCode { get; set; }

        public bool IsControlPdu { get; private set; }

        /// <summary>
        /// Only open-channel frames write this byte; the other factories leave it at the Transport
        /// default, which no other frame reads.
        /// </summary>
        private readonly UtlGattEndpoint endpoint;

        public UtlGattAdaptationPart(UtlGattEndpoint gattEndpoint = UtlGattEndpoint.Transport)
        {
            endpoint = gattEndpoint;
        }

        private byte[] CreateClientChallengeFrame(byte[] clientChallenge, byte channelKeyIndex)
        {
            int processId = Environment.ProcessId;

            byte controlFlags = 0x03;

            var frame = new ByteBuffer();

            // Add control flags
            frame.Add(controlFlags);
            // Add process ID
            frame.AddUInt32(processId);
            // Add channelKeyIndex
            frame.AddByte(channelKeyIndex);
            // Add the actual challenge
            frame.AddBytes(clientChallenge);

            frame.Position = 0;
            return frame.ToArray();
        }

        private byte[] CreateServerChallengeFrame(byte[] clientHash, byte channelKeyIndex)
        {
            int processId = Environment.ProcessId;
            byte controlFlags = 0x04;

            var frame = new ByteBuffer();
            // Add control flags
            frame.Add(controlFlags);
            // Add process ID
            frame.AddUInt32(processId);
            // Add channelKeyIndex
            frame.AddByte(channelKeyIndex);
            // Add the actual challenge
            frame.AddBytes(clientHash);

            frame.Position = 0;
            return frame.ToArray();
        }

        private byte[] CreateCloseChannelFrame()
        {
            int processId = Environment.ProcessId;
            byte controlByte = 0x02;
            // Channel numbers above 255 are cut to their low byte by this cast; the same holds for
            // the channel, sequence number and credits of the open frame.
            var channelNumber = (byte)ChannelNumber;

            var frame = new ByteBuffer();
            frame.AddByte(controlByte);
            frame.AddUInt32(processId);
            frame.AddByte(channelNumber);
            // The close frame is seven bytes: control byte, process ID, channel and reason.
            frame.AddByte(ReasonCode);
            frame.Position = 0;
            return frame.ToArray();
        }

        private byte[] CreateOpenChannelFrame()
        {
            var processId = Environment.ProcessId;

            byte controlByte = 0x01;
            var channelNumber = (byte)ChannelNumber;
            var startingSequenceNumber = (byte)SequenceNumber;
            var maximumCredits = (byte)Credits;

            var frame = new ByteBuffer();
            frame.AddByte(controlByte);
            frame.AddUInt32(processId);
            frame.AddByte(channelNumber);
            frame.AddByte(startingSequenceNumber);
            frame.AddByte(maximumCredits);
            // The endpoint is the last of nine bytes, after the control byte, process ID, channel,
            // starting sequence number and credit limit.
            frame.AddByte((byte)endpoint);
            frame.Position = 0;

            return frame.ToArray();
        }

        private byte[] CreateDataFrame()
        {
            byte controlByte = Convert.ToByte(CreateControlByte(SequenceNumber, Credits));

            var frame = new ByteBuffer();
            frame.AddByte(controlByte);
            // A null payload yields a frame holding only the control byte.
            if (Payload != null)
            {
                frame.AddBytes(Payload);
            }
            frame.Position = 0;
            return frame.ToArray();
        }

        public static byte CreateControlByte(uint sequenceNumber, uint credits)
        {
            // Both values must fit in four bits because they share one byte.
            if (sequenceNumber > 15)
            {
                throw new InvalidOperationException($"The value of sequence number {sequenceNumber} is invalid. Max value 15 allowed. ");
            }

            if (credits > 15)
            {
                throw new InvalidOperationException($"The value of credits {credits} is invalid. Max value 15 allowed.");
            }
            // Credits go in the high nibble and the sequence number in the low one. Example:
            // sequence 3 with 5 credits gives (5 << 4) | 3 = 0x53.
            uint controlByteValue = (credits << 4) | sequenceNumber;
            return (byte)controlByteValue;
        }

        /// <summary>
        /// Sequence number and credits are written here as whole bytes, so unlike in data frames
        /// they are not limited to 15.
        /// </summary>
        public static byte[] CreateOpenRequest(uint channelNumber, uint maxClientCredits, uint initialSequenceNumber, UtlGattEndpoint gattEndpoint)
        {
            var remote = new UtlGattAdaptationPart(gattEndpoint)
            {
                ChannelNumber = channelNumber,
                Credits = maxClientCredits,
                SequenceNumber = initialSequenceNumber,
            };
            return remote.CreateOpenChannelFrame();
        }

        public static byte[] CreateCloseRequest(uint channelNumber, UtlClientReasonToClose clientReasonToClose)
        {
            // Only the channel and reason are set; the close frame carries no sequence number or
            // credits.
            var frame = new UtlGattAdaptationPart
            {
                ReasonCode = (byte)clientReasonToClose,
                ChannelNumber = channelNumber,
            };
            return frame.CreateCloseChannelFrame();
        }

        public static byte[] CreateDataRequest(uint sequenceNumber, uint credit, byte[] data)
        {
            var remote = new UtlGattAdaptationPart
            {
                SequenceNumber = sequenceNumber,
                Credits = credit,
                Payload = data,
            };
            return remote.CreateDataFrame();
        }

        public static byte[] CreateBeginAuthenticateRequest(uint channelNumber, byte[] clientChallenge, byte channelKeyIndex)
        {
            var frame = new UtlGattAdaptationPart
            {
                ChannelNumber = channelNumber,
            };

            return frame.CreateClientChallengeFrame(clientChallenge, channelKeyIndex);
        }

        public static byte[] CreateEndAuthenticateRequest(uint channelNumber, byte[] clientHash, byte channelKeyIndex)
        {
            var frame = new UtlGattAdaptationPart
            {
                ChannelNumber = channelNumber,
            };

            return frame.CreateServerChallengeFrame(clientHash, channelKeyIndex);
        }

        public static UtlGattAdaptationPart DecodeMessageNotification(byte[] data)
        {
            var buffer = new ByteBuffer(data);
            var ret = new UtlGattAdaptationPart();

            // First byte is SequenceNumber and Credits
            byte controlByte = buffer.GetByte();
            // Example: 0x52 decodes to 5 credits and sequence number 2; everything after the first
            // byte becomes the payload.
            ret.Credits = (uint)controlByte >> 4;
            ret.SequenceNumber = (uint)controlByte & 0x0F;

            // Decode payload + Check if Control PDU
            ret.Payload = buffer.GetBytes(buffer.Remaining);
            // A credits nibble of 15 marks a control PDU, so 0xF2 is flagged as control while 0x52
            // is not.
            ret.IsControlPdu = ret.Credits == 15;

            return ret;
        }

        public static string StatusByteToUtlStatusCode(byte statusByte)
        {
            // The top three bits become the first number, and clearing them leaves the low five
            // bits as the second. Example: 0x45 gives 2 and 5, so "2.5".
            int first = statusByte >> 5;
            int second = statusByte & ~(first << 5);
            return $"{first}.{second}";
        }
    }
}
