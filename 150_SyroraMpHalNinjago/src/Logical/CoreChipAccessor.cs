/*
 * Wraps one hearing instrument on one port behind a state object and a programming protocol that
 * is built once in the constructor for the given protocol version. Reads, writes, identification,
 * program changes and soft resets go through the current state. That state starts as InitialState
 * and is replaced by an InitializedState by either initialize method. Detection calls build a
 * fresh detection protocol each time, and the remaining calls go straight to the programming
 * protocol. Readiness checks identify the instrument, repeating when a timeout is given, and turn
 * the answer into result flags. Boot resets are sent as link control commands only when the
 * protocol is the Aurora one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Logical.Detection;
using Syrora.MpHal.Ninjago.Protocol;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>
    /// Access to one hearing instrument on a port: the programming protocol for the medium's
    /// transport, and the access state (initial until <see cref="InitializeAsync"/>, then
    /// initialized) that reads, writes and runs HI commands over it.
    /// </summary>
    public class CoreChipAccessor : ICoreChipAccessor
    {
        /// <summary>
        /// Milliseconds between two identifications while VerifyInstrumentReadyAsync waits for the
        /// application.
        /// </summary>
        private const int ApplicationPollInterval = 100;

        private readonly IMediumService mediumService;
        private readonly IHiidFactory hiidFactory;
        private readonly string connectionId;
        private readonly string protocol;
        private readonly ILogger logger;
        /// <summary>
        /// Only the initialize methods replace this. Each state-bound call reads it at call time,
        /// so a call started before the switch stays with the old state.
        /// </summary>
        private AccessorState state;
        /// <summary>
        /// Set by Dispose(bool) so that the programming protocol is disposed at most once.
        /// </summary>
        private bool disposed;

        /// <param name="protocol">The medium's transport protocol ("PIF2", "IIC", "BLE" or "SWD").</param>
        public CoreChipAccessor(IMediumService mediumService, IHICommandEventFactoryProvider commandEventFactoryProvider,
            IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch, IHiidFactory hiidFactory, string protocol, string connectionId,
            string port, ProgrammingProtocolVersions programmingProtocolVersion = ProgrammingProtocolVersions.Aurora)
        {
            // Checked before the protocol factory below receives the same argument. The other
            // services and strings are stored unchecked.
            this.mediumService = mediumService ?? throw new ArgumentNullException(nameof(mediumService));
            this.hiidFactory = hiidFactory;
            this.protocol = protocol;
            this.connectionId = connectionId;
            Port = port;
            CommandEventFactoryProvider = commandEventFactoryProvider;
            // The protocol object is fixed for the accessor's life. GetProgrammingProtocolVersion
            // and each detection protocol read its Version.
            ProgrammingProtocol = new ProgrammingProtocolFactory(mediumService, commandEventFactoryProvider, utlMetadataHandlerSwitch,
                protocol, connectionId, port).Create(programmingProtocolVersion);
            // Until an initialize method runs, state-bound calls go to InitialState. It is the
            // only state that receives the hiid factory.
            state = new InitialState(ProgrammingProtocol, hiidFactory);
            // Null when no global provider is set. The one use below guards with ?.
            logger = LoggerProvider.Instance?.GetLogger(GetType().FullName);
        }

        public string Port { get; }

        public ProgrammingProtocol ProgrammingProtocol { get; }

        public IHICommandEventFactoryProvider CommandEventFactoryProvider { get; }

        /// <summary>
        /// Handlers attach to the fixed programming protocol's event itself, so they stay
        /// subscribed across state changes.
        /// </summary>
        public event EventHandler<EventDataReceivedEventArgs> OnDataReceived
        {
            add => ProgrammingProtocol.EventDataReceived += value;
            remove => ProgrammingProtocol.EventDataReceived -= value;
        }

        /// <summary>
        /// Clears the instrument's operation queue, reads its communication parameters and moves to
        /// the initialized state.
        /// </summary>
        public async Task InitializeAsync()
        {
            // The new state becomes current only after its parameters have been read. If that
            // throws, the accessor keeps its previous state.
            var initialized = new InitializedState(CommandEventFactoryProvider, ProgrammingProtocol);
            await initialized.InitializeCommunicationParametersAsync().ConfigureAwait(false);
            state = initialized;
        }

        /// <summary>
        /// Only clears the instrument's operation queue, without reading its communication parameters; HI commands
        /// (the session opening) run from here on.
        /// </summary>
        public Task InitializeMinimalAsync()
        {
            // Here the state switches before the protocol's initialization runs, so it is already
            // the initialized state even if the returned task faults.
            state = new InitializedState(CommandEventFactoryProvider, ProgrammingProtocol);
            return ProgrammingProtocol.InitializeAsync();
        }

        public Task ExecuteHICommandsAsync(params IHICommand[] commands)
        {
            return state.ExecuteHiCommandsAsync(commands);
        }

        /// <summary>
        /// Soft resets go through the instrument application; the boot resets need the medium's
        /// link control, which is not reached through the programming protocol.
        /// </summary>
        public async Task<bool> ResetInstrumentAsync(ResetType resetType = ResetType.SoftReset, bool waitForInstrumentReady = true)
        {
            // The boot resets go through the PIF2 link control: a power reset boots the image in NVRAM, leaving the UID code
            // boots into programming mode, the muted boot runs the driver written to RAM. Booting on an error (an image
            // whose check found a virus) stays in programming mode too, where the NVRAM driver is loaded into RAM.
            Protocol.PIF2.Pif2ControlType? control = resetType switch
            {
                ResetType.BootFromRam or ResetType.Muted => Protocol.PIF2.Pif2ControlType.ResetBootFromRam,
                ResetType.BootFromNvram or ResetType.Power => Protocol.PIF2.Pif2ControlType.ResetBootFromNvram,
                ResetType.BootIntoProgrammingMode or ResetType.UidCode or ResetType.BootOnError => Protocol.PIF2.Pif2ControlType.ResetBootProgrammingMode,
                ResetType.Backdoor => Protocol.PIF2.Pif2ControlType.Backdoor,
                _ => null,
            };
            // A boot reset on a protocol other than Aurora falls through to the soft-reset mapping
            // below. Its type has no case there, so it throws NotSupportedException.
            if (control != null && ProgrammingProtocol is AuroraProgrammingProtocol aurora)
            {
                await aurora.ControlAsync(control.Value).ConfigureAwait(false);
            }
            else
            {
                // Example: SoftResetSkipJingle maps to SkipStartJingle and runs through the
                // current state. Power reaches this switch only on a non-Aurora protocol, and then
                // it throws.
                SoftResetOptions options = resetType switch
                {
                    ResetType.SoftReset => SoftResetOptions.None,
                    ResetType.SoftResetSkipJingle => SoftResetOptions.SkipStartJingle,
                    ResetType.SoftResetHard => SoftResetOptions.HardReset,
                    _ => throw new NotSupportedException($"Reset {resetType} is not available through the programming protocol."),
                };

                await state.SoftResetAsync(options).ConfigureAwait(false);
            }

            // Without waiting, true only means the reset was sent.
            if (!waitForInstrumentReady)
            {
                return true;
            }

            // In programming mode only the boot code runs: there is no application to wait for.
            var ready = control == Protocol.PIF2.Pif2ControlType.ResetBootProgrammingMode
                ? VerifyInstrumentOptions.FirmwareReady
                : VerifyInstrumentOptions.FirmwareReady | VerifyInstrumentOptions.ApplicationReady;
            // Called with throwsIfNotReady set to false and no timeout, so the instrument is
            // identified once and not polled.
            var results = await VerifyInstrumentReadyAsync(ready, false).ConfigureAwait(false);
            // True only when the flags hold both FirmwareReady and ApplicationReady.
            return results.HasFlag(VerifyInstrumentResults.FirmwareReady) && results.HasFlag(VerifyInstrumentResults.ApplicationReady);
        }

        public Task<Dictionary<string, int>> IdentifyAsync()
        {
            return state.IdentifyAsync();
        }

        public Task<DetectInformation> GetDetectInformationAsync(int detectInfo)
        {
            // Every detection call builds a new detection protocol; see CreateDetectionProtocol.
            return CreateDetectionProtocol().GetDetectInfoAsync(detectInfo);
        }

        public Task<ICollection<ServiceInfo>> ServiceDiscovery()
        {
            return ProgrammingProtocol.ServiceDiscoveryAsync();
        }

        public Task CloseAsync()
        {
            return ProgrammingProtocol.CloseAsync();
        }

        public Task<IHICommand> ExecuteDetectHICommandAsync(IHICommand command)
        {
            return CreateDetectionProtocol().ExecuteDetectHICommandAsync(command);
        }

        public Task<Version> GetDetectInfoServiceVersion()
        {
            return CreateDetectionProtocol().GetDetectInfoServiceVersion();
        }

        public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
        {
            return ProgrammingProtocol.SetKeepAlivePeriod(keepAlivePeriod);
        }

        /// <summary>
        /// Identifies the instrument and checks it against the options. With an application timeout
        /// (milliseconds) the instrument is identified again until its application is ready or the
        /// time is up.
        /// </summary>
        public async Task<VerifyInstrumentResults> VerifyInstrumentReadyAsync(VerifyInstrumentOptions checkOptions = VerifyInstrumentOptions.All,
            bool throwsIfNotReady = true, int? applicationTimeout = null)
        {
            // With no timeout the deadline is the current time, and the loop below is skipped
            // anyway because it requires HasValue.
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(applicationTimeout ?? 0);
            IInstrumentState instrumentState = InstrumentState.Create(await IdentifyAsync().ConfigureAwait(false));
            // Polls only when a timeout was given, ApplicationReady is among the options, and the
            // application is not yet ready. Example: a timeout of 1000 allows at most about ten
            // 100 ms waits, each followed by a new identification. The last state read is checked
            // even when the time ran out.
            while (applicationTimeout.HasValue && checkOptions.HasFlag(VerifyInstrumentOptions.ApplicationReady)
                   && !instrumentState.IsApplicationReady() && DateTime.UtcNow < deadline)
            {
                await Task.Delay(ApplicationPollInterval).ConfigureAwait(false);
                instrumentState = InstrumentState.Create(await IdentifyAsync().ConfigureAwait(false));
            }

            var results = VerifyInstrumentResults.None;
            // When this check returns false the result is None, with no other flag set,
            // NoVirusDetected included.
            if (!instrumentState.CheckInstrumentFound(throwsIfNotReady))
            {
                return results;
            }

            // From here each check that returns false just leaves its own flag out, and the later
            // checks still run.
            results |= VerifyInstrumentResults.InstrumentConnected;
            if (instrumentState.CheckInstrumentKnown(throwsIfNotReady))
            {
                results |= VerifyInstrumentResults.Known;
            }

            if (instrumentState.CheckInstrumentFirmwareReady(checkOptions, throwsIfNotReady))
            {
                results |= VerifyInstrumentResults.FirmwareReady;
            }

            if (instrumentState.CheckInstrumentApplication(checkOptions, throwsIfNotReady))
            {
                results |= VerifyInstrumentResults.ApplicationReady;
            }

            if (instrumentState.CheckInstrumentBatteryLevelOk(checkOptions, throwsIfNotReady))
            {
                results |= VerifyInstrumentResults.BatteryLevelOk;
            }

            // The start is over once the application reports a state it stays in; the virus is what its security check finds.
            if (checkOptions.HasFlag(VerifyInstrumentOptions.StartupOk) && instrumentState.IsApplicationStateSettled)
            {
                // Added only when StartupOk is among the options. Without that option the flag
                // stays clear even after a settled start.
                results |= VerifyInstrumentResults.StartupOk;
            }

            // NoVirusDetected is added whatever the options ask for.
            if (!instrumentState.IsSecurityCheckFailed())
            {
                results |= VerifyInstrumentResults.NoVirusDetected;
            }

            // Logs the final flags in the enum's string form, but only when a logger exists.
            logger?.Debug(() => $"Instrument on {Port}: {results}.");
            return results;
        }

        public async Task VerifyImageChecksumAsync(uint expectedChecksum, uint imageSize)
        {
            var operation = new OperationGetImageChecksum { ImageSize = imageSize };
            // ExecuteAsync fills the operation's Result and Checksum in place. The result is
            // checked first, so a failed read is reported with the instrument's own error id.
            await ProgrammingProtocol.ExecuteAsync<OperationGetImageChecksum>(operation).ConfigureAwait(false);
            if (!operation.Result.Success)
            {
                throw new NinjagoException(operation.Result.ErrorId, false, $"Reading the image checksum failed: {operation.Result.Message}");
            }

            if (operation.Checksum != expectedChecksum)
            {
                // Example: a read checksum of 0x1A2B against an expected 0xFFFF gives a message
                // with both padded to eight hex digits, 0x00001A2B and 0x0000FFFF.
                throw new NinjagoException(ErrorId.InstrumentVerifyFailed, false,
                    $"Image checksum 0x{operation.Checksum:X8} does not match the expected 0x{expectedChecksum:X8}.");
            }
        }

        public Task VerifyInstrumentAsync(int serialFormat, int serialNumber, bool isSessionRequired)
        {
            return state.VerifyInstrumentAsync(serialFormat, serialNumber, isSessionRequired);
        }

        public Task ChangeProgramAsync(int program, ProgramChangeOptions options)
        {
            return state.ChangeProgramAsync(program, options);
        }

        public Task WriteAsync(CancellationToken cancellationToken, params IVariable[] transactionVariables)
        {
            // Null end-user settings, so only the variables are written.
            return state.WriteAsync(cancellationToken, null, transactionVariables);
        }

        public Task WriteAsync(CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] transactionVariables)
        {
            return state.WriteAsync(cancellationToken, endUserSettings, transactionVariables);
        }

        public Task ReadAsync(params IVariable[] variables)
        {
            // Null end-user settings, so only the variables are read.
            return state.ReadAsync(null, variables);
        }

        public Task ReadAsync(IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
        {
            return state.ReadAsync(endUserSettings, variables);
        }

        public ProgrammingProtocolVersions GetProgrammingProtocolVersion()
        {
            return ProgrammingProtocol.Version;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The protocol is released only from Dispose(). A second call finds disposed already
            // set and does nothing.
            if (!disposed && disposing)
            {
                ProgrammingProtocol.Dispose();
            }

            // Set on every path, including when disposing is false.
            disposed = true;
        }

        private IDetectionProtocol CreateDetectionProtocol()
        {
            // Only "BLE", in any case, counts as wireless. A null or any other protocol string
            // selects the wired detection protocol.
            bool isWireless = string.Equals(protocol, "BLE", StringComparison.OrdinalIgnoreCase);
            // Each call builds a new factory and protocol, so nothing from one detection call is
            // kept for the next.
            return new DetectionProtocolFactory(connectionId, Port, mediumService, ProgrammingProtocol.Version, ProgrammingProtocol,
                hiidFactory, CommandEventFactoryProvider).Create(isWireless);
        }
    }
}
