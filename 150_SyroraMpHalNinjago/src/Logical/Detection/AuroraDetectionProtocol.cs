#nullable enable

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Logical.Hiid;
using Syrora.MpHal.Ninjago.Protocol;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Logical.Detection;

/// <summary>
/// Implementation of detection protocols legacy NINJAGO.
/// </summary>
internal class AuroraDetectionProtocol : DetectionProtocol, IDetectionProtocol
{
    readonly string connectionId;
    readonly string port;
    readonly IMediumService mediumService;
    readonly ProgrammingProtocol programmingProtocol;
    readonly IHiidFactory hiidFactory;
    readonly bool isWireless;

    /// <param name="connectionId">The connection id</param>
    /// <param name="port">The port</param>
    /// <param name="mediumService">The medium service</param>
    /// <param name="programmingProtocol">The programming protocol</param>
    /// <param name="hiidFactory">The HIID factory</param>
    /// <param name="isWireless">True if instrument supports wireless</param>
    public AuroraDetectionProtocol(string connectionId, string port, IMediumService mediumService,
                                   ProgrammingProtocol programmingProtocol, IHiidFactory hiidFactory, bool isWireless)
        : base(connectionId, port, mediumService)
    {
        this.connectionId = connectionId;
        this.port = port;
        this.mediumService = mediumService;
        this.programmingProtocol = programmingProtocol;
        this.hiidFactory = hiidFactory;
        this.isWireless = isWireless;
        logger = LoggerProvider.Instance?.GetLogger<AuroraDetectionProtocol>();
    }

    /// <summary>
    /// Gets the detection information from the instrument.
    /// </summary>
    /// <param name="detectInfo">The op code, currently only 3 is supported.</param>
    /// <returns>The detection information.</returns>
    public async Task<DetectInformation> GetDetectInfoAsync(int detectInfo)
    {
        //AuroraDetectionProtocol only supports opcode 3 (read the HIID data from the instrument).
        if(detectInfo != 3)
            logger?.Debug(() => $"Requested detect info with opcode {detectInfo}, but {nameof(AuroraDetectionProtocol)} only supports GetHIID.");

        // An instrument that is wireless but not yet bonded cannot be read through the programming
        // link, so its identity comes from Bluetooth. Every other case reads NVRAM. The opcode is
        // only logged and never changes this choice.
        DetectInformation detectInformation = await IsWirelessAndNotBondedAsync().ConfigureAwait(false) ? await GetXBleDetectInformationAsync().ConfigureAwait(false) : await GetNvramDetectInformationAsync().ConfigureAwait(false);
        // Decoration runs on every result, including the empty object returned after a failed
        // read.
        return await DecorateDetectInformation(detectInformation).ConfigureAwait(false);
    }

    /// <summary>
    /// Not supported by this class
    /// </summary>
    /// <param name="command">Not used</param>
    /// <returns>None</returns>
    /// <exception cref="NotSupportedException">Not supported by <see cref="AuroraDetectionProtocol" />.</exception>
    public Task<IHICommand?> ExecuteDetectHICommandAsync(IHICommand command) => throw new NotSupportedException();

    /// <summary>
    /// Returns an empty <see cref="Version"/> object since <see cref="AuroraDetectionProtocol"/> does not support version checking.
    /// </summary>
    public Task<Version> GetDetectInfoServiceVersion()
    {
        // Only a warning is logged here. Callers always get a usable result rather than an
        // exception.
        logger?.Warn(() => $"Warning: tried to use {nameof(GetDetectInfoServiceVersion)} on {nameof(AuroraDetectionProtocol)}. Version will be empty.");

        // new Version() is 0.0, which stands for "no version" here.
        return Task.FromResult(new Version());
    }

    /// <summary>
    /// The bond state is queried even when isWireless is false, so the medium is always contacted
    /// once.
    /// </summary>
    private async Task<bool> IsWirelessAndNotBondedAsync()
    {
        var isBonded = await mediumService.IsInstrumentBondedAsync(connectionId, port).ConfigureAwait(false);
        return isWireless && !isBonded;
    }

    private async Task<DetectInformation> GetXBleDetectInformationAsync()
    {
        // Disposing the sensor at the end of the method closes the timing, whichever return path
        // is taken.
        using var perfObserver = logger?.CreatePerformanceSensor(nameof(Ninjago), nameof(GetXBleDetectInformationAsync));

        var hiidResponse = await mediumService.ReadHiidAsync(connectionId, port).ConfigureAwait(false);

        // A failed or null HIID read yields an empty DetectInformation instead of an exception.
        if(hiidResponse.Status != MediumResponseStatus.Success || hiidResponse.Data is null)
        {
            logger?.Error("ReadHiidAsync failed or returned empty data.");
            return new();
        }

        var gattResponse = await mediumService.GattServiceUtility.ReadGattCharacteristicsAsync(connectionId, port).ConfigureAwait(false);

        // The GATT characteristics are needed for the platform UID and the mapped text variables.
        // Without them nothing can be decoded, so this path also returns empty.
        if(gattResponse.Status != MediumResponseStatus.Success || gattResponse.GattCharacteristics is null)
        {
            logger?.Error("ReadGattCharacteristicsAsync failed or returned empty data.");
            return new();
        }

        var hiidData = hiidResponse.Data;
        var gattCharacteristics = gattResponse.GattCharacteristics;

        return DetectInformationFromXble(hiidData, gattCharacteristics);
    }

    /// <summary>
    /// Decodes raw HIID bytes laid out as diet entries in the order returned by GetHiidDietEntries.
    /// Each entry takes exactly its physical block length from the buffer.
    /// </summary>
    private DetectInformation DetectInformationFromXble(IEnumerable<byte> hiidData, IReadOnlyDictionary<string, string> gattCharacteristics)
    {
        try
        {
            ArgumentNullException.ThrowIfNull(hiidData);
            var buffer = new Protocol.ByteBuffer(hiidData);

            // The first two bytes are the major and minor HIID version. For example, bytes 4 and 2
            // give version 4.2.
            var hiidVersion = new Version(buffer.GetByte(), buffer.GetByte());
            if(!hiidFactory.IsCompatible(hiidVersion, out var compatibleHiidVersion))
            {
                // For an incompatible version, the version is kept so callers can report it, and
                // the variable list is empty.
                return new()
                {
                    HiidVersion = hiidVersion,
                    Variables = Enumerable.Empty<IVariable>()
                };
            }

            // This throws KeyNotFoundException or FormatException if the characteristic is missing
            // or not a decimal integer. Only NinjagoException is caught below, so those errors
            // reach the caller.
            var esPlatformTargetUid = int.Parse(gattCharacteristics["com.syrora.bluetooth.characteristic.ESPlatformTargetUID"], CultureInfo.InvariantCulture);
            var hiidMemoryMapContainer = hiidFactory.CreateHiidMemoryMapContainer(compatibleHiidVersion, esPlatformTargetUid);
            var hiidDietEntryNames = hiidFactory.GetHiidDietEntries(compatibleHiidVersion);

            var hiidVariables = new List<IVariable>();
            var physicalMemoryCollection = new PhysicalMemoryCollection();

            // The diet entries start at byte 0 of the data, so the version bytes are read again as
            // part of the first block.
            buffer.Position = 0; //Reset data buffer position, since the hiid version has already been read

            foreach (var dietEntryName in hiidDietEntryNames)
            {
                // The second segment of the dotted path names the diet entry. For "X.Entry.Field"
                // that segment is "Entry".
                var dietEntryHiidVariables = hiidMemoryMapContainer
                    .Where(v => v.Path.Split('.')[1] == dietEntryName)
                    .ToArray();

                //converts the logical addresses into physical so that we can establish what physical memory that needs to be read.
                //After the diet entry field has been read, the variables can be converted back to logical memory so that the variables themselves can be updated.
                var physicalBlock = dietEntryHiidVariables
                    .TransferLogicalToPhysical(false)
                    .Single();

                //Reads all data and updates the memory block with that data.
                //We don't want to keep it dirty so we don't have to write to the instrument wasting time.
                physicalBlock.InitializeDataBuffer(buffer.GetBytes(physicalBlock.Length));

                // Single() above requires each diet entry's variables to map to exactly one
                // contiguous physical block. Otherwise it throws.
                physicalMemoryCollection.AddBlock(physicalBlock);
                hiidVariables.AddRange(dietEntryHiidVariables);
            }

            //All diet entries has been read into memory, so value conversion can begin
            hiidVariables.TransferPhysicalToLogical(physicalMemoryCollection);

            //Once the diet entries are converted we are going to convert the Gatt characteristics to the logical memory path and update the variable
            foreach (var mapping in NvramHiidAccessor.HiidToGattMapping)
            {
                // Every mapped path must exist exactly once in the container. Every mapped
                // characteristic must be present, or the call throws.
                var variable = hiidMemoryMapContainer.Single(v => v.Path == mapping.Key);
                variable.SetTextValue(gattCharacteristics[mapping.Value]);
                hiidVariables.Add(variable);
            }

            // The compatible version is reported, not the raw one read from the bytes.
            return new()
            {
                HiidVersion = compatibleHiidVersion,
                EsPlatformTargetUid = esPlatformTargetUid,
                Variables = hiidVariables,
                IsWfuInstrument = false
            };

        }
        catch (NinjagoException e)
        {
            logger?.Warn("Detection failed with exception: ", e);
            return new();
        }
    }

    /// <summary>
    /// Reads the identity data from the instrument's NVRAM through the programming protocol.
    /// </summary>
    private async Task<DetectInformation> GetNvramDetectInformationAsync()
    {
        try
        {
            //Identify nvram number of the currently installed instrument.
            var identificationResult = await programmingProtocol.IdentifyAsync().ConfigureAwait(false);

            //Initialize Aurora operation so that the programming medium is properly set up for the actual read operation to follow.
            await programmingProtocol.InitializeAsync().ConfigureAwait(false);

            // Identification has already succeeded and initialization has run before this check. A
            // missing file number is treated as lost communication, so it is caught below and
            // gives an empty result.
            if (!identificationResult.TryGetValue(IdentifyResultKeyValues.NvramFileNumber, out var nvramFileNumber))
                throw new NinjagoException(ErrorId.InstrumentCommunicationLost, false, "Unable to identify Nvram when reading Hiid information.");

            var hiidAccessor = new NvramHiidAccessor(programmingProtocol, nvramFileNumber);

            //Get the Hiid version in use
            var hiidVersion = await hiidAccessor.GetHiidVersionAsync().ConfigureAwait(false);

            //If the main hiid version is not supported (too old Mpatch), return an empty DetectInformation object
            if (!hiidFactory.IsCompatible(hiidVersion, out var compatibleHiidVersion))
            {
                logger?.Debug(() => $"Incompatible HIID version: {hiidVersion}");
                // An incompatible version stops here, before the extended identification is read.
                return new() { HiidVersion = hiidVersion, Variables = [] };
            }

            //Creates the container that represents the hiid memory used to build up the result object.
            var esPlatformTargetUid = 0;
            // Without extended identification, the platform UID stays 0 and the default HIID
            // variant is built.
            if (programmingProtocol.IsExtendedIdentificationAvailable(identificationResult))
            {
                //if extended identification is available read the target PlatformUID value to determine a variant of HIID
                var extendedIdentificationOperation = await programmingProtocol
                                                              .ExecuteAsync<OperationGetExtendedIdentification>(new OperationGetExtendedIdentification())
                                                              .ConfigureAwait(false);
                esPlatformTargetUid = (int)extendedIdentificationOperation.EsPlatformTargetUid;
            }

            // As in the Bluetooth path, the container is built from the compatible version and
            // not the raw one.
            var hiidContainer = hiidFactory.CreateHiidMemoryMapContainer(compatibleHiidVersion, esPlatformTargetUid);

            //Get the name of the diet entry & additional variables that represents the full HIID map relevant for the instrument.
            var hiidDietNames = hiidFactory.GetHiidDietEntries(compatibleHiidVersion);

            //Create an IVariable for each diet entry and each additional HIID variable
            var hiidVariables = hiidDietNames
                                    .SelectMany<string, IVariable>(entry => hiidContainer.Where(v => (v.Path.Split('.')[1] == entry)))
                                    .Concat(hiidAccessor.AdditionalHiidVariables.Select(v => hiidContainer.SelectVariable(v)))
                                    .ToArray();

            //Adds the "HasChanged" status to all diet entries that has a reserved size.
            //Otherwise, the entire nvram is read instead of just the diet entry.
            await hiidAccessor.ResolveDietEntriesAsync(hiidVariables).ConfigureAwait(false);

            // ResolveDietEntriesAsync must run first. Without it the read covers the whole NVRAM
            // instead of only the diet entries.
            await programmingProtocol.ReadAsync(hiidVariables, hiidAccessor.CommandEventFactory).ConfigureAwait(false);

            return new()
            {
                HiidVersion = compatibleHiidVersion,
                EsPlatformTargetUid = esPlatformTargetUid,
                Variables = hiidVariables,
                IsWfuInstrument = false
            };
        }
        catch (NinjagoException e)
        {
            // Known protocol failures give an empty result.
            logger?.Warn("Detection failed with exception: ", e);
            return new();
        }
        catch (Exception e)
        {
            // Any other exception is logged and rethrown unchanged.
            logger?.Warn("Detection failed with exception: ", e);
            throw;
        }
    }
}
