using System;
using System.Globalization;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Aurora operation containing parameters to read (dump) RAM data block,
    /// using broadcast (DMA).
    /// </summary>
    public class OperationReadRamDma : OperationAurora
    {
        private const CrcProtection DmaCrcHeaderBytes = CrcProtection.Crc8;
        private const CrcProtection DmaCrcDataBytes = CrcProtection.Crc8;

        /// <summary>
        /// Gets the Data type contains NRAM or Shadow Ram.
        /// </summary>
        /// <value>The Data type contains NRAM or Shadow Ram.</value>
        public DmaType DmaType { get; set; }

        /// <summary>
        /// Number of bytes to read. 1,2,3 or 4 bytes supported, MSB first for multi-byte data.
        /// </summary>
        /// <value>The size bytes.</value>
        public DmaSize DmaSizeBytes { get; set; }

        /// <summary>
        /// Gets the data width.
        /// </summary>
        /// <value>The data width.</value>
        public DmaDataWidth DataWidth { get; set; }

        /// <summary>
        /// Used to hint DMA for changes in bit width.
        /// Use value "RawNvramWrite" for writing data to raw NVRAM.
        /// </summary>
        public DmaSpecialMode DmaSpecialMode { get; set; }

        /// <summary>
        /// Gets or sets the route.
        /// </summary>
        /// <value>The route.</value>
        public byte[] Route { get; set; }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>The offset.</value>
        public int Offset { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public int Address { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>The size.</value>
        public int Size { get; set; }

        /// <summary>
        /// Gets the send/receive size on the HI layer.
        /// </summary>
        /// <value>The size of the contribute read.</value>
        public override int ContributeReadSize => 1 + Size;

        /// <summary>
        /// Gets the contribute write size.
        /// </summary>
        /// <value>The size of the contribute write.</value>
        public override int ContributeWriteSize => Route.Length + (int) DmaSizeBytes + 5;

        /// <summary>
        /// Gets the data read from operation response.
        /// </summary>
        /// <value>Copy of read data.</value>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets or sets the name of the operation.
        /// </summary>
        /// <value>The name.</value>
        public override string Name { get; set; } = "Read RAM DMA";

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationReadRamDma" /> class.
        /// </summary>
        public OperationReadRamDma() : base(OperationCodeAurora.ReadRam) { }

        /// <summary>
        /// Appends packet payload to be streamed over HI layer.
        /// </summary>
        /// <param name="payload">Destination memory.</param>
        public override void AppendPayload(ByteBuffer payload)
        {
            // Mode byte layout: bit 7 is the DMA type, bits 5 and 6 the size-field width, and the
            // low bits hold the data width for NonShadowRam or the special mode otherwise.
            // Example: type 1, size 1 and low value 2 give 0x80 | 0x20 | 0x02 = 0xA2.
            var modeByte = (byte)((byte)DmaType << 7 | (byte)DmaSizeBytes << 5 | 0 | 0 | ((DmaType == DmaType.NonShadowRam) ? (byte)DataWidth : (byte)DmaSpecialMode));

            // The route is followed by a two-byte offset, so a three-byte route gives a length
            // byte of 5; the cast limits the route to 253 bytes.
            var routeDataLength = (byte)(Route.Length + 2);

            var offsetBuffer = new byte[routeDataLength];
            Buffer.BlockCopy(Route,0, offsetBuffer,0, Route.Length);

            // Only the low 16 bits of Offset + Address are sent, high byte first, so a sum above
            // 0xFFFF wraps.
            var offset = Offset + Address;

            offsetBuffer[routeDataLength - 2] = (byte) (offset >> 8);
            offsetBuffer[routeDataLength - 1] = (byte) offset;

            payload.AddByte(modeByte);
            payload.AddByte(routeDataLength);
            payload.AddBytes(offsetBuffer);

            // The size field is as wide as DmaSizeBytes says, which is why ContributeWriteSize
            // adds (int)DmaSizeBytes; any other value throws before the field is written.
            switch (DmaSizeBytes)
            {
                case DmaSize.One:
                    payload.AddByte(Size);
                    break;

                case DmaSize.Two:
                    payload.AddUInt16(Size);
                    break;

                case DmaSize.Three:
                    payload.AddUInt24(Size);
                    break;

                case DmaSize.Four:
                    payload.AddUInt32(Size);
                    break;

                default: throw new InvalidOperationException("Unhandled DMA size");
            }
        }

        /// <summary>
        /// Extracts result payload returned from HI layer.
        /// </summary>
        /// <param name="payload">Response payload.</param>
        public override void ExtractPayload(ByteBuffer payload)
        {
            // Reads Size bytes, matching ContributeReadSize minus the status byte.
            Data = payload.GetBytes(Size);
        }

        /// <summary>
        /// Accepts the given visitor.
        /// </summary>
        /// <param name="visitor">Visitor.</param>
        public override void Accept(IOperationVisitor visitor) => visitor.Visit(this);

        /// <summary>
        /// Checks status code returned by a given operation.
        /// </summary>
        /// <param name="statusCode">Status code to check.</param>
        /// <returns>Execution result.</returns>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            // No case here sets an ErrorId, so every failure keeps the generic status with only a
            // message added.
            var result = new ExecutionResult(statusCode, LayerCode.Undefined);

            if (result.Success)
            {
                return result;
            }

            switch ((OperationStatus) result.OperationStatusCode)
            {
                case OperationStatus.UnknownSpecialMode:
                    result.Message = string.Format(CultureInfo.InvariantCulture,
                        "Error {0}: Unknown DMA special mode", result.OperationStatusCode);
                    break;

                case OperationStatus.HardwareError:
                    result.Message = string.Format(
                        CultureInfo.InvariantCulture,
                        "Error {0}: DMA Hardware error", result.OperationStatusCode);
                    break;

                case OperationStatus.GZipError:
                    result.Message = string.Format(CultureInfo.InvariantCulture,
                        "Error {0}: DMA GZIP error", result.OperationStatusCode);
                    break;
                default:
                    result.Message = string.Format(
                        CultureInfo.InvariantCulture,
                        "Error {0}: Unexpected status", result.OperationStatusCode);
                    break;
            }

            if (Logger != null)
            {
                Logger.Error(result.Message);
            }

            return result;
        }
    }
}
