/*
 * Builds the unified-transport version exchange: it sends the local transport and adaptation
 * versions and reads back the peer's four version bytes. IsCompatible compares only the major
 * numbers of each pair.
 */
namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal class VersionOperationUnifiedTransport : OperationUnifiedTransport
    {
        /// <summary>
        /// Oridinary (always given) length of the transport header.
        /// </summary>
        public const int HeaderLength = 6;

        /// <summary>
        /// Compared case-sensitively against "SWD"; any other value, including the default "PIF2",
        /// uses the full read length in the header.
        /// </summary>
        private readonly string transportProtocol;

        /// <summary>
        /// Peer versions stay 0 until a successful ExtractPayload fills them.
        /// </summary>
        private byte slaveTransportVersionMajor;
        private byte slaveTransportVersionMinor;
        private byte slaveAdaptationVersionMajor;
        private byte slaveAdaptationVersionMinor;

        public byte TransportVersionMajor { get; set; }
        public byte TransportVersionMinor { get; set; }
        public byte AdaptationVersionMajor { get; set; }
        public byte AdaptationVersionMinor { get; set; }
        /// <summary>
        /// Minor versions are ignored. Before any successful reply, this is true only when both
        /// local majors are 0.
        /// </summary>
        public bool IsCompatible { get { return TransportVersionMajor == slaveTransportVersionMajor && AdaptationVersionMajor == slaveAdaptationVersionMajor; } }

        public VersionOperationUnifiedTransport(string transportProtocol = "PIF2") : base(AdaptationOperationCode.Version)
        {
            // ReadLength 5 gives a header length of 5 for PIF2 and 4 for SWD.
            ReadLength = 5;
            this.transportProtocol = transportProtocol;
        }

        /// <summary>
        /// Writes a 2-byte header followed by the four local version bytes, 6 bytes in all.
        /// </summary>
        public void AppendPayload(ByteBuffer payload)
        {
            ushort header;
            if (transportProtocol == "SWD")
            {
                header = CreateHeader(Code, (byte)(ReadLength - 1));
            }
            else
            {
                header = CreateHeader(Code, ReadLength);
            }

            payload.AddUInt16(header);
            payload.AddByte(TransportVersionMajor);
            payload.AddByte(TransportVersionMinor);
            payload.AddByte(AdaptationVersionMajor);
            payload.AddByte(AdaptationVersionMinor);
        }

        public string OutgoingVersion()
        {
            return $"{TransportVersionMajor}.{TransportVersionMinor}.{AdaptationVersionMajor}.{AdaptationVersionMinor}";
        }
        public string IncomingVersion()
        {
            return $"{slaveTransportVersionMajor}.{slaveTransportVersionMinor}.{slaveAdaptationVersionMajor}.{slaveAdaptationVersionMinor}";
        }

        /// <summary>
        /// The four peer bytes are read only after the base extraction reports success. On failure
        /// the peer fields keep their previous values.
        /// </summary>
        public override ResponseStatus ExtractPayload(ByteBuffer data)
        {
            ResponseStatus overallStatus = base.ExtractPayload(data);
            if (overallStatus.IsSuccess)
            {
                slaveTransportVersionMajor = data.GetByte();
                slaveTransportVersionMinor = data.GetByte();
                slaveAdaptationVersionMajor = data.GetByte();
                slaveAdaptationVersionMinor = data.GetByte();
            }
            return overallStatus;
        }
    }
}
