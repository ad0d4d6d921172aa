using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

//     The GALMERIA HI Service is responsible for read/write and register notifications for device characteristics
//     that provide information about the CROS device's hearing instrument capabilities.
//     The API user should look for an available Wireless Device Handler service first
//     (i.e. before looking for the GALMERIA HI Service, (since it is the GALMERIA that provides the information on device capabilities).
//     The GALMERIA HI Service is implemented by CROS to work together with specific available services,
//     such as the Hearing Instrument Volume Control and the Hearing Instrument Program Management.
//     The GALMERIA HI Service also uses streaming device services.
namespace Syrora.MpHal.LegacyRemoteControlManager
{
    internal class GalmeriaHiServiceClient : IGalmeriaHiServiceClient
    {
        #region Constructors/Fields
        private const int TINNITUS_BAND_ATTENUATION_CHARACTERISTIC_LENGTH = 8;
        private const int STREAMING_BAND_GAIN_CHARACTERISTIC_LENGTH = 8;
        private const int BATTERY_LEVEL_UNDEFINED = 255;

        private const string VolumeServiceUid = "56772EAF-2153-4F74-ACF3-4368D99FBF5A";
        private const string TotalVolumeCharacteristicUid = "1454E9D6-F658-4190-8589-22AA9E3021EB";
        private const string StreamingVolumeCharacteristicUid = "50632720-4C0F-4BC4-960A-2404BDFDFBCA";
        private const string TinnitusVolumeCharacteristicUid = "E5892EBE-97D0-4F97-8F8E-CB85D16A4CC1";
        private const string VolumeLimitsCharacteristicUid = "58BBCCC5-5A57-4E00-98D5-18C6A0408DFD";
        private const string ProgramCharacteristicUid = "535442F7-0FF7-4FEC-9780-742F3EB00EDA";
        private const string ProgramLimitsCharacteristicUid = "DCBE7A3E-A742-4527-AEB5-CD8DEE63167F";
        private const string ProgramInfoSelectCharacteristicUid = "68BFA64E-3209-4172-B117-F7EAFCE17414";
        private const string ProgramInfoCharacteristicUid = "BBA1C7F1-B445-4657-90C3-8DBD97361A0C";
        private const string ProgramInfoVersionCharacteristicUid = "42E940EF-98C8-4CCD-A557-30425295AF89";
        private const string UsageCharacteristicUid = "BC6829C4-B750-48E6-B6F4-48EC866A1EFB";
        private const string BatteryLevelCharacteristicUid = "D5D0AFFB-35B8-4FDC-A50B-F777C90293B8";
        private const string BioAmplifierCharacteristicUid = "9215A295-B813-483F-9F85-B700D0B7BC75";
        private const string IntSoundGeneratorBandLevelCharacteristicUid = "60415E72-C345-417A-BB2B-BBBA95B2C9A3";
        private const string StreamingDeviceCharacteristicUid = "786FF607-774D-49D6-80A5-A17E08823D91";
        private const string HearingInstrumentStatusCharacteristicUid = "D01AB591-D282-4EF5-B83B-538E0BF32D85";
        private const string UpdateFrequencyCharacteristicUid = "6E557876-CCC4-40E0-8C2D-651542C5AD3D";

        private readonly ILogger logger;
        private readonly IChipService chipService;
        /// <summary>
        /// The dictionaries are keyed by both session and port, so the same port can have separate
        /// subscriptions and separate battery state in different sessions.
        /// </summary>
        private readonly ConcurrentDictionary<(string sessionId, string port), IChipCallbacks> callbacks = new ConcurrentDictionary<(string sessionId, string port), IChipCallbacks>();
        private readonly ConcurrentDictionary<(string sessionId, string port), bool> isBatteryInfoAtThisService = new ConcurrentDictionary<(string sessionId, string port), bool>();

        public GalmeriaHiServiceClient(ILogger<GalmeriaHiServiceClient> logger, IChipService chipService)
        {
            this.logger = logger;
            this.chipService = chipService;
        }

        #endregion

        #region VolumeControl

        /// <summary>
        /// Sets the volume value for the Hearing instrument at the given device port.
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="volume"></param>
        /// <param name="volumeMuted"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public Task SetVolumeAsync(string sessionId, string port, int volume, bool volumeMuted, VolumeSource source)
        {
            // Only total, streaming and tinnitus volume have a characteristic; any other source
            // throws before anything is sent.
            if (!volumeCharacteristics.TryGetValue(source, out var characteristic))
            {
                throw new InvalidOperationException($"The volumetype {source} is not supported");
            }

            return WriteToCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                characteristic,
                VolumeCommandData.ToCharacteristicData(volume, volumeMuted));
        }

        /// <summary>
        /// Gets the volume from the Hearing instrument
        /// for the given volumeSource.
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="volumeSource"> VolumeSource: TotalVolume, StreamVolume or TinnitusVolume </param>
        /// <returns> Returns the volume for the given volumeSource</returns>
        public async Task<VolumeInfo> GetVolumeAsync(string sessionId, string port, VolumeSource volumeSource)
        {
            if (!volumeCharacteristics.TryGetValue(volumeSource, out var characteristic))
            {
                throw new InvalidOperationException($"The volumetype {volumeSource} is not supported");
            }

            // The read reuses the same source-to-characteristic table as the setter, so a source
            // that can be set can also be read.
            var rawData = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                characteristic).ConfigureAwait(false);
            return VolumeCommandData.FromCharacteristicData(rawData, volumeSource);
        }

        /// <summary>
        /// Gets the volume range from the connected Hearing instrument
        /// Used for recording the min and max value so that the volume percentage can be calculated.
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns> Returns a VolumeRange with TotalVolume, StreamVolume and TinnitusVolume</returns>
        public async Task<VolumeRanges> GetVolumeRangesAsync(string sessionId, string port)
        {
            byte[] rawData = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                VolumeLimitsCharacteristicUid)
                .ConfigureAwait(false);

            return VolumeRangesCommandData.FromCharacteristicData(rawData);
        }

        #endregion

        #region HearingDeviceInformation

        /// <summary>
        /// Sets the currently actively program for the hearing instrument
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="programId">Id of the program</param>
        /// <returns></returns>
        public Task SetProgramAsync(string sessionId, string port, int programId)
        {
            // The cast keeps only the low byte of programId, so for example 256 is written as 0.
            return WriteToCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                ProgramCharacteristicUid,
                new byte[] { (byte)programId });
        }

        /// <summary>
        /// Gets the programId that is currently active for the Hearing instrument
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>Id of the active program</returns>
        public async Task<int> GetProgramAsync(string sessionId, string port)
        {
            byte[] rawData = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                ProgramCharacteristicUid)
                .ConfigureAwait(false);

            // Only the first byte is used, so program ids fit in 0 to 255; a null or empty read
            // makes this line throw.
            return rawData[0];
        }

        /// <summary>
        /// Gets information on all the available programs on the Hearing instrument.
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>Array of program infos</returns>
        public async Task<ProgramInfo[]> GetProgramInfoAsync(string sessionId, string port)
        {
            var availablePrograms = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                ProgramLimitsCharacteristicUid)
                .ConfigureAwait(false);

            // The version is read once before the loop and passed to every parse, so each entry is
            // decoded with the same layout.
            int programInfoVersion = await GetProgramInfoVersionAsync(sessionId, port).ConfigureAwait(false);

            // BitArray numbers bits least-significant first within each byte, so bit j is program
            // j; for example a limits byte of 0x05 selects programs 0 and 2, and two bytes give
            // indexes up to 15.
            var bitmask = new BitArray(availablePrograms);
            var programInfo = new List<ProgramInfo>();
            for (int j = 0; j < bitmask.Length; j++)
            {
                if (bitmask[j])
                {
                    // Program info is read through a select-then-read pair: the index written to
                    // the select characteristic decides which program the following read of the
                    // info characteristic returns, so these two calls must stay in this order and
                    // must not interleave with another caller doing the same on this port.
                    await WriteToCharacteristicAsync(sessionId, port,
                    VolumeServiceUid,
                    ProgramInfoSelectCharacteristicUid,
                    new byte[] { (byte)j })
                    .ConfigureAwait(false);

                    var rawProgramInfoData = await ReadFromCharacteristicAsync(sessionId, port,
                        VolumeServiceUid,
                        ProgramInfoCharacteristicUid).
                        ConfigureAwait(false);

                    programInfo.Add(ProgramInfoCommandData.FromCharacteristicData(rawProgramInfoData, j, programInfoVersion));
                }
            }

            // Writing 255 clears the selection after the loop; this also runs when no bit is set,
            // so the selection is always cleared when the method completes without throwing.
            await WriteToCharacteristicAsync(sessionId, port,
                   VolumeServiceUid,
                   ProgramInfoSelectCharacteristicUid,
                   new byte[] { 255 })
                   .ConfigureAwait(false); //Unselect the program

            return programInfo.ToArray();
        }

        /// <summary>
        /// Gets the version of Program Info
        /// 0x01 - the program priority is available.
        /// 0x00 - only available programs are reported.
        /// 0xFF - unknown or program info not available
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>programInfoVersion</returns>
        public async Task<int> GetProgramInfoVersionAsync(string sessionId, string port)
        {
            byte[] rawVersionData = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                ProgramInfoVersionCharacteristicUid)
                .ConfigureAwait(false);

            return ProgramInfoVersionCommandData.FromCharacteristicData(rawVersionData);
        }

        /// <summary>
        /// Gets some usage information for the connected hearing instrument
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>Information on operating time and wearing time</returns>
        public async Task<UsageInfo> GetUsageInfoAsync(string sessionId, string port)
        {
            var rawData = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                UsageCharacteristicUid)
                .ConfigureAwait(false);
            return UsageInfoCommandData.FromCharacteristicData(rawData);
        }

        /// <summary>
        /// Gets information on the battery level of the connected hearing instrument
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>Battery information</returns>
        public async Task<BatteryInfo> GetBatteryInfoAsync(string sessionId, string port)
        {
            var rawData = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                BatteryLevelCharacteristicUid)
                .ConfigureAwait(false);
            return BatteryInfoCommandData.FromCharacteristicData(rawData);
        }

        #endregion

        #region Stimuli

        /// <summary>
        /// Gets tinnitus modulation settings
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>Information if tinnitus moduelation is enabled and its modulation type</returns>
        public async Task<TinnitusModulationInfo> GetTinnitusModulationAsync(string sessionId, string port)
        {
            var rawData = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                BioAmplifierCharacteristicUid)
                .ConfigureAwait(false);
            return TinnitusModulationCommandData.FromCharacteristicData(rawData);
        }

        /// <summary>
        /// Sets if the tinnitus modulation is enabled and its modulation type for an external hearing instrument
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="isEnabled">Is modulation enabled or disabled</param>
        /// <param name="tinnitusModulationType">Which modulation type to set</param>
        /// <returns></returns>
        public async Task SetTinnitusModulationAsync(string sessionId, string port, bool isEnabled, TinnitusModulationType tinnitusModulationType)
        {
            // This is a read-modify-write on the shared bio amplifier characteristic: the current
            // bytes are read first so that only the modulation fields change and the other
            // settings in the same value are kept.
            var dataToChange = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                BioAmplifierCharacteristicUid)
                .ConfigureAwait(false);

            var data = TinnitusModulationCommandData.ToCharacteristicData(dataToChange, isEnabled, tinnitusModulationType);

            await WriteToCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                BioAmplifierCharacteristicUid,
                data).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the attenuation (in dB) for specific frequency bands in the internal sound generator
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns> Attenuation (in dB) for those frequency bands </returns>
        public async Task<int[]> GetTinnitusBandAttenuationAsync(string sessionId, string port)
        {
            var rawData = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                IntSoundGeneratorBandLevelCharacteristicUid)
                .ConfigureAwait(false);
            return TinnitusBandAttenuationCommandData.FromCharacteristicData(rawData);
        }

        /// <summary>
        /// Sets the attenuation (in dB) for specific frequency bands in the internal sound generator
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="bandAttenuation">Attenuation (in dB) for those frequency bands</param>
        /// <returns></returns>
        public async Task SetTinnitusBandAttenuationAsync(string sessionId, string port, int[] bandAttenuation)
        {
            // The band-level characteristic is read first both to check support and to keep the
            // bytes that the attenuation values do not replace.
            var dataToChange = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                IntSoundGeneratorBandLevelCharacteristicUid)
                .ConfigureAwait(false);

            // The support check comes before the length check, so an unsupported device reports
            // NotSupportedException even when the array is also the wrong size.
            if (!TinnitusBandAttenuationCommandData.IsSupported(dataToChange))
            {
                throw new NotSupportedException($"A call to {nameof(SetTinnitusBandAttenuationAsync)} is not supported");
            }

            // Exactly 8 values are required; a null array throws NullReferenceException here
            // rather than ArgumentException.
            if (bandAttenuation.Length != TINNITUS_BAND_ATTENUATION_CHARACTERISTIC_LENGTH)
            {
                throw new ArgumentException($"Invalid length of bandAttenuation, expected: {TINNITUS_BAND_ATTENUATION_CHARACTERISTIC_LENGTH} actual: {bandAttenuation.Length}");
            }

            var data = TinnitusBandAttenuationCommandData.ToCharacteristicData(dataToChange, bandAttenuation);

            await WriteToCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                IntSoundGeneratorBandLevelCharacteristicUid,
                data).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets if noise suppresion is enabled
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>True if enabled, otherwise false</returns>
        public async Task<bool> GetNoiseSuppressionBoostAsync(string sessionId, string port)
        {
            var rawdata = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                BioAmplifierCharacteristicUid)
                .ConfigureAwait(false);
            return NoiseSuppressionCommandData.FromCharacteristicData(rawdata);
        }

        /// <summary>
        /// Sets if noise suppresion is enabled
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="enableBoost">True if enabled, otherwise false</param>
        /// <returns></returns>
        public async Task SetNoiseSuppressionBoostAsync(string sessionId, string port, bool enableBoost)
        {
            // The same bio amplifier characteristic also holds the modulation settings, so it is
            // read first and only the boost field is changed.
            var dataToChange = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                BioAmplifierCharacteristicUid)
                .ConfigureAwait(false);

            if (!NoiseSuppressionCommandData.IsSupported(dataToChange))
            {
                throw new NotSupportedException($"A call to {nameof(SetNoiseSuppressionBoostAsync)} is not supported");
            }

            var data = NoiseSuppressionCommandData.ToCharacteristicData(dataToChange, enableBoost);

            // The written value is built from the bytes just read; when it comes back empty
            // nothing is written and only a debug line is logged, so the caller gets no error.
            if (data.Any())
            {
                // This write asks for a response, unlike the default NoResponse write.
                await WriteToCharacteristicAsync(sessionId, port,
                    VolumeServiceUid,
                    BioAmplifierCharacteristicUid,
                    data,
                    WriteToCharacteristicType.Response)
                    .ConfigureAwait(false);
            }
            else
            {
                logger?.Debug("Data read from Make audible is not supported for boosting");
            }
        }

        /// <summary>
        /// Set gain for specific frequency bands of the equalizer during hearing streaming.
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="bandGains">Array of 8 band gains dB: 250Hz 500Hz 1kHz 2kHz 3kHz 4kHz 6kHz 8kHz</param>
        /// <returns></returns>
        public async Task SetStreamingBandGainsAsync(string sessionId, string port, int[] bandGainsDb)
        {
            // The same band-level characteristic is used here as for tinnitus attenuation, so
            // writing streaming gains rewrites bytes read from that shared value.
            var dataToChange = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                IntSoundGeneratorBandLevelCharacteristicUid)
                .ConfigureAwait(false);

            if (!StreamingBandGainsCommandData.IsSupported(dataToChange))
            {
                throw new NotSupportedException($"A call to {nameof(SetStreamingBandGainsAsync)} is not supported");
            }

            // The null-conditional makes a null array fail this length check, so null is reported
            // as ArgumentException with an empty actual length.
            if (bandGainsDb?.Length != STREAMING_BAND_GAIN_CHARACTERISTIC_LENGTH)
            {
                throw new ArgumentException($"Invalid length of bandGains, expected: {STREAMING_BAND_GAIN_CHARACTERISTIC_LENGTH} actual: {bandGainsDb?.Length}");
            }
            // Each gain must fit in one byte, from 0 to 255 inclusive.
            if (bandGainsDb.Any(bg => bg < 0 || bg > 255))
            {
                throw new ArgumentOutOfRangeException(nameof(bandGainsDb), $"StreamingBandGain is not in valid range between 0 and 255.");
            }
            var data = EqualizerCommandData.ToCharacteristicData(dataToChange, bandGainsDb);

            await WriteToCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                IntSoundGeneratorBandLevelCharacteristicUid,
                data).ConfigureAwait(false);
        }

        /// <summary>
        /// Selects the external hearing aid at the port to use the streaming device at thge specified device handle
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="deviceHandle">The device handle of the streaming device</param>
        /// <param name="macAddress">The mac address of the streaming device</param>
        /// <returns></returns>
        public async Task SelectStreamingDeviceAsync(string sessionId, string port, int deviceHandle, byte[] macAddress)
        {
            var data = StreamingDeviceCommandData.ToCharacteristicData(deviceHandle, macAddress);

            // The streaming device selection is written with a response requested.
            await WriteToCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                StreamingDeviceCharacteristicUid,
                data,
                WriteToCharacteristicType.Response).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets gain for specific frequency bands of the equalizer during hearing streaming.
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>Array of 8 band gains dB: 250Hz 500Hz 1kHz 2kHz 3kHz 4kHz 6kHz 8kHz</returns>
        public async Task<int[]> GetStreamingBandGainsAsync(string sessionId, string port)
        {
            var rawdata = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                IntSoundGeneratorBandLevelCharacteristicUid)
                .ConfigureAwait(false);
            return StreamingBandGainsCommandData.FromCharacteristicData(rawdata);
        }

        /// <summary>
        /// Gets state info for audio streaming
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <returns>StreamingStateInfo</returns>
        public async Task<StreamingStateInfo> GetStreamingStateAsync(string sessionId, string port)
        {
            var rawdata = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                HearingInstrumentStatusCharacteristicUid)
                .ConfigureAwait(false);
            return StreamingStateCommandData.FromCharacteristicData(rawdata);
        }

        #endregion

        #region General

        /// <summary>
        /// Sets the update frequency in seconds with which measurement data of the CROS Device is
        /// left unread by external hearing instrument before the instrument is muted
        /// </summary>
        /// <param name="sessionId"> The callers session id </param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="updateFrequecy"> update frequecy in seconds</param>
        /// <returns></returns>
        public async Task SetUpdateFrequencyAsync(string sessionId, string port, int updateFrequency)
        {
            // The value is limited to 0 to 255 because it is sent as one byte after a leading 0;
            // for example 30 is sent as { 0, 30 }.
            if (updateFrequency < 0 || updateFrequency > 255)
            {
                throw new ArgumentException($"Invalid value for updateFrequence: {updateFrequency}. Must be between 0 and 255.");
            }

            await WriteToCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                UpdateFrequencyCharacteristicUid,
                new byte[] { 0, (byte)updateFrequency }).ConfigureAwait(false);
        }
        #endregion

        #region privateMethods
        /// <summary>
        /// Reads the data from the given characteristics send through the chip service
        /// </summary>
        /// <param name="sessionId">The callers session id</param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="serviceUid">Label that identifies an Hearing instrument service</param>
        /// <param name="characteristicsUid">Label that identifies an Hearing instrument service characteristics</param>
        /// <returns>Returns the data read from the characteristic</returns>
        private async Task<byte[]> ReadFromCharacteristicAsync(string sessionId, string port, string serviceUid, string characteristicsUid)
        {
            try
            {
                var command = new ReadFromCharacteristicChipCommand
                {
                    SessionId = sessionId,
                    Port = port,
                    ServiceUid = serviceUid,
                    CharacteristicsUid = characteristicsUid
                };
                var response = (ReadFromCharacteristicChipCommand)await chipService.ExecuteChipCommandAsync(
                    sessionId,
                    port,
                    command)
                    .ConfigureAwait(false);

                // This returns null when the chip service returns null; a response of another
                // command type makes the cast throw instead.
                return response?.Data;
            }
            catch (Exception ex)
            {
                // Every failure is logged with session, port and both ids, then rethrown
                // unchanged, so callers still see the original exception.
                logger?.Error($"{nameof(ReadFromCharacteristicAsync)} failed for {nameof(sessionId)}: {sessionId}, {nameof(port)}: {port}, {nameof(serviceUid)}: {serviceUid}, {nameof(characteristicsUid)}: {characteristicsUid}", ex);
                throw;
            }
        }

        /// <summary>
        /// Writes data to the given characteristics through the chip service
        /// </summary>
        /// <param name="sessionId">The callers session id</param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="serviceUid">Label that identifies an Hearing instrument service</param>
        /// <param name="characteristicsUid">Label that identifies an Hearing instrument service characteristics</param>
        /// <param name="data">The data to written to the characteristic</param>
        /// <param name="writeType">The way the data is expected to be written</param>
        private async Task WriteToCharacteristicAsync(string sessionId, string port, string serviceUid, string characteristicsUid, byte[] data, WriteToCharacteristicType writeType = WriteToCharacteristicType.NoResponse)
        {
            try
            {
                var command = new WriteToCharacteristicChipCommand(writeType)
                {
                    SessionId = sessionId,
                    Port = port,
                    ServiceUid = serviceUid,
                    CharacteristicsUid = characteristicsUid,
                    Data = data
                };
                await chipService.ExecuteChipCommandAsync(
                    sessionId,
                    port,
                    command)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Write failures are logged with the same context as reads and then rethrown.
                logger?.Error($"{nameof(WriteToCharacteristicAsync)} failed for {nameof(sessionId)}: {sessionId}, {nameof(port)}: {port}, {nameof(serviceUid)}: {serviceUid}, {nameof(characteristicsUid)}: {characteristicsUid}", ex);
                throw;
            }
        }

        /// <summary>
        /// Registers callbacks for changes on the characteristics identified on the GALMERIA HI-Service characteristic.
        /// Enabling of notifications is done through a call to Chip Service
        /// </summary>
        /// <param name="sessionId">The callers session id</param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        /// <param name="legacyRemoteControlEventCallbackHandler">Callbacks to be invoked on changes to characteristics</param>
        public async Task SubscribeAsync(string sessionId, string port, ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler)
        {
            var chipCallbacks = new GalmeriaHiServiceChipCallbacks(sessionId, port, logger, legacyRemoteControlEventCallbackHandler);
            // Only one callback set is kept per session and port; a second subscribe keeps the
            // first handler and does not register the new one with the chip service.
            if (callbacks.TryAdd((sessionId, port), chipCallbacks))
            {
                chipService.Subscribe(sessionId, chipCallbacks);
            }
            else
            {
                logger?.Debug(() => $"Could not subscribe callbacks for session {sessionId} and port {port}");
            }
            // The battery characteristic is left out of the bulk enable because it is enabled
            // separately below, where the service's reply decides whether battery data is kept.
            var characteristicsToSubscribeTo = GalmeriaHiServiceCharacteristic.AllNotifiableCharacteristics.Except(new[] { BatteryLevelCharacteristicUid }).ToArray();
            // Notifications are enabled even when the callbacks were not added because a
            // registration already existed for this session and port; the earlier registration
            // stays in place.
            await SetNotificationsAtCharacteristicsAsync(sessionId, port, true, characteristicsToSubscribeTo).ConfigureAwait(false);
            // This runs after the bulk enable, so battery support is decided last and is recorded
            // per session and port.
            await HandleBatteryInfoNotification(sessionId, port).ConfigureAwait(false);
        }

        /// <summary>
        /// Unregisters callbacks for changes on the characteristics identified on the GALMERIA HI-Service characteristic.
        /// Disabling of notifications is done through a call to Chip Service.
        /// </summary>
        /// <param name="sessionId">The callers session id</param>
        /// <param name="port">Port on which the External Hearing Instrument is attatched</param>
        public async Task UnsubscribeAsync(string sessionId, string port)
        {
            // Notifications are disabled even when no callbacks were registered for this session
            // and port.
            if (callbacks.TryRemove((sessionId, port), out var subscriber))
            {
                chipService.Unsubscribe(sessionId, subscriber);
            }
            else
            {
                logger?.Debug(() => $"Could not unsubscribe callbacks for session {sessionId} and port {port}");
            }

            // Unsubscribe disables all notifiable characteristics, including battery, whether or
            // not battery was enabled at subscribe time.
            var characteristicsToSubscribeTo = GalmeriaHiServiceCharacteristic.AllNotifiableCharacteristics.ToArray();

            await SetNotificationsAtCharacteristicsAsync(sessionId, port, false, characteristicsToSubscribeTo).ConfigureAwait(false);
        }

        private async Task SetNotificationsAtCharacteristicsAsync(string sessionId, string port, bool enable, params string[] characteristicsUids)
        {
            try
            {
                var command = CreateCommand(sessionId, port, enable, characteristicsUids);

                await chipService.ExecuteChipCommandAsync(
                    sessionId,
                    port,
                    command).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger?.Error($"SetNotificationsAtCharacteristicAsync failed for {nameof(sessionId)}: {sessionId}, {nameof(port)}: {port}", ex);
                throw;
            }
        }

        private async Task HandleBatteryInfoNotification(string sessionId, string port)
        {
            try
            {
                var batteryInfoCharacteristicSupported = false;
                var command = CreateCommand(sessionId, port, true, BatteryLevelCharacteristicUid);
                var characteristicsResponse = (CharacteristicNotificationsChipCommand)await chipService.ExecuteChipCommandAsync(
                sessionId,
                port,
                command).ConfigureAwait(false);

                var subscribedCharacteristics = characteristicsResponse?.SubscribedCharacteristicsUids;
                // The battery reading is checked only when the service reports the battery
                // characteristic among the subscribed ones; otherwise support stays false.
                if (subscribedCharacteristics?.Contains(BatteryLevelCharacteristicUid) == true)
                {
                    var batteryInfo = await GetBatteryInfoAsync(sessionId, port).ConfigureAwait(false);
                    // A level of BATTERY_LEVEL_UNDEFINED (255) means the device has no battery
                    // value, so the subscription is dropped and support is recorded as false.
                    if (batteryInfo.Level != BATTERY_LEVEL_UNDEFINED)
                    {
                        batteryInfoCharacteristicSupported = true;
                    }
                    else
                    {
                        //Subscribed but does not have battery info: unsubscribe to avoid reading the characteristic repeatedly on each notification for other chratecteristics
                        command = CreateCommand(sessionId, port, false, BatteryLevelCharacteristicUid);
                        await chipService.ExecuteChipCommandAsync(
                            sessionId,
                            port,
                            command).ConfigureAwait(false);
                    }
                }
                // The value is overwritten on every subscribe, so a later subscribe on the same
                // session and port replaces the earlier result.
                isBatteryInfoAtThisService.AddOrUpdate((sessionId, port), batteryInfoCharacteristicSupported, (_, __) => batteryInfoCharacteristicSupported);

            }
            catch (Exception ex)
            {
                logger?.Error($"{nameof(HandleBatteryInfoNotification)} failed for {nameof(sessionId)}: {sessionId}, {nameof(port)}: {port}", ex);
                throw;
            }
        }

        /// <summary>
        /// Every notification command targets VolumeServiceUid, so only characteristics of that
        /// service can be enabled or disabled here.
        /// </summary>
        private CharacteristicNotificationsChipCommand CreateCommand(string sessionId, string port, bool enable, params string[] characteristicsUids)
            => new CharacteristicNotificationsChipCommand
            {
                SessionId = sessionId,
                Port = port,
                ServiceUid = VolumeServiceUid,
                CharacteristicsUids = characteristicsUids,
                Enable = enable
            };

        /// <summary>
        /// This table is the only mapping from volume sources to characteristics; adding a source
        /// needs an entry here, or both the getter and the setter reject it.
        /// </summary>
        private readonly IDictionary<VolumeSource, string> volumeCharacteristics = new Dictionary<VolumeSource, string>
        {
            { VolumeSource.Main, TotalVolumeCharacteristicUid },
            { VolumeSource.Streaming, StreamingVolumeCharacteristicUid },
            { VolumeSource.Tinnitus, TinnitusVolumeCharacteristicUid }
        };

        /// <summary>
        /// This returns false for a session and port that were never subscribed, or where battery
        /// data was found undefined.
        /// </summary>
        public bool IsBatteryInfoCharacteristicSupported(string sessionId, string port)
        {
            if (isBatteryInfoAtThisService.TryGetValue((sessionId, port), out bool supported))
            {
                return supported;
            }

            return false;
        }

        /// <summary>
        /// Gets if the streaming equalizer settings characteristic is supported by the device
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public async Task<bool> IsStreamingEqualizerSettingsSupportedAsync(string sessionId, string port)
        {
            // Support is decided from the bytes currently stored in the band-level characteristic,
            // so each call reads the device again.
            var dataToChange = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                IntSoundGeneratorBandLevelCharacteristicUid)
                .ConfigureAwait(false);

            return StreamingBandGainsCommandData.IsSupported(dataToChange);
        }

        /// <summary>
        /// Gets if the tinnidus equalizer settings characteristic is supported by the device
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public async Task<bool> IsTinnitusEqualizerSettingsSupportedAsync(string sessionId, string port)
        {
            var dataToChange = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                IntSoundGeneratorBandLevelCharacteristicUid)
                .ConfigureAwait(false);

            return TinnitusBandAttenuationCommandData.IsSupported(dataToChange);
        }

        /// <summary>
        /// Gets if the noise suppression settings characteristic is supported by the device
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public async Task<bool> IsNoiseSuppressionBoostSupportedAsync(string sessionId, string port)
        {
            // Support for boost is decided from the bio amplifier bytes, the same check the setter
            // uses before writing.
            var rawdata = await ReadFromCharacteristicAsync(sessionId, port,
                VolumeServiceUid,
                BioAmplifierCharacteristicUid)
                .ConfigureAwait(false);

            return NoiseSuppressionCommandData.IsSupported(rawdata);
        }

        #endregion
    }
}
