/*
 * Builds a DMA write request that sends bytes to a RAM address reached through a route, and maps
 * the returned status byte to an error message. The request is a flags byte, a route length, the
 * route with a two-byte address appended, a size field whose width follows DmaSizeBytes, and the
 * data. ContributeWriteSize mirrors that layout so that the enclosing sequence's length field is
 * correct.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    [SuppressMessage("Maintainability", "CA1515:CA1515 - Types can be marked as internal", Justification = "Needed to by MSTest")]
    public class OperationWriteRamDma : OperationAurora
    {
        private const CrcProtection DmaCrcHeaderBytes = CrcProtection.Crc8;
        private const CrcProtection DmaCrcDataBytes = CrcProtection.Crc8;

        public DmaType DmaType { get; set; }

        public DmaSize DmaSizeBytes { get; set; }

        public DmaDataWidth DataWidth { get; set; }

        public DmaSpecialMode DmaSpecialMode { get; set; }

        public byte[] Route { get; set; }

        public int Offset { get; set; }

        public int Address { get; set; }

        public int Size { get; set; }

        public override int ContributeReadSize => 1;

        public override int ContributeWriteSize
        {
            get
            {
                // Both branches count the flags byte, the route-length byte, the route, two
                // address bytes and a size field of (int)DmaSizeBytes + 1 bytes. Fill modes then
                // add Data.Length and other modes add Size; e.g. a 3-byte route, size value 1 and
                // Size 256 give 3 + 1 + 5 + 256 = 265. AppendPayload always writes Data, so
                // outside the fill modes Data.Length has to equal Size for the count to match.
                if (DmaType == DmaType.SpecialMode && (DmaSpecialMode == DmaSpecialMode.SwDebugFillPattern || DmaSpecialMode == DmaSpecialMode.Fill32Bit))
                {
                    return 2 + Route.Length + 2 + ((int)DmaSizeBytes + 1) + Data.Length;
                }
                else
                {
                    return Route.Length + (int)DmaSizeBytes + 5 + Size;
                }
            }
        }

        public byte[] Data { get; set; }

        public override string Name { get; set; } = "Write RAM DMA";

        public OperationWriteRamDma() : base(OperationCodeAurora.WriteRam)
        {
        }

        public override void AppendPayload(ByteBuffer payload)
        {
            // DmaType goes in bit 7 and DmaSizeBytes from bit 5 up. The low bits carry
            // DmaSpecialMode for special-mode transfers and DataWidth otherwise.
            byte flags = (byte)((byte)DmaType << 7 | (byte)DmaSizeBytes << 5 | 0x00 /*reserved*/ | 0x00 /* 32-bit addressing unusedReserved */ |
                (DmaType == DmaType.SpecialMode ? (byte)DmaSpecialMode : (byte)DataWidth));
            // The route is sent with two extra bytes holding the effective address, so the length
            // byte counts Route.Length + 2.
            byte routeLength = (byte)(Route.Length + 2);

            byte[] modifiedRoute = new byte[routeLength];
            System.Buffer.BlockCopy(Route, 0, modifiedRoute, 0, Route.Length);
            // Only the low 16 bits of Offset + Address are sent, high byte first; e.g. 0x100 +
            // 0x20 = 0x0120 becomes 0x01, 0x20.
            int effectiveAddress = Offset + Address;
            modifiedRoute[routeLength - 2] = (byte)(effectiveAddress >> 8);
            modifiedRoute[routeLength - 1] = (byte)(effectiveAddress);

            payload.AddByte(flags);
            payload.AddByte(routeLength);
            payload.AddBytes(modifiedRoute);
            // The size field is 1 to 4 bytes wide as chosen by DmaSizeBytes. Any other value
            // throws after the flags and route have already been added to the payload.
            switch (DmaSizeBytes)
            {
                case DmaSize.One:
                    payload.AddByte<int>(Size);
                    break;
                case DmaSize.Two:
                    payload.AddUInt16<int>(Size);
                    break;
                case DmaSize.Three:
                    payload.AddUInt24<int>(Size);
                    break;
                case DmaSize.Four:
                    payload.AddUInt32<int>(Size);
                    break;
                default:
                    throw new InvalidOperationException("Unhandled DMA size");
            }
            payload.AddBytes(Data);
        }

        public override void Accept(IOperationVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// On failure, picks a message for the DMA-specific statuses, logs it if a logger exists,
        /// and returns the result with LayerCode.Undefined.
        /// </summary>
        public override ExecutionResult CheckOperationStatus(byte statusCode)
        {
            ExecutionResult executionResult = new ExecutionResult(statusCode, LayerCode.Undefined);
            if (!executionResult.Success)
            {
                switch ((OperationStatus)executionResult.OperationStatusCode)
                {
                    case OperationStatus.UnknownSpecialMode:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unknown DMA special mode", executionResult.OperationStatusCode);
                        break;
                    case OperationStatus.HardwareError:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: DMA Hardware error", executionResult.OperationStatusCode);
                        break;
                    case OperationStatus.GZipError:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: DMA GZIP error", executionResult.OperationStatusCode);
                        break;
                    default:
                        executionResult.Message = string.Format(CultureInfo.InvariantCulture, "Error {0}: Unexpected status", executionResult.OperationStatusCode);
                        break;
                }
                Logger?.Error(executionResult.Message, nameof(CheckOperationStatus));
            }
            return executionResult;
        }
    }
}
