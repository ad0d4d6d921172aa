namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    /// <summary>
    /// Pif2 Firmware write operation.
    /// </summary>
    public class OperationPif2FirmwareWrite : OperationPif2
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used without Create, and sizing then
        /// throws.
        /// </summary>
        private byte[] writeBytes;

        public OperationPif2FirmwareWrite()
            : base(Pif2MessageType.FirmwareWrite)
        {
        }

        /// <inheritdoc cref="IOperationPif2.ContributeWriteSize"/>
        public override int ContributeWriteSize => writeBytes.Length;

        /// <inheritdoc cref="IOperationPif2.AppendPayload"/>
        public override void AppendPayload(ByteBuffer payload)
        {
            payload.AddBytes(writeBytes);
        }

        /// <summary>
        /// Creates a firmware write operation for the given data.
        /// </summary>
        public static OperationPif2FirmwareWrite Create(byte[] data)
        {
            // Keeps a reference to the caller's array, so changing that array before the operation
            // is sent changes the payload that goes out.
            return new OperationPif2FirmwareWrite
            {
                writeBytes = data,
            };
        }
    }
}
