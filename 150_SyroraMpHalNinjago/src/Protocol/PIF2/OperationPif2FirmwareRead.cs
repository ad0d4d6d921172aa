namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{
    /// <summary>
    /// Pif2 Firmware read operation.
    /// </summary>
    public class OperationPif2FirmwareRead : OperationPif2
    {
        public OperationPif2FirmwareRead()
            : base(Pif2MessageType.FirmwareRead)
        {
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        public ByteBuffer Data { get; private set; }

        /// <summary>
        /// Gets or sets the length of the read.
        /// </summary>
        public int ReadLength { get; set; }

        /// <summary>
        /// Gets the read size.
        /// </summary>
        public override int ContributeReadSize => ReadLength;

        /// <inheritdoc cref="IOperationPif2.ExtractPayload"/>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // Reads exactly ReadLength bytes from the current buffer position, so the request and
            // response sizes must both come from this same value.
            Data = new ByteBuffer(payload.GetBytes(ReadLength));
        }

        /// <summary>
        /// Creates a firmware read operation of the given size.
        /// </summary>
        internal static OperationPif2FirmwareRead Create(int readSize)
        {
            // Only ReadLength is set; the other fields keep the defaults given by the base
            // constructor.
            return new OperationPif2FirmwareRead
            {
                ReadLength = readSize,
            };
        }
    }
}
