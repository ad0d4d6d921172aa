/*
 * Builds a raw NVRAM write of a byte array to a 24-bit address; only a status byte comes back.
 */
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    [SuppressMessage("Maintainability", "CA1515:CA1515 - Types can be marked as internal", Justification = "Needed to by MSTest")]
    public class OperationWriteRawNvram : OperationAurora
    {
        public byte[] WriteBytes { get; set; }

        public int Address { get; set; }

        /// <summary>
        /// Three address bytes, two length bytes and the data; e.g. 8 bytes give 13. WriteBytes
        /// must be set before this or AppendPayload is used.
        /// </summary>
        public override int ContributeWriteSize => 3 + 2 + WriteBytes.Length;

        public override int ContributeReadSize => 1;

        public override string Name { get; set; } = "Write Raw NVRAM";

        public OperationWriteRawNvram() : base(OperationCodeAurora.RawNvramWrite)
        {
        }

        public override void AppendPayload(ByteBuffer payload)
        {
            payload.AddUInt24<int>(Address);
            payload.AddUInt16<int>(WriteBytes.Length);
            payload.AddBytes(WriteBytes);
        }

        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
