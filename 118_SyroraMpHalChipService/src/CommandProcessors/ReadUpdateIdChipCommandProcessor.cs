/*
 * Reads an instrument's update id for a ReadUpdateIdChipCommand over a medium connection that is
 * opened first and always closed in the finally block. If the startup check passes but does not
 * report NoVirusDetected, the code first identifies the chip and picks an NVRAM driver by chip
 * family and revision. For revision 3 it also reads the front-end chip through a link it checks,
 * opens and checks again. It then writes that driver to the instrument and soft-resets it before
 * the read. Every early exit returns a fresh command whose UpdateId was never set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Logical;
using Locator = Syrora.MpHal.MetaxRuntimeModel.Locator;
using PhysicalMemoryBlock = Syrora.MpHal.MetaxRuntimeModel.Physical.PhysicalMemoryBlock;
using PhysicalMemoryCollection = Syrora.MpHal.MetaxRuntimeModel.Physical.PhysicalMemoryCollection;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ReadUpdateIdChipCommandProcessor : ControlChipCommandProcessor
    {
        private readonly ILogger logger;

        /// <summary>
        /// The logger is optional and defaults to null; every log call uses ?. so the processor
        /// also runs with no logger.
        /// </summary>
        public ReadUpdateIdChipCommandProcessor(ILogger<ReadUpdateIdChipCommandProcessor> logger = null)
        {
            this.logger = logger;
        }

        #region Overrides of ChipCommandProcessor

        public override Type ChipCommandType { get; } = typeof(ReadUpdateIdChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams, ChipCommand chipCommand)
        {
            // With "as", a command of another type becomes null, and a fresh result is returned
            // before any connection is opened.
            var command = chipCommand as ReadUpdateIdChipCommand;
            var outCommand = new ReadUpdateIdChipCommand();
            if (command == null)
            {
                return outCommand;
            }
#pragma warning disable 618
            try
            {
                // This connect is paired with the disconnect in finally, which also runs on the
                // early returns and on a rethrown read failure.
                await commandParams.ExecutionContextUninitialized.ChipChannel.ConnectMediumConnectionAsync().ConfigureAwait(false);
                var result = await commandParams.ExecutionContextUninitialized.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.StartupOk, false).ConfigureAwait(false);
                // Without StartupOk the result keeps its default UpdateId.
                if (!result.HasFlag(VerifyInstrumentResults.StartupOk))
                {
                    //No matter if we can download or not - the state should anyway be Novirus => cannot read Update Id
                    return outCommand;
                }
                // The driver download runs only when NoVirusDetected is absent; when it is
                // present, the update id is read straight away.
                if (!result.HasFlag(VerifyInstrumentResults.NoVirusDetected))
                {
                    var driverInfo = await TryGetNvramDriver(commandParams).ConfigureAwait(false);
                    // With no driver for this chip, the result is returned unread.
                    if (!driverInfo.Exists)
                    {
                        return outCommand;
                    }
                    await WriteDriverAsync(commandParams, driverInfo.DriverBytes, driverInfo.DriverRoute).ConfigureAwait(false);
                }
                // A read failure is logged and rethrown, so the caller gets the exception instead
                // of a result, and the disconnect in finally still runs.
                try
                {
                    outCommand.UpdateId = await commandParams.ExecutionContextUninitialized.ReadUpdateIdAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger?.Warn($"the instrument can't be identified through update id", ex);
                    outCommand.UpdateId = Guid.Empty;
                    throw;
                }
            }
            finally
            {
                await commandParams.ExecutionContextUninitialized.ChipChannel.DisconnectMediumConnectionAsync().ConfigureAwait(false);
            }
#pragma warning restore 618
            return outCommand;
        }

        /// <summary>
        /// Picks a driver by identified chip family and revision. For example, family 9 with
        /// revision 3 and front-end cells 0x13, 0x0B gives "FE4revD", so "au3cs3" is used. Any
        /// unidentified, unsupported or unmatched case returns Exists = false.
        /// </summary>
        private async Task<NvramDriverInfo> TryGetNvramDriver(CommandProcessorParamsControl context)
        {
            var instrumentInfo = await context.ExecutionContextUninitialized.IdentifyAsync().ConfigureAwait(false);
            if (!instrumentInfo.Any())
            {
                logger?.Error("Failed to Identify instrument");
                return new NvramDriverInfo { Exists = false };
            }

            var chipFamily = instrumentInfo["ChipFamily"];
            var chipRevision = instrumentInfo["ChipRevision"];

            logger?.Debug(() => $"Detected instrument ChipFamily: {chipFamily}, ChipRevision: {chipRevision}");
            // The boot-on-error reset runs right after identification, before the family check, so
            // it also happens for families that are then rejected.
            await context.ExecutionContextUninitialized.ResetInstrumentAsync(ResetType.BootOnError, waitForInstrumentReady: true).ConfigureAwait(false);
            if (chipFamily != 9)
            {
                logger?.Error("Not supported Chip Family: " + chipFamily);
                return new NvramDriverInfo { Exists = false };
            }
            var nvramDriverProvider = GetNvramDriverProvider();
            var doesExist = false;
            string driverName = null;
            // Revision 2 maps straight to one driver; revision 3 needs the front-end chip read
            // over the link; any other revision leaves doesExist false.
            switch (chipRevision)
            {
                case 2:
                    doesExist = true;
                    driverName = "au2cs3";
                    break;
                case 3:
                    var frontEndChip = await TryGetFrontEndChipAsync(context).ConfigureAwait(false);
                    // A null front end covers both a link that is not on and an unmatched
                    // family/revision pair from ReadFrontEndAsync.
                    if (frontEndChip != null)
                    {
                        switch (frontEndChip)
                        {
                            case "FE3revA":
                                doesExist = true;
                                driverName = "au2cs4";
                                break;
                            case "FE4revC":
                            case "FE4revD":
                            case "FE4revE":
                                doesExist = true;
                                driverName = "au3cs3";
                                break;
                            default:
                                logger?.Error("Failed to get NVRAM driver. Unknown front end chip: " + frontEndChip);
                                break;
                        }
                    }
                    else
                    {
                        logger?.Error("Failed to get front end chip version!");
                    }
                    break;
                default:
                    logger?.Error($"Failed to get NVRAM driver. Unknown chip revision: {chipRevision} for chip family {chipFamily}");
                    break;
            }
            if (doesExist)
            {
                // The provider is asked only once a driver name is chosen, and the route is the
                // same for every driver; WriteDriverAsync writes nothing if either array is null.
                var driverBytes = nvramDriverProvider.GetDriverBytes(driverName);
                var driverInfo = new NvramDriverInfo
                {
                    Exists = true,
                    DriverBytes = driverBytes,
                    DriverRoute = new byte[] { 0x1C, 0x0B }
                };
                return driverInfo;
            }
            return new NvramDriverInfo
            {
                Exists = false
            };
        }

        /// <summary>
        /// Order matters: the link status must first equal one four-byte pattern, then the link is
        /// configured and opened, and the status must equal a second pattern before the front end
        /// is read. Either failed check returns null.
        /// </summary>
        private async Task<string> TryGetFrontEndChipAsync(CommandProcessorParamsControl context)
        {
            var isLinkOn = await CheckLinkOn(context, new byte[] { 0x00, 0x09, 0x69, 0x05 }).ConfigureAwait(false);
            if (!isLinkOn)
            {
                return null;
            }
            //open Link
            await ConfigureAndOpenLink(context).ConfigureAwait(false);
            var linkResult = await CheckLinkOn(context, new byte[] { 0x00, 0x09, 0x6D, 0x05 }).ConfigureAwait(false);
            if (!linkResult)
            {
                return null;
            }
            var frontEndPartName = await ReadFrontEndAsync(context).ConfigureAwait(false);
            return frontEndPartName;
        }

        /// <summary>
        /// Reads four bytes from offset 0 of a five-byte route and turns cells 2 and 3 (family,
        /// revision) into a front-end name.
        /// </summary>
        private async Task<string> ReadFrontEndAsync(CommandProcessorParamsControl context)
        {
            var physicalMemoryCollection = new PhysicalMemoryCollection();

            var locator = new Locator { Kind = LocatorType.MetaxRam, Route = new Route(new byte[] { 0x1C, 0x1D, 0x1E, 0x0, 0x1B }) };
            var physicalMemoryBlockRead = new PhysicalMemoryBlock(locator, 0, sizeof(uint), 4);
            physicalMemoryCollection.AddBlock(physicalMemoryBlockRead);

            await context.ExecutionContextUninitialized.ReadRawAsync(physicalMemoryCollection).ConfigureAwait(false);
            // The block is fetched again from the collection after the read, and its cells are the
            // ones inspected below.
            physicalMemoryBlockRead = physicalMemoryCollection.GetMemoryBlock(locator, 0, 4);

            var chipFamily = physicalMemoryBlockRead.Cells[2].Value;
            var chipRevision = physicalMemoryBlockRead.Cells[3].Value;
            logger?.Info(() => $"FE Family {chipFamily}, FE Revision {chipRevision}");
            //FE3 revA
            if (chipFamily == 0x11 && chipRevision == 0x00)
            {
                logger?.Info("FrontEnd FE3revA");
                return "FE3revA";
            }
            //FE4 revC
            if (chipFamily == 0x13 && chipRevision == 0x03)
            {
                logger?.Info("FrontEnd FE4revC");
                return "FE4revC";
            }
            //FE4 revD
            if (chipFamily == 0x13 && chipRevision == 0x0B)
            {
                logger?.Info("FrontEnd FE4revD");
                return "FE4revD";
            }
            //FE4 revE
            if (chipFamily == 0x13 && chipRevision == 0x0F)
            {
                logger?.Info("FrontEnd FE4revE");
                return "FE4revE";
            }
            // Any other family/revision pair gives null.
            return null;
        }

        /// <summary>
        /// Writes two four-byte words to the link route, at offsets 0 and 4, in one collection. It
        /// returns the write task without awaiting it, so the caller's await is what orders it
        /// before the second link check.
        /// </summary>
        private Task ConfigureAndOpenLink(CommandProcessorParamsControl context)
        {
            logger?.Debug("Configure and Open Link ...");
            var physicalMemoryCollection = new PhysicalMemoryCollection();
            var locator = new Locator { Kind = LocatorType.MetaxRam, Route = new Route(new byte[] { 0x1C, 0x18 }) };
            var physicalMemoryBlockWrite1 = new PhysicalMemoryBlock(locator, 0, sizeof(uint), 4);
            physicalMemoryBlockWrite1.InitializeDataBuffer(new byte[] { 0x0, 0x0, 0x0, 0x1a });
            physicalMemoryCollection.AddBlock(physicalMemoryBlockWrite1);

            var physicalMemoryBlockWrite2 = new PhysicalMemoryBlock(locator, sizeof(uint), sizeof(uint), 4);
            physicalMemoryBlockWrite2.InitializeDataBuffer(new byte[] { 0x0, 0x0, 0x0, 0x08 });
            physicalMemoryCollection.AddBlock(physicalMemoryBlockWrite2);

            return context.ExecutionContextUninitialized.WriteRawAsync(physicalMemoryCollection);
        }

        /// <summary>
        /// Reads the four-byte word at offset 12 (3 × sizeof(uint)) of the link route. It returns
        /// true only when all four cells equal expectedStatus in order, and expectedStatus must
        /// hold at least four bytes.
        /// </summary>
        private async Task<bool> CheckLinkOn(CommandProcessorParamsControl context, byte[] expectedStatus)
        {
            logger?.Debug("Check that Link is ON ...");
            var physicalMemoryCollection = new PhysicalMemoryCollection();
            var locator = new Locator { Kind = LocatorType.MetaxRam, Route = new Route(new byte[] { 0x1C, 0x18 }) };
            var physicalMemoryBlockRead = new PhysicalMemoryBlock(locator, sizeof(uint) * 3, sizeof(uint), 4);
            physicalMemoryCollection.AddBlock(physicalMemoryBlockRead);

            await context.ExecutionContextUninitialized.ReadRawAsync(physicalMemoryCollection).ConfigureAwait(false);
            physicalMemoryBlockRead = physicalMemoryCollection.GetMemoryBlock(locator, sizeof(uint) * 3, sizeof(uint));

            if (physicalMemoryBlockRead.Cells[0].Value == expectedStatus[0] &&
                physicalMemoryBlockRead.Cells[1].Value == expectedStatus[1] &&
                physicalMemoryBlockRead.Cells[2].Value == expectedStatus[2] &&
                physicalMemoryBlockRead.Cells[3].Value == expectedStatus[3])
            {
                return true;
            }
            return false;
        }

        private static async Task WriteDriverAsync(CommandProcessorParamsControl context, byte[] driverBytes, byte[] driverRoute)
        {
            // When either array is null, nothing is written or reset and no error is raised.
            if (driverBytes != null && driverRoute != null)
            {
                var physicalMemoryCollection = new PhysicalMemoryCollection();
                var locator = new Locator { Kind = LocatorType.MetaxRam, Route = new Route(driverRoute) };
                // The driver goes at offset 0x80 of the given route, with a length of the full
                // driver array.
                var physicalMemoryBlockWrite = new PhysicalMemoryBlock(locator, 0x80, driverBytes.Length, 4);
                physicalMemoryBlockWrite.InitializeDataBuffer(driverBytes);
                physicalMemoryCollection.AddBlock(physicalMemoryBlockWrite);

                await context.ExecutionContextUninitialized.WriteRawAsync(physicalMemoryCollection).ConfigureAwait(false);
                // After the write, a soft reset runs, then the code waits for both StartupOk and
                // VirusScanOk before the caller reads the update id.
                await context.ExecutionContextUninitialized.ResetInstrumentAsync(ResetType.SoftReset,
                    waitForInstrumentReady: true).ConfigureAwait(false);
                const VerifyInstrumentOptions options = VerifyInstrumentOptions.StartupOk |
                                                        VerifyInstrumentOptions.VirusScanOk;
                await context.ExecutionContextUninitialized
                    .WaitForInstrumentReadyAsync(options, true)
                    .ConfigureAwait(false);
            }
        }

        #endregion Overrides of ChipCommandProcessor

        /// <summary>
        /// Carries the choice from TryGetNvramDriver to the caller; DriverBytes and DriverRoute are
        /// set only when Exists is true.
        /// </summary>
        private class NvramDriverInfo
        {
            internal bool Exists { get; set; }
            internal byte[] DriverBytes { get; set; }
            internal byte[] DriverRoute { get; set; }
        }

        /// <summary>
        /// Virtual, so a derived class can supply another INvramDriverProvider; each call returns a
        /// new NvramDriverProvider.
        /// </summary>
        public virtual INvramDriverProvider GetNvramDriverProvider()
        {
            return new NvramDriverProvider();
        }
    }
}
