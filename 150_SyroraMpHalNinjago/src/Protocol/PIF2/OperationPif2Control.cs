/*
 * Builds a PIF2 Control write whose payload is a fixed byte sequence chosen by control type.
 * Pif2Protocol takes the header's length field from ContributeWriteSize and then copies the bytes
 * in through AppendPayload.
 */
namespace Syrora.MpHal.Ninjago.Protocol.PIF2
{

    /// <summary>
    /// Pif2 Control operation.
    /// </summary>
    public class OperationPif2Control : OperationPif2
    {
        /// <summary>
        /// Fixed payload for the selected control type, assigned once in the constructor.
        /// </summary>
        private readonly byte[] data;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationPif2Control"/> class.
        /// </summary>
        /// <param name="controlType">Control type.</param>
        public OperationPif2Control(Pif2ControlType controlType)
          : base(Pif2MessageType.Control)
        {
            // Backdoor yields a 1-byte payload and the four reset and clear types yield 4-byte
            // payloads, so ContributeWriteSize is either 1 or 4.
            switch (controlType)
            {
                case Pif2ControlType.Backdoor:
                    this.data = new byte[] { 0x00 };
                    break;

                case Pif2ControlType.ResetBootFromRam:
                    this.data = new byte[] { 0x07, 0x00, 0x05, 0x02 };
                    break;

                case Pif2ControlType.ResetBootFromNvram:
                    this.data = new byte[] { 0x02, 0x00, 0x00, 0x02 };
                    break;

                case Pif2ControlType.ResetBootProgrammingMode:
                    this.data = new byte[] { 0x03, 0x00, 0x01, 0x02 };
                    break;

                case Pif2ControlType.ClearCause:
                    this.data = new byte[] { 0x01, 0x00, 0x00, 0x01 };
                    break;

                default:
                    // Logger is null when no LoggerProvider instance exists, hence the
                    // null-conditional call.
                    Logger?.Error($"Unexpected PIF2 Control type {controlType}");
                    break;
            }
        }

        /// <summary>
        /// Gets the write size.
        /// </summary>
        public override int ContributeWriteSize => data.Length;

        /// <inheritdoc cref="IOperationPif2.AppendPayload"/>
        public override void AppendPayload(ByteBuffer payload)
        {
            // The bytes are appended raw; Pif2Protocol then computes a CRC16 over exactly these
            // bytes and appends it.
            payload.AddBytes(data);
        }
    }
}
