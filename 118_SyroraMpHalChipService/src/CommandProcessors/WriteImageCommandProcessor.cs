/*
 * Carries out a firmware image update on an instrument through the uninitialized execution
 * context. With the chip mode set to firmware update and the medium connected, it identifies the
 * instrument either by the serial number read through its memory map or by the update id read
 * after a write driver has been loaded. The image body from byte 18 onward is written first. A
 * CRC32 is then checked over the whole image with the update id and its CRC laid over the first 18
 * bytes, and only after that are those 18 header bytes written with the magic word and read back.
 * A power reset follows and the application staging data is written; the finally block restores
 * the "Initial" mode and disconnects on success and on failure alike.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Protocol;
using ChipCommand = Syrora.MpHal.ChipService.ChipCommand;
using WriteImageChipCommand = Syrora.MpHal.ChipService.ChipCommands.WriteImageChipCommand;
using ResetType = Syrora.MpHal.Ninjago.Logical.ResetType;
using VerifyInstrumentOptions = Syrora.MpHal.Ninjago.Logical.VerifyInstrumentOptions;
using DetectInformation = Syrora.MpHal.Ninjago.Logical.DetectInformation;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class WriteImageCommandProcessor : ControlChipCommandProcessor
    {
        private readonly IChipConfigurationArtifacts chipConfiguration;
        private readonly IHiidTransformationEngine hiidTransformationsEngine;
        /// <summary>
        /// 18 bytes is the 16-byte update GUID plus the 2-byte CRC16 appended by
        /// AppendCrcToUpdateId; image bytes 0 to 17 occupy this region and are written last.
        /// </summary>
        private const int UpdateIdLengthOnChip = 18;

        public override Type ChipCommandType { get; } = typeof(WriteImageChipCommand);

        public WriteImageCommandProcessor(
            IChipConfigurationArtifacts chipConfiguration,
            IHiidTransformationEngine hiidTransformationsEngine)
        {
            this.chipConfiguration = chipConfiguration;
            this.hiidTransformationsEngine = hiidTransformationsEngine;
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams, ChipCommand chipCommand)
        {
            WriteImageChipCommand writeImageChipCommand = (WriteImageChipCommand)chipCommand;

            // Set before connecting so the whole sequence runs in this mode; the finally block
            // puts it back to "Initial" even if a step throws.
            commandParams.ExecutionContextUninitialized.ChipMode = "FirmwareUpdate";

            try
            {
                await commandParams.ExecutionContextUninitialized.ChipChannel.ConnectMediumConnectionAsync().ConfigureAwait(false);

                // The lookup's result is ignored: with no instrument for this port, instrument
                // stays null, which VerifyInstrumentAsync treats as having no serial number and so
                // takes the update id path.
                commandParams.SessionData.DetectedInstruments.TryGetValue(commandParams.ExecutionContextUninitialized.Port, out var instrument);
                var verifyInstrumentResult = await VerifyInstrumentAsync(commandParams, instrument, writeImageChipCommand).ConfigureAwait(false);
                // On the update id path the driver was already written and the update id verified on the chip. An
                // instrument verified by its serial number gets the update id here (it marks the update in progress
                // and the image checksum covers it), with the driver on top, read back before the image body goes out.
                if (verifyInstrumentResult == VerifyInstrumentResult.SerialNumber)
                {
                    var updateIdWithCrc = AppendCrcToUpdateId(writeImageChipCommand.UpdateId);

                    await WriteUpdateIdAsync(commandParams, updateIdWithCrc).ConfigureAwait(false);

                    // Write driver on top of uID code to assist in recovering from a potential "uID code

                    await WriteDriverAsync(commandParams, writeImageChipCommand.DriverBytes, writeImageChipCommand.DriverRoute).ConfigureAwait(false);

                    await VerifyUpdateIdAsync(commandParams, writeImageChipCommand.UpdateId).ConfigureAwait(false);
                }

                // The header region is left for WriteImageStartAsync, so the magic word lands on
                // flash only after the body is written and its checksum has been accepted.
                await WriteImageEndAsync(commandParams, writeImageChipCommand.ImageBytes).ConfigureAwait(false);

                await VerifyChecksumAsync(commandParams, writeImageChipCommand).ConfigureAwait(false);

                await WriteImageStartAsync(commandParams, writeImageChipCommand.ImageBytes, writeImageChipCommand.MagicWord).ConfigureAwait(false);

                // The MagicWord is inserted into the image by HiDT. If the MagicWord is zero, HI-ID will not accept the image, and thus it will not boot.
                // In some HiDT versions this can be removed, but as things currently stands, this is still needed.

                await commandParams.ExecutionContextUninitialized.ResetInstrumentAsync(ResetType.Power).ConfigureAwait(false);

                // Runs after the power reset and reads fresh detect information, so the memory map
                // used matches the instrument as it boots the new image.
                await WriteApplicationInfoAsync(commandParams, writeImageChipCommand.Vent).ConfigureAwait(false);

                // The incoming command is returned unchanged; the reply carries no data read from
                // the chip.
                return writeImageChipCommand;
            }
            finally
            {
                commandParams.ExecutionContextUninitialized.ChipMode = "Initial";
                await commandParams.ExecutionContextUninitialized.ChipChannel.DisconnectMediumConnectionAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Works on a copy from ToArray, so the command's ImageBytes stay untouched. Example: a
        /// 1000-byte image has bytes 0 to 17 replaced by the update id and its CRC, and the CRC32
        /// of those 1000 bytes is verified with length 1000. An image shorter than 18 bytes makes
        /// BlockCopy throw.
        /// </summary>
        private static Task VerifyChecksumAsync(CommandProcessorParamsControl context,
            WriteImageChipCommand writeImageChipCommand)
        {
            var updateIdWithCrc = AppendCrcToUpdateId(writeImageChipCommand.UpdateId);

            var toBeWritten = writeImageChipCommand.ImageBytes.ToArray();
            Buffer.BlockCopy(updateIdWithCrc,0, toBeWritten,0 , updateIdWithCrc.Length);

            var checksum = CrcCalculator.CalculateCrc32(toBeWritten);

            return context.ExecutionContextUninitialized.VerifyImageChecksumAsync(checksum, (uint)toBeWritten.Length);
        }

        /// <summary>
        /// Returning SerialNumber means the serial number matched, because VerifySerialNumberAsync
        /// throws on a mismatch. Otherwise the driver is written and the update id read back must
        /// equal the command's, or an exception ends the update.
        /// </summary>
        private async Task<VerifyInstrumentResult> VerifyInstrumentAsync(
            CommandProcessorParamsControl context, InstrumentDetails? instrument, WriteImageChipCommand writeCommand)
        {
            // Null when instrument is null or has no serial number; either case, or an empty
            // string, leads to the update id path.
            var serialNumber = (instrument?.GetSerialNumber());

            if (!string.IsNullOrEmpty(serialNumber))
            {
                await VerifySerialNumberAsync(context, serialNumber!, instrument!.GetHiidInterfaceVersion(), instrument.EsPlatformTargetUid).ConfigureAwait(false);

                return VerifyInstrumentResult.SerialNumber;
            }

            await WriteDriverAsync(context, writeCommand.DriverBytes, writeCommand.DriverRoute).ConfigureAwait(false);

            await VerifyUpdateIdAsync(context, writeCommand.UpdateId).ConfigureAwait(false);

            return VerifyInstrumentResult.UpdateId;
        }

        /// <summary>
        /// Reads the resident serial number through a memory map built for the instrument's HIID
        /// interface version and platform target, then compares it through SerialNumber equality
        /// with the supplied string; a mismatch throws InstrumentMismatch rather than returning a
        /// value.
        /// </summary>
        private async Task<VerifyInstrumentResult> VerifySerialNumberAsync(CommandProcessorParamsControl context, string serialNumber, Version hiidVersion, int esPlatformTargetUid)
        {
            var memoryMapContainer = this.CreateHiidMemoryMapContainer(hiidVersion, esPlatformTargetUid);

            var serialNumberVariable = memoryMapContainer.SelectVariable("aufw_pack.resident_serial_number.serial_number");

            await context.ExecutionContextUninitialized.ReadAsync(serialNumberVariable).ConfigureAwait(false);

            var readSerialNumber = new Syrora.MpHal.ChipService.PreConnection.SerialNumber(serialNumberVariable.ToPrimList());

            var canRead = readSerialNumber.Equals(new Syrora.MpHal.ChipService.PreConnection.SerialNumber(serialNumber));
            if (canRead)
            {
                return VerifyInstrumentResult.SerialNumber;
            }

            throw new ChipServiceException(ErrorId.InstrumentMismatch, false, "Connected instrument does not match the supplied information.");
        }

        /// <summary>
        /// The manager is fetched or created per version and platform target pair, and each call
        /// yields a new container whose variables this class then reads or fills.
        /// </summary>
        private IMemoryMapContainer CreateHiidMemoryMapContainer(Version hiidVersion, int esPlatformTargetUid)
        {
            var manager = chipConfiguration.GetOrAddHiidMemoryMapManager(hiidVersion, esPlatformTargetUid);
            var memoryMapContainer = manager.CreateMemoryMapContainer();
            return memoryMapContainer;
        }

        /// <summary>
        /// The reset out of the UID code state happens even when driver bytes or route are null; in
        /// that case the method returns before any write and skips the muted reset.
        /// </summary>
        private static async Task WriteDriverAsync(CommandProcessorParamsControl context, byte[]? driverBytes, byte[]? driverRoute)
        {
            await context.ExecutionContextUninitialized.ResetInstrumentAsync(ResetType.UidCode).ConfigureAwait(false); // We leave the UID code state before attempting to write, since the route will not be valid otherwise.

            if (driverBytes == null || driverRoute == null)
            {
                return;
            }

            // The block below has a width of 4, so the driver is padded to whole 4-byte words.
            var driverBytesAligned = AlignWithDataWidth(driverBytes, 4);

            var physicalMemoryCollection = new PhysicalMemoryCollection();
            var placementOnChip = new Locator {Kind = LocatorType.MemoryMapAddress, Route = new Route(driverRoute)};
            // Placed at address 0x80 under the supplied route, with a length equal to the padded
            // driver size.
            var physicalMemoryBlock = new PhysicalMemoryBlock(placementOnChip, 0x80, driverBytesAligned.Length, 4);

            physicalMemoryBlock.InitializeDataBuffer(driverBytesAligned);
            physicalMemoryCollection.AddBlock(physicalMemoryBlock);
            await context.ExecutionContextUninitialized.WriteRawAsync(physicalMemoryCollection).ConfigureAwait(false);

            await context.ExecutionContextUninitialized.ResetInstrumentAsync(ResetType.Muted).ConfigureAwait(false); // Boot the instrument with the write driver
        }

        // Ensure the array has a size that is an integer multiple of 'width'
        private static byte[] AlignWithDataWidth(byte[] driverBytes, int width)
        {
            // Example: a 10-byte driver with width 4 gives remainder 2, so 2 zero bytes are
            // appended for 12 bytes; an already aligned array is returned as the same instance.
            var remainder = driverBytes.Length % width;

            if (remainder == 0)
            {
                return driverBytes;
            }

            return driverBytes.Concat(new byte[width-remainder]).ToArray();
        }

        /// <summary>
        /// Writes bytes 18 to the end at flash address 18 with width 1; for a 1000-byte image that
        /// is 982 bytes. It waits for the instrument to report ready, checked through HI_ID, before
        /// writing.
        /// </summary>
        private static async Task WriteImageEndAsync(CommandProcessorParamsControl context, byte[] imageBytes)
        {
            var image = new PhysicalMemoryCollection();

            var imageEnd = imageBytes.Skip(UpdateIdLengthOnChip);

            var physicalMemoryBlock = new PhysicalMemoryBlock(new Locator {Kind = LocatorType.Flash}, UpdateIdLengthOnChip, imageBytes.Length - UpdateIdLengthOnChip, 1);
            physicalMemoryBlock.InitializeDataBuffer(imageEnd.ToArray());
            image.AddBlock(physicalMemoryBlock);

            await context.ExecutionContextUninitialized.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.HI_ID).ConfigureAwait(false);
            await context.ExecutionContextUninitialized.WriteRawAsync(image).ConfigureAwait(false);
        }

        /// <summary>
        /// The header is the image's own first 18 bytes with the first four overwritten. A null
        /// magic word inverts those four bytes, for example 0x12 becomes 0xED. A supplied magic
        /// word is copied from index 0 and must fit within the 18 bytes or CopyTo throws.
        /// </summary>
        private static async Task WriteImageStartAsync(CommandProcessorParamsControl context, byte[] imageBytes, byte[]? magicWord)
        {
            var toBeWritten = imageBytes.Take(UpdateIdLengthOnChip).ToArray();

            if (magicWord == null)
            {
                var magicReplacement = toBeWritten.Take(4).Select(b => Convert.ToByte(b ^ 0xFF)).ToArray();
                magicReplacement.CopyTo(toBeWritten, 0);
            }
            else
            {
                magicWord.CopyTo(toBeWritten, 0);
            }

            var startImageWrite = new PhysicalMemoryCollection();
            var startImageBlock = new PhysicalMemoryBlock(new Locator {Kind = LocatorType.Flash}, 0, UpdateIdLengthOnChip, 1);
            startImageBlock.InitializeDataBuffer(toBeWritten);
            startImageWrite.AddBlock(startImageBlock);

            await context.ExecutionContextUninitialized.WriteRawAsync(startImageWrite).ConfigureAwait(false);

            // A second, empty block at the same flash address and length is filled by the read, so
            // the written bytes can be compared with what the flash now holds.
            var startImageReadback = new PhysicalMemoryCollection();
            var emptyImageBlock = new PhysicalMemoryBlock(new Locator {Kind = LocatorType.Flash}, 0, UpdateIdLengthOnChip, 1);
            startImageReadback.AddBlock(emptyImageBlock);

            await context.ExecutionContextUninitialized.ReadRawAsync(startImageReadback).ConfigureAwait(false);

            VerifyReadImageData(startImageBlock, startImageReadback);
        }

        /// <summary>
        /// Verifies that the data read from the instrument is the same as the data previously written.
        /// </summary>
        /// <param name="startImageBlock">The data which was written.</param>
        /// <param name="startImageReadback">The data which was read from the instruments.</param>
        private static void VerifyReadImageData(PhysicalMemoryBlock startImageBlock, PhysicalMemoryCollection startImageReadback)
        {
            // Compares each written cell with the cell read at the same index, both value and
            // valid flag; any difference throws ChecksumVerificationFailed.
            var readData = startImageReadback.GetMemoryBlock(new Locator {Kind = LocatorType.Flash}, 0, UpdateIdLengthOnChip).Cells;
            for (var i = 0; i < startImageBlock.Cells.Count; i++)
            {
                if ((startImageBlock.Cells[i].Value != readData[i].Value) || (startImageBlock.Cells[i].Valid != readData[i].Valid))
                {
                    throw new ChipServiceException(ErrorId.ChecksumVerificationFailed, false, "The image data which is read from the HI is different from the written image data");
                }
            }
        }

        /// <summary>
        /// An empty GUID from the read is reported as no communication, while a different non-empty
        /// GUID is reported as a different instrument.
        /// </summary>
        private static async Task VerifyUpdateIdAsync(CommandProcessorParamsControl context, Guid updateId)
        {
            var readUpdateId = await context.ExecutionContextUninitialized.ReadUpdateIdAsync().ConfigureAwait(false);

            if (readUpdateId == Guid.Empty)
            {
                // The instrument is probably not in isolation mode.
                throw new ChipServiceException(ErrorId.InstrumentInNormalMode, false, "No communication with the instrument. Check power and cables.");
            }

            if (!readUpdateId.Equals(updateId))
            {
                throw new ChipServiceException(ErrorId.InstrumentMismatch, false, "Connected instrument does not match the supplied information.");
            }
        }

        /// <summary>
        /// Writes at flash address 0 with width 1; from AppendCrcToUpdateId the length is 18 bytes,
        /// the same region that WriteImageStartAsync later overwrites.
        /// </summary>
        private static async Task WriteUpdateIdAsync(CommandProcessorParamsControl context, byte[]? updateIdBytes)
        {
            var physicalMemory = new PhysicalMemoryCollection();

            var placementOnChip = new Locator {Kind = LocatorType.Flash }; // update id flash location
            var memoryBlock = new PhysicalMemoryBlock(placementOnChip, 0x0, updateIdBytes!.Length, width: 1);

            memoryBlock.InitializeDataBuffer(updateIdBytes);
            physicalMemory.AddBlock(memoryBlock);

            await context.ExecutionContextUninitialized.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.HI_ID).ConfigureAwait(false);
            await context.ExecutionContextUninitialized.WriteRawAsync(physicalMemory).ConfigureAwait(false);
        }

        /// <summary>
        /// The CRC16 is appended high byte first. Example: a CRC of 0xABCD adds 0xAB then 0xCD
        /// after the 16 GUID bytes, which are in Guid.ToByteArray order, giving 18 bytes.
        /// </summary>
        private static byte[] AppendCrcToUpdateId(Guid updateId)
        {
            var updateIdBytes = updateId.ToByteArray();
            var crcWithPadding = CrcCalculator.CalculateCrc16(updateIdBytes);
            var crcBytes = new[] { (byte)(crcWithPadding >> 8), (byte)(crcWithPadding & 0xFF) };

            return updateIdBytes.Concat(crcBytes).ToArray();
        }

        /// <summary>
        /// The HIID version and platform target come from detect information read at level 3. The
        /// application id is set directly on its memory map variable. The update timestamp,
        /// application version and optional vent go through the transformation engine, which maps
        /// them to chip parameter names and values. All variables are written in one WriteAsync
        /// call, followed by a wait with verification disabled.
        /// </summary>
        private async Task WriteApplicationInfoAsync(CommandProcessorParamsControl context, string vent)
        {
            const int informationLevel = 3;
            DetectInformation detectInformation = await context.ExecutionContextUninitialized.ReadDetectInformationAsync(informationLevel).ConfigureAwait(false);

            var memoryMapContainer = CreateHiidMemoryMapContainer(detectInformation.HiidVersion, detectInformation.EsPlatformTargetUid);
            List<IVariable> variableList = new List<IVariable>();

            var variablePath = "hiid_pack.application_staging_xble.ApplicationId";
            var primValueUint = context.SessionData.ApplicationId;
            AddPrimVariable(variablePath, primValueUint, memoryMapContainer, variableList);

            var overrideToEIMMapping = new Dictionary<string, object>
                                       {
                                           { "HIID.ApplicationStagingInfo.ApplicationLastUpdate", DateTime.Now },
                                           { "HIID.ApplicationStagingInfo.ApplicationVersion", context.SessionData.ApplicationVersion }
                                       };
            // With an empty or null vent no vent property is passed in, so this write sets no vent
            // value on the chip.
            if (!string.IsNullOrEmpty(vent))
            {
                overrideToEIMMapping["HIID.EIMAcousticalModelKey.Vent"] = vent;
            }

            var hiidData = new HiidData
            {
                Version = detectInformation.HiidVersion,
                Properties = overrideToEIMMapping
            };

            IEnumerable<HiidChipParameter> hiidChipParameters = hiidTransformationsEngine.TransformToChip(hiidData, detectInformation.EsPlatformTargetUid);

            foreach (HiidChipParameter parameter in hiidChipParameters)
            {
                var variable = memoryMapContainer.SelectVariable(parameter.Name);
                variable.SetPrimValue(parameter.Value);
                variableList.Add(variable);
            }

            await context.ExecutionContextUninitialized.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.HI_ID).ConfigureAwait(false);
            await context.ExecutionContextUninitialized.WriteAsync(variableList.ToArray()).ConfigureAwait(false);

            await context.ExecutionContextUninitialized.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.Disabled).ConfigureAwait(false);
        }

        /// <summary>
        /// The int is widened to double because SetPrimValue is called with a double here; every
        /// int converts exactly.
        /// </summary>
        private static void AddPrimVariable(string variablePath, int primValue, IMemoryMapContainer container, List<IVariable> variableList)
        {
            var variable = container.SelectVariable(variablePath);

            variable.SetPrimValue((double)primValue);
            variableList.Add(variable);
        }
    }
}
