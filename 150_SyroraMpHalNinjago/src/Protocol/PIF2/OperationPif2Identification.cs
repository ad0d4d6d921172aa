namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    /// <summary>
    /// Pif2 Identification operation.
    /// </summary>
    public class OperationPif2Identification : OperationPif2
    {
        /// <summary>
        /// Gets the PIF revision.
        /// </summary>
        public byte PifRevision { get; private set; }

        /// <summary>
        /// Gets the PIF compatibility.
        /// </summary>
        public byte PifCompatibility { get; private set; }

        /// <summary>
        /// Gets the chip family.
        /// </summary>
        public byte ChipFamily { get; private set; }

        /// <summary>
        /// Gets the chip revision.
        /// </summary>
        public byte ChipRevision { get; private set; }

        /// <summary>
        /// Gets the nvram file number.
        /// </summary>
        public byte NvramFileNumber { get; private set; }

        /// <summary>
        /// Gets the PIF2 firmware version.
        /// </summary>
        public byte Pif2FwVersion { get; private set; }

        /// <summary>
        /// Gets the PIF2 state.
        /// </summary>
        public byte Pif2State { get; private set; }

        /// <summary>
        /// Gets the PIF accesses.
        /// </summary>
        public byte PifAccesses { get; private set; }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public byte FwVersion { get; private set; }

        /// <summary>
        /// Gets the firmware state0.
        /// </summary>
        public byte FwState0 { get; private set; }

        /// <summary>
        /// Gets the firmware state1.
        /// </summary>
        public byte FwState1 { get; private set; }

        /// <summary>
        /// Reply body is 11 bytes, one for each property, read in the order they are declared.
        /// </summary>
        public OperationPif2Identification()
          : base(Pif2MessageType.Identification)
        {
        }

        /// <inheritdoc cref="IOperationPif2.ContributeReadSize"/>
        public override int ContributeReadSize => 11;

        /// <inheritdoc cref="IOperationPif2.ExtractPayload"/>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // Field order must match the instrument's reply layout; moving one line shifts every
            // field after it.
            PifRevision = payload.GetByte();
            PifCompatibility = payload.GetByte();
            ChipFamily = payload.GetByte();
            ChipRevision = payload.GetByte();
            NvramFileNumber = payload.GetByte();
            Pif2FwVersion = payload.GetByte();
            Pif2State = payload.GetByte();
            PifAccesses = payload.GetByte();
            FwVersion = payload.GetByte();
            FwState0 = payload.GetByte();
            FwState1 = payload.GetByte();
        }
    }
}
