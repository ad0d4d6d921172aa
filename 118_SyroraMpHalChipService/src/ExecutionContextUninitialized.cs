/*
 * Operations available on an instrument before it is fully initialized: reading its update id and
 * legacy device id, playing side-recognition beeps, reading RSSI, verifying an image checksum, and
 * running detect-info commands. Most calls run inside ChipChannel.ExecuteOnConnectedAsync and,
 * when a logger exists, inside a performance sensor. Detect-info commands are built by a factory
 * that is fetched once in the constructor for a fixed service id and
 * DetectInfo.DefaultServiceVersion, and they run through MemoryChipAccessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Logical.Command;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HearingInstrumentCore.Extensions;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService
{
    internal class ExecutionContextUninitialized : ExecutionContextGeneral, IExecutionContextUninitialized
    {
        /// <summary>
        /// Used on each ReadUpdateIdAsync call to build a connectivity object for the current
        /// medium.
        /// </summary>
        private readonly IConnectivityFactory connectivityFactory;

        private readonly IHICommandEventFactory detectInfoHiCommandFactory;

        public ExecutionContextUninitialized(AuroraChipControllerState auroraChipControllerState,
                                             IChipChannel chipControllerChipChannel,
                                             ILoggerProvider loggerProvider,
                                             IPrivateTokenProvider privateTokenProvider,
                                             IHICommandEventFactoryProvider commandEventFactoryProvider,
                                             IChipConfigurationArtifacts chipConfigurationArtifacts,
                                             IControlledStateTimeoutProvider controlledStateTimeoutProvider,
                                             IConnectivityFactory connectivityFactory,
                                             IUninitializeController uninitializeHelper)
            : base(auroraChipControllerState, chipControllerChipChannel, loggerProvider, privateTokenProvider, commandEventFactoryProvider, chipConfigurationArtifacts, controlledStateTimeoutProvider, uninitializeHelper)
        {
            this.connectivityFactory = connectivityFactory;
            // The cast requires the command-event factory provider to also implement
            // IUtlServiceContractsFactory; otherwise construction fails with InvalidCastException.
            this.detectInfoHiCommandFactory = ((IUtlServiceContractsFactory)CommandEventFactoryProvider).GetUtlServiceContractsFactory(33554436u, DetectInfo.DefaultServiceVersion);
        }

        public async Task<Guid> ReadUpdateIdAsync()
        {
            using (Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(ReadUpdateIdAsync)))
            {
                // The medium protocol is read on every call, so the connectivity always matches
                // the channel's current medium.
                var medium = await ChipChannel.GetMediumProtocolAsync().ConfigureAwait(false);
                var connectivity = connectivityFactory.Create(medium, this, MemoryChipAccessor);
                return await connectivity.ReadUpdateIdAsync().ConfigureAwait(false);
            }
        }

        public Task<Dictionary<string, string>> ReadLegacyInstrumentDeviceIdAsync()
        {
            using (Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(ReadLegacyInstrumentDeviceIdAsync)))
            {
                // This catch sees only exceptions raised synchronously while starting
                // ExecuteOnConnectedAsync; a failure inside the returned task reaches the caller
                // instead.
                try
                {
                    return ChipChannel.ExecuteOnConnectedAsync<Dictionary<string, string>>(async () =>
                    {
                        var info = await ChipChannel.ReadLegacyInstrumentDeviceIdAsync().ConfigureAwait(false);
                        return info;
                    });
                }
                catch (Exception ex)
                {
                    Logger?.Error("the legacy instrument can't be identified", ex);
                    // On such a synchronous failure the caller gets an empty dictionary rather
                    // than an exception.
                    return Task.FromResult(new Dictionary<string, string>());
                }
            }
        }

        /// <summary>
        /// Plays the side recognition beeps on the selected instrument
        /// </summary>
        public Task PlaySideRecognitionBeepsAsync(InstrumentDetails selectedInstrument, int volume)
        {
            using (Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(PlaySideRecognitionBeepsAsync)))
            {
                // WFU instruments take a detect_info command with the volume under "feature".
                // Other instruments are initialized first and receive play_side_recognition with
                // the volume under "loudness".
                if (selectedInstrument.IsWfuInstrument)
                {
                    var command = new DetectChipCommand
                    {
                        CommandName = "detect_info.activate_side_recognition",
                        Input = new Dictionary<string, object>
                        {
                            { "feature", volume }
                        }
                    };
                    return ExecuteDetectHICommandAsync(command);
                }

                var input = new Dictionary<string, object>
                {
                    { "loudness", volume }
                };

                var hintPaths = new[]
                {
                    "action_commands.",
                    "app_commands.indicator_engine."
                };

                return ChipChannel.ExecuteOnConnectedAsync(async () =>
                {
                    // Initialization with the instrument's HiidData runs first, in the same
                    // connected scope as the beep command that follows it.
                    await InitializeAsync(selectedInstrument.HiidData).ConfigureAwait(false);

                    await ExecuteHiCommandAsync("play_side_recognition", input, hintPaths).ConfigureAwait(false);
                });
            }
        }

        public async Task<int> GetRssiAsync(string sessionId, string port)
        {
            using (Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(GetRssiAsync)))
            {
                return await ChipChannel.GetRssiAsync(sessionId, port).ConfigureAwait(false);
            }
        }

        [Obsolete]
        public Task<Version> GetDetectInfoServiceVersion()
        {
            // Runs on the connected channel without a performance sensor.
            return ChipChannel.ExecuteOnConnectedAsync(() => MemoryChipAccessor.GetDetectInfoServiceVersion());
        }

        public async Task VerifyImageChecksumAsync(uint expectedChecksum, uint imageSize)
        {
            using (Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(VerifyImageChecksumAsync)))
            {
                await MemoryChipAccessor.VerifyImageChecksumAsync(expectedChecksum, imageSize).ConfigureAwait(false);
            }
            // Logged only after verification completes; if verification throws, nothing is logged.
            Logger?.Debug(() => $"Verify image checksum to HI on port: {Port} - expected checksum: {expectedChecksum}");
        }

        /// <summary>
        /// HearingInstrument Command Executor.
        /// </summary>
        public async Task<DetectChipCommand> ExecuteDetectHICommandAsync(DetectChipCommand command)
        {
            using (Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(ExecuteDetectHICommandAsync)))
            {
                // Set inside the lambda. If the accessor returns null, Output ends up null.
                IHICommand res = null;
                await ChipChannel.ExecuteOnConnectedAsync(async () =>
                {
                    var hiCommand = detectInfoHiCommandFactory.CreateCommand(command.CommandName);
                    // A null Input sends the command with no inputs set.
                    command.Input?.ForEach(kv => hiCommand.SetInput(kv.Key, kv.Value));

                    res = await MemoryChipAccessor.ExecuteDetectHICommandAsync(hiCommand).ConfigureAwait(false);
                }).ConfigureAwait(false);

                // The output is copied into a new dictionary on the same command object that was
                // passed in, and that object is returned.
                command.Output = res?.Output.ToDictionary(k => k.Key, v => v.Value);
                return command;
            }
        }

    }
}
