using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace Syrora.MpHal.Ninjago.Protocol.Aurora
{
    /// <summary>
    /// Builds Aurora operations and checks arguments before any request is sent.
    /// </summary>
    public static class AuroraOperationFactory
    {

        /// <summary>
        /// Create an operation to read file information from fitting backend.
        /// </summary>
        /// <param name="fileIndex">Index of file within flash file system.</param>
        public static IOperationAurora CreateGetFileInfo(int fileIndex)
        {
            return new OperationGetFileInfo
            {
                FileIndex = fileIndex
            };
        }

        /// <summary>
        /// Create an operation to get file system information from fitting backend.
        /// </summary>        
        public static IOperationAurora CreateGetFileSystemInfo()
        {
            return new OperationGetFileSystemInfo();
        }

        /// <summary>
        /// Create an operation to get crc scratchpad size from fitting backend.
        /// </summary>        
        public static IOperationAurora CreateGetFSCrcScratchpadSize()
        {
            return new OperationGetFSCrcScratchpadSize();
        }


        /// <summary>
        /// Create an operation to get extended identification information from fitting backend.
        /// </summary>        
        public static IOperationAurora CreateGetExtendedIdentification()
        {
            return new OperationGetExtendedIdentification();
        }

        /// <summary>
        /// Reads RAM using the DMA interface, you need to specify where you like the data
        /// from (route, route-address, length) and to where the fitting backend shall
        /// forward the read data (address).
        /// </summary>
        /// <param name="route">Route: Specifies DMA and NVM macro address</param>
        /// <param name="routeOffset">Route-Address: Specifies the DMA address</param>
        /// <param name="address">Specifies DMA address where the data shall be forwarded to</param>
        /// <param name="dataWidth">Data width for the read operation</param>
        /// <param name="length">Data length that will be forwarded from fitting backend to</param>
        public static IOperationAurora CreateRamDmaRead(byte[] route, int routeOffset, int address, int length, DmaDataWidth dataWidth)
        {
            // An empty route is rejected as well as a null one.
            if (route == null || route.Length == 0)
            {
                throw new ArgumentException("Invalid route", nameof(route));
            }

            // Normal DMA reads always use a two-byte DMA size field regardless of the data width.
            return new OperationReadRamDma
            {
                DmaType = DmaType.Normal,
                DmaSizeBytes = DmaSize.Two,
                DataWidth = dataWidth,
                Route = route,
                Offset = routeOffset,
                Address = address,
                Size = length
            };
        }


        /// <summary>
        /// Writes RAM using the DMA interface, you need to specify the DMA route and
        /// address where the data is written.
        /// </summary>
        /// <param name="route">Route: Specifies DMA and NVM macro address</param>
        /// <param name="routeOffset">Route-Address: Specifies the DMA address</param>
        /// <param name="address">The NVM address where the data is written</param>
        /// <param name="data">The data that shall be written</param>
        /// <param name="dataWidth">Data width for write access</param>
        public static IOperationAurora CreateRamDmaWrite(byte[] route, int routeOffset, int address, byte[] data, DmaDataWidth dataWidth)
        {
            if (route == null || route.Length == 0)
            {
                throw new ArgumentException("Invalid route", nameof(route));
            }

            // Size is taken from the data length, so a zero-length write is rejected here rather
            // than sent.
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("Invalid data", nameof(data));
            }

            return new OperationWriteRamDma
            {
                DmaType = DmaType.Normal,
                DmaSizeBytes = DmaSize.Two,
                Route = route,
                Offset = routeOffset,
                Address = address,
                Size = data.Length,
                Data = data,
                DataWidth = dataWidth
            };
        }

        /// <summary>
        /// Writes a special mode to the NVM to verify the integrity of the changes in the NVM.
        /// </summary>
        /// <param name="route">Route: Specifies DMA and NVM macro address</param>
        /// <param name="routeOffset">Route-Address: Specifies the DMA address</param>
        /// <param name="address">The NVM address where the data is written</param>
        /// <param name="data">The data that shall be written (Length and content must fit to mode)</param>
        /// <param name="specialMode">The special mode (ReadModifyWrite32Bit or ReadModifyWrite8bit)</param>
        public static IOperationAurora CreateRamDmaReadModifyWrite(byte[] route, int routeOffset, int address, byte[] data, DmaSpecialMode specialMode)
        {
            if (route == null || route.Length == 0)
            {
                throw new ArgumentException("Invalid route", nameof(route));
            }

            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("Invalid data", nameof(data));
            }

            // Only the two read-modify-write modes are allowed here; fill modes are built by
            // CreateRamDmaFillMode.
            if (specialMode != DmaSpecialMode.ReadModifyWrite8Bit && specialMode != DmaSpecialMode.ReadModifyWrite32Bit)
            {
                throw new InvalidOperationException("Special mode should be either ReadModifyWrite32Bit or ReadModifyWrite8Bit");
            }
            // In 8-bit read-modify-write the data must be even in length, for example 6 bytes is
            // accepted and 5 is rejected.
            if (specialMode == DmaSpecialMode.ReadModifyWrite8Bit && data.Length % 2 != 0)
            {
                throw new InvalidOperationException("The number of data bytes should be even in case of ReadModifyWrite8Bit");
            }
            // In 32-bit read-modify-write the data length must be a multiple of 8, for example 16
            // bytes is accepted and 12 is rejected.
            if (specialMode == DmaSpecialMode.ReadModifyWrite32Bit && data.Length % 8 != 0)
            {
                throw new InvalidOperationException("The number of data bytes should be multiple of 8 in case of ReadModifyWrite32Bit");
            }


            // No data width is set for special-mode writes, unlike normal writes.
            return new OperationWriteRamDma
            {
                DmaType = DmaType.SpecialMode,
                DmaSpecialMode = specialMode,
                DmaSizeBytes = DmaSize.Two,
                Route = route,
                Offset = routeOffset,
                Address = address,
                Size = data.Length,
                Data = data
            };
        }


        /// <param name="fillData">must be 1 or 4 bytes according to HwSpec_b56</param>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static IOperationAurora CreateRamDmaFillMode(byte[] route, int routeOffset, int address, byte[] fillData, int dmaSize)
        {
            if (route == null || route.Length == 0)
            {
                throw new ArgumentException("Invalid route", nameof(route));
            }

            if (fillData == null || fillData.Length == 0)
            {
                throw new ArgumentException("Invalid fill data", nameof(fillData));
            }

            // The fill mode is chosen from the fill data length: one byte gives Fill8Bit and four
            // bytes give Fill32Bit.
            DmaSpecialMode specialMode = fillData.Length switch
            {
                1 => DmaSpecialMode.Fill8Bit,
                4 => DmaSpecialMode.Fill32Bit,
                _ => throw new InvalidOperationException("Fill data must be either one or four bytes")
            };

            // Size is the dmaSize argument, not the fill data length, so a four-byte pattern can
            // cover a larger region.
            return new OperationWriteRamDma()
            {
                DmaType = DmaType.SpecialMode,
                DmaSpecialMode = specialMode,
                DmaSizeBytes = DmaSize.Two,

                Route = route,
                Offset = routeOffset,
                Address = address,

                Size = dmaSize,
                Data = fillData
            };
        }


        public static IOperationAurora CreateRawNvramRead(int address, int length)
        {
            return new OperationReadRawNvram
            {
                Address = address,
                Length = length
            };
        }

        public static IOperationAurora CreateRawNvramWrite(int address, byte[] data)
        {
            // Empty or null write data is rejected.
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("Invalid data", nameof(data));
            }

            return new OperationWriteRawNvram
            {
                Address = address,
                WriteBytes = data
            };
        }

        public static IOperationAurora CreateReadNvramFile(int index, int offset, int length)
        {
            return new OperationReadNvramFile
            {
                Index = index,
                Offset = offset,
                Length = length,
            };
        }

        public static IOperationAurora CreateReadNvramFileAndCheckCrc(int index, int offset, int length)
        {
            return new OperationReadNvramFileAndCheckCrc
            {
                Index = index,
                Offset = offset,
                Length = length
            };
        }

        public static IOperationAurora CreateWriteNvramFile(int index, int offset, byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("Invalid data", nameof(data));
            }

            return new OperationWriteNvramFile
            {
                Index = index,
                Offset = offset,
                Data = data
            };
        }

        /// <summary>
        /// The written length depends on mode: Fill8Bit uses the first fillModeWriteLength value
        /// with a single data byte, the others use the data length.
        /// </summary>
        public static IOperationAurora CreateWriteNvramFileAndUpdateCrc(int index, int offset, byte[] data, WriteFileMode mode, params int[] fillModeWriteLength)
        {
            ArgumentNullException.ThrowIfNull(data);

            if (data.Length == 0)
            {
                throw new ArgumentException("No data is passed to CreateWriteNvramFileAndUpdateCrc", nameof(data));
            }

            int length;
            switch (mode)
            {
                case WriteFileMode.Fill8Bit:
                    if (data.Length != 1)
                    {
                        throw new ArgumentException("The data passed to CreateWriteNvramFileAndUpdateCrc command of mode Fill8bit must be only one byte", nameof(data));
                    }
                    // Fill8Bit needs at least one extra argument, and the first one must be 1 or
                    // more; later values are ignored.
                    if (fillModeWriteLength.Length == 0 || fillModeWriteLength[0] < 1)
                    {
                        throw new ArgumentException("fillModeWriteLength params in CreateWriteNvramFileAndUpdateCrc command must contain one argument that is greater than zero", nameof(fillModeWriteLength));
                    }
                    length = fillModeWriteLength[0];
                    break;
                case WriteFileMode.ReadModifyWrite8Bit:
                    // ReadModifyWrite8Bit requires an even byte count, for example 4 bytes is
                    // accepted and 3 is rejected.
                    if (data.Length % 2 == 1)
                    {
                        throw new ArgumentException("The data passed to CreateWriteNvramFileAndUpdateCrc command of Mode ReadModifyWrite8bit should be even number of bytes", nameof(data));
                    }
                    length = data.Length;
                    break;
                case WriteFileMode.NormalMode:
                case WriteFileMode.ForceWrite:
                // Any other mode, including unlisted values, writes the full data length.
                default:
                    length = data.Length;
                    break;
            }

            return new OperationWriteNvramFileAndUpdateCrc
            {
                Index = index,
                Offset = offset,
                Data = data,
                Mode = mode,
                Length = length
            };
        }


        public static IOperationAurora CreateTargetParams()
        {
            return new OperationTargetParams();
        }

        public static IOperationAurora CreateCopyNvramToRam(int index)
        {
            return new OperationCopyNvramToRam { Index = index };
        }

        public static IOperationAurora CreateCopyRamToNvram(int index)
        {
            return new OperationCopyRamToNvram { Index = index };
        }

        /// <summary>
        /// Unlike the other write factories, this one does not check data for null or empty.
        /// </summary>
        public static IOperationAurora CreateOperationNvRamRawWriteNoErase(byte[] data, int offset)
        {
            return new OperationNvRamRawWriteNoErase { Offset = offset, Data = data };
        }


        /// <summary>
        /// Wraps a caller-defined command; encoding, decoding and status-to-error mapping are all
        /// supplied by the caller.
        /// </summary>
        public static IOperationAurora CreateCustom(IInternalHICommand auroraCommand, string name, string codec, int serviceId, byte operationCode, bool concatenable, bool combinedStatus, bool combinable, IEnumerable<byte> encodeRequest, Action<IEnumerable<byte>> decodeResponse, int resultLength, int maxConcatenations, IEnumerable<CommandStatusCode> commandStatusCodes, Func<string, CommandStatusCode, ErrorId> toErrorId)
        {
            return new OperationCustom(operationCode, toErrorId)
            {
                ParentHiCommand = auroraCommand,
                Name = name,
                Codec = codec,
                ServiceId = serviceId,
                Concatenable = concatenable,
                RequestPayload = encodeRequest,
                DecodeResponse = decodeResponse,
                ResultLength = resultLength,
                CombinedStatus = combinedStatus,
                Combinable = combinable,
                MaxConcatenations = maxConcatenations,
                CommandStatusCodes = commandStatusCodes
            };
        }

        /// <summary>
        /// Builds a check operation tied to the parent operation; verifyResult decides whether the
        /// decoded result is accepted.
        /// </summary>
        public static ICheckOperationAurora CreateCheckCustom(IOperationAurora parent, byte operationCode, bool concatenable, IEnumerable<byte> encodeRequest, Action<IEnumerable<byte>> decodeResponse, int resultLength, Func<bool> verifyResult, int maxConcatenations, IEnumerable<CommandStatusCode> commandStatusCodes, Func<string, CommandStatusCode, ErrorId> toErrorId)
        {
            return new CheckOperationCustom(operationCode, parent, toErrorId)
            {
                Concatenable = concatenable,
                RequestPayload = encodeRequest,
                DecodeResponse = decodeResponse,
                ResultLength = resultLength,
                VerifyResult = verifyResult,
                MaxConcatenations = maxConcatenations,
                CommandStatusCodes = commandStatusCodes
            };
        }

        public static IOperationAurora CreateGetImageChecksum(uint imageSize)
        {
            return new OperationGetImageChecksum
            {
                ImageSize = imageSize
            };
        }


    }
}
