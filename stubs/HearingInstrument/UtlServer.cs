// Stand-in for a hearing instrument: the UTL server it answers on its wired link (adaptation, transport, messages, services).
using System.Formats.Cbor;

namespace HearingInstrument.StandIn
{
    /// <summary>
    /// The instrument's UTL server on the wired link. Each firmware write carries one adaptation operation (a 16-bit
    /// header: the code in the top 4 bits, a length in the low 12; version 1, connect 4, disconnect 5, put/get 0), whose
    /// answer the next firmware read fetches: a status byte (the group in the top 3 bits, the detail in the low 5; 2.0 is
    /// OK) and the operation's data. Put/get carries transport parts both ways (frame byte: frame type, final flag, first
    /// of many; 16-bit payload length; the total length of a first of many; the operation code and identifier of a control
    /// part); a final part ends one message frame (frame byte: frame type, message type, flags; identifier; service
    /// handle; the code of a header frame). A request's last frame ends the message, which the service of its handle
    /// answers (handle 0 code 1 is the service discovery); the answer waits for the next put/get that reads it.
    /// </summary>
    public sealed class UtlServer
    {
        private const byte Ok = 0x40;
        private const byte ClientErrorForbidden = 0x83;
        private const byte Refused = 0xC1;
        private const byte ServerErrorNotImplemented = 0xA1;
        private const byte ServiceUnavailable = 0xA3;
        private const int AdaptationMtu = 512;
        private const int TransportMtu = 128;
        private const int ReplyPduSize = 256;
        private const byte FinalPart = 0x20;
        private const byte FirstOfMany = 0x08;
        private const byte EndMessage = 0x02;

        private readonly Dictionary<byte, UtlService> services = new();
        private readonly Queue<byte[]> replies = new();
        private readonly List<byte> frame = new();
        private List<byte> content;
        private byte requestHandle;
        private byte requestIdentifier;
        private byte requestCode;
        private int? transaction;

        /// <summary>
        /// The instrument's services: the session service 0x02000001 1.0 (open session 0x01 with the session type in its
        /// first byte, which only a ready application (FwState1 0x0F) opens, close session 0x02, open transaction pipeline
        /// 0x03 within a session, verify instrument 0x04: the instrument's serial number in 32 bits and whether a session is
        /// required in the top bit of the next byte, start transaction 0x05 with its 16-bit id within a session, commit
        /// transaction 0x06 of the started id; a refusal is the context-specific client error 6.1) and the detect-info
        /// service 0x02000004 1.0, whose version operation (0x01) answers the service version as CBOR ({"version": [major,
        /// minor]}) and whose detect-info operation (0x00) answers the instrument's HIID and its application state as CBOR
        /// ({"HIID": {1001: version, key: entry, ...}, "AppState": {"DFU": {"UpdateStatus": "None", "ActiveUpdate": false}}}:
        /// no firmware update under way; see <see cref="WriteHiid"/>); the firmware update service dfu_server 0x0200000A 1.0,
        /// which opens the update session (0x01).
        /// </summary>
        public UtlServer(HearingInstrumentDevice instrument)
        {
            Add(0x02000001, new Version(1, 0), new Dictionary<byte, Func<byte[], byte[]>>
            {
                [0x01] = request =>
                {
                    if (instrument.FwState1 != 0x0F)
                    {
                        return null;
                    }

                    SessionType = request.Length > 0 ? request[0] : 0;
                    return [];
                },
                [0x02] = _ => { SessionType = null; return []; },
                [0x03] = _ => SessionType != null ? [] : null,
                [0x05] = request =>
                {
                    if (SessionType == null || transaction != null)
                    {
                        return null;
                    }

                    transaction = request[0] << 8 | request[1];
                    return [];
                },
                [0x06] = request =>
                {
                    bool open = transaction == (request[0] << 8 | request[1]);
                    transaction = null;
                    return open ? [] : null;
                },
                [0x04] = request => (request[0] << 24 | request[1] << 16 | request[2] << 8 | request[3]) == instrument.SerialNumber
                    && (SessionType != null || (request[4] & 0x80) == 0) ? [] : null,
            });
            Add(0x02000004, new Version(1, 0), new Dictionary<byte, Func<byte[], byte[]>>
            {
                [0x01] = _ => Cbor(writer =>
                {
                    writer.WriteStartMap(1);
                    writer.WriteTextString("version");
                    writer.WriteStartArray(2);
                    writer.WriteInt32(1);
                    writer.WriteInt32(0);
                    writer.WriteEndArray();
                    writer.WriteEndMap();
                }),
                [0x00] = _ => Cbor(writer =>
                {
                    writer.WriteStartMap(2);
                    writer.WriteTextString("HIID");
                    WriteHiid(writer, instrument);
                    writer.WriteTextString("AppState");
                    writer.WriteStartMap(1);
                    writer.WriteTextString("DFU");
                    writer.WriteStartMap(2);
                    writer.WriteTextString("UpdateStatus");
                    writer.WriteTextString("None");
                    writer.WriteTextString("ActiveUpdate");
                    writer.WriteBoolean(false);
                    writer.WriteEndMap();
                    writer.WriteEndMap();
                    writer.WriteEndMap();
                }),
            });
            Add(0x0200000A, new Version(1, 0), new Dictionary<byte, Func<byte[], byte[]>>
            {
                [0x01] = _ => [],
            });
        }

        /// <summary>The type of the session a client opened (none while closed).</summary>
        public int? SessionType { get; private set; }

        /// <summary>Whether a client has connected the adaptation layer.</summary>
        public bool Connected { get; private set; }

        /// <summary>The requests the services have answered, by service id and operation code.</summary>
        public List<(uint ServiceId, byte Code)> Answered { get; } = new();

        /// <summary>
        /// Hosts a service under the next handle, with its operations by code (request content to answer content; no
        /// answer refuses the request).
        /// </summary>
        public void Add(uint serviceId, Version version, IReadOnlyDictionary<byte, Func<byte[], byte[]>> operations)
            => services[(byte)(services.Count + 1)] = new UtlService(serviceId, version, operations);

        /// <summary>Runs the adaptation operation of one firmware write and gives its answer.</summary>
        public byte[] Answer(byte[] request)
        {
            int header = request[0] << 8 | request[1];
            int length = header & 0x0FFF;
            switch (header >> 12)
            {
                case 0x01: // version: transport 1.0, adaptation 1.2
                    return [Ok, 1, 0, 1, 2];
                case 0x04: // connect: the adaptation MTU, the smaller of the client's and the instrument's
                    if (Connected)
                    {
                        return [ClientErrorForbidden];
                    }

                    Connected = true;
                    SessionType = null;
                    transaction = null;
                    replies.Clear();
                    frame.Clear();
                    content = null;
                    int mtu = Math.Min(request[2] << 8 | request[3], AdaptationMtu);
                    return [Ok, (byte)(mtu >> 8), (byte)mtu];
                case 0x05: // disconnect
                    Connected = false;
                    return [Ok];
                case 0x00 when Connected: // put/get: the length asks for the data the last answer announced
                    Receive(request.AsSpan(2).ToArray());
                    byte[] data = length > 0 && replies.Count > 0 ? replies.Dequeue() : [];
                    int available = replies.Count > 0 ? replies.Peek().Length : 0;
                    return [Ok, AdaptationMtu >> 8, AdaptationMtu & 0xFF, (byte)(available >> 8), (byte)available, .. data];
                default:
                    return [ClientErrorForbidden];
            }
        }

        private void Receive(byte[] data)
        {
            var parts = new List<byte>();
            int position = 0;
            while (position + 3 <= data.Length)
            {
                byte frameByte = data[position];
                int length = data[position + 1] << 8 | data[position + 2];
                position += 3 + ((frameByte & FirstOfMany) != 0 ? 2 : 0);
                if (frameByte >> 6 == 0)
                {
                    // Control part: the transport MTU exchange (request 1, answered by 2 with the size and a status).
                    byte identifier = data[position + 1];
                    position += 2 + length;
                    parts.AddRange(TransportPart(FinalPart, [0x02, identifier, TransportMtu >> 8, TransportMtu & 0xFF, Ok]));
                    continue;
                }

                if (frameByte >> 6 == 1)
                {
                    frame.Clear();
                }

                frame.AddRange(data.AsSpan(position, length).ToArray());
                position += length;
                if ((frameByte & FinalPart) != 0)
                {
                    foreach (var reply in ReceiveFrame(frame.ToArray()))
                    {
                        parts.AddRange(reply);
                    }
                }
            }

            Queue(parts);
        }

        private IEnumerable<byte[]> ReceiveFrame(byte[] bytes)
        {
            int frameType = bytes[0] >> 6;
            bool header = frameType != 1;
            if (header)
            {
                requestIdentifier = bytes[1];
                requestHandle = bytes[2];
                requestCode = bytes[3];
                content = new List<byte>();
            }

            content?.AddRange(bytes.AsSpan(header ? 4 : 3).ToArray());
            if ((bytes[0] >> 2 & EndMessage) == 0 || content == null)
            {
                return [];
            }

            var (status, answer) = Serve(requestHandle, requestCode, content.ToArray());
            content = null;
            return Frames(requestIdentifier, requestHandle, status, answer).Select(f => TransportPart((byte)(0x40 | FinalPart), f));
        }

        private (byte Status, byte[] Content) Serve(byte handle, byte code, byte[] request)
        {
            if (handle == 0 && code == 0x01)
            {
                // Service discovery: id (32 bits), handle, version major and minor, status (0xFF available) per service.
                return (Ok, services.SelectMany(s => (byte[])[(byte)(s.Value.Id >> 24), (byte)(s.Value.Id >> 16), (byte)(s.Value.Id >> 8), (byte)s.Value.Id,
                    s.Key, (byte)s.Value.Version.Major, (byte)s.Value.Version.Minor, 0xFF]).ToArray());
            }

            if (!services.TryGetValue(handle, out var service))
            {
                return (ServiceUnavailable, []);
            }

            if (!service.Operations.TryGetValue(code, out var operation))
            {
                return (ServerErrorNotImplemented, []);
            }

            Answered.Add((service.Id, code));
            var answer = operation(request);
            return answer == null ? (Refused, []) : (Ok, answer);
        }

        /// <summary>A response in frames of the transport MTU: a header frame with the status, then data frames; the last ends the message.</summary>
        private static List<byte[]> Frames(byte identifier, byte handle, byte status, byte[] answer)
        {
            var frames = new List<byte[]>();
            int position = 0;
            do
            {
                bool header = frames.Count == 0;
                int size = Math.Min(answer.Length - position, TransportMtu - (header ? 4 : 3));
                bool last = position + size == answer.Length;
                byte frameByte = (byte)((header ? 0 : 1) << 6 | 1 << 4 | (last ? 0x03 : 0) << 2);
                frames.Add(header
                    ? [frameByte, identifier, handle, status, .. answer.AsSpan(position, size)]
                    : [frameByte, identifier, handle, .. answer.AsSpan(position, size)]);
                position += size;
            }
            while (position < answer.Length);

            return frames;
        }

        private static byte[] TransportPart(byte frameByte, byte[] payload)
        {
            if (frameByte >> 6 == 0)
            {
                // Control part: code and identifier come before the payload length counts.
                return [frameByte, 0, (byte)(payload.Length - 2), .. payload];
            }

            return [frameByte, (byte)(payload.Length >> 8), (byte)payload.Length, .. payload];
        }

        /// <summary>Whole transport parts are grouped into replies of at most one put/get read each.</summary>
        private void Queue(List<byte> parts)
        {
            var bytes = parts.ToArray();
            int position = 0;
            var pdu = new List<byte>();
            while (position < bytes.Length)
            {
                int partLength = 3 + (bytes[position + 1] << 8 | bytes[position + 2]) + (bytes[position] >> 6 == 0 ? 2 : 0);
                if (pdu.Count > 0 && pdu.Count + partLength > ReplyPduSize)
                {
                    replies.Enqueue(pdu.ToArray());
                    pdu.Clear();
                }

                pdu.AddRange(bytes.AsSpan(position, partLength).ToArray());
                position += partLength;
            }

            if (pdu.Count > 0)
            {
                replies.Enqueue(pdu.ToArray());
            }
        }

        /// <summary>
        /// The HIID the instrument keeps in its HIID file (as on the PIF2 link): the version and the number of device info
        /// entries at 50, then per entry its key, NVRAM file and size (16 bits each) from 56. Written as a map of the version
        /// (key 1001: major, minor) and each entry's key to the content of its file.
        /// </summary>
        private static void WriteHiid(CborWriter writer, HearingInstrumentDevice instrument)
        {
            byte[] header = instrument.ReadNvramFile(instrument.NvramFileNumber, 50, 4);
            int count = header[2] << 8 | header[3];
            byte[] table = instrument.ReadNvramFile(instrument.NvramFileNumber, 56, count * 6);
            writer.WriteStartMap(count + 1);
            writer.WriteInt32(1001);
            writer.WriteByteString(header.AsSpan(0, 2));
            for (int entry = 0; entry < table.Length; entry += 6)
            {
                writer.WriteInt32(table[entry] << 8 | table[entry + 1]);
                writer.WriteByteString(instrument.ReadNvramFile(table[entry + 2] << 8 | table[entry + 3], 0, table[entry + 4] << 8 | table[entry + 5]));
            }

            writer.WriteEndMap();
        }

        private static byte[] Cbor(Action<CborWriter> write)
        {
            var writer = new CborWriter();
            write(writer);
            return writer.Encode();
        }

        private sealed record UtlService(uint Id, Version Version, IReadOnlyDictionary<byte, Func<byte[], byte[]>> Operations);
    }
}
