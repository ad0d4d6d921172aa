/*
 * Get-target-parameters operation that reads five size values reported by the target and exposes
 * them as properties.
 */
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    [SuppressMessage("Maintainability", "CA1515:CA1515 - Types can be marked as internal", Justification = "Needed to by MSTest")]
    public class OperationTargetParams : OperationAurora
    {
        /// <summary>
        /// Ten response bytes are counted for this operation; ExtractPayload reads nine of them as
        /// fields, 2 + 1 + 2 + 2 + 2.
        /// </summary>
        public override int ContributeReadSize => 10;

        public int CyclicMemorySize { get; private set; }

        public int MailboxSize { get; private set; }

        public int OpQueueScratchpadSize { get; private set; }

        public int TxSize { get; private set; }

        public int RxSize { get; private set; }

        public override string Name { get; set; } = "Get Target Parameters";

        public OperationTargetParams() : base(OperationCodeAurora.GetTargetParams)
        {
        }

        /// <summary>
        /// Fields are read in the fixed order below; MailboxSize is a single byte, the others are
        /// two-byte values.
        /// </summary>
        public override void ExtractPayload(ByteBuffer payload)
        {
            CyclicMemorySize = payload.GetUInt16();
            MailboxSize = payload.GetByte();
            OpQueueScratchpadSize = payload.GetUInt16();
            TxSize = payload.GetUInt16();
            RxSize = payload.GetUInt16();
        }

        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }

    }
}
