using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.PreConnection;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HearingInstrumentCore;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Syrora.MpHal.ChipService
{
  /// <summary>
  /// Implementation of the HAL.
  /// </summary>
  internal class ExecutionContextGeneral : IExecutionContextGeneral
  {
    private readonly IPrivateTokenProvider privateTokenProvider;
    private readonly IChipConfigurationArtifacts chipConfigurationArtifacts;
    protected readonly AuroraChipControllerState AuroraChipControllerState;
    protected readonly IHICommandEventFactoryProvider CommandEventFactoryProvider;
    protected readonly ILogger Logger;
    protected readonly IControlledStateTimeoutProvider ControlledStateTimeoutProvider;
    private readonly IUninitializeController uninitializeHelper;

    protected IMemoryChipAccessor MemoryChipAccessor
    {
      get
      {
        return ChipChannel.GetOrCreateMemoryChipAccessor();
      }
    }

    public ExecutionContextGeneral(AuroraChipControllerState auroraChipControllerState, IChipChannel chipControllerChipChannel, ILoggerProvider loggerProvider, IPrivateTokenProvider privateTokenProvider, IHICommandEventFactoryProvider commandEventFactoryProvider, IChipConfigurationArtifacts chipConfigurationArtifacts, IControlledStateTimeoutProvider controlledStateTimeoutProvider, IUninitializeController uninitializeHelper)
    {
      AuroraChipControllerState = auroraChipControllerState;
      ChipChannel = chipControllerChipChannel;
      this.privateTokenProvider = privateTokenProvider;
      CommandEventFactoryProvider = commandEventFactoryProvider;
      this.chipConfigurationArtifacts = chipConfigurationArtifacts;
      ControlledStateTimeoutProvider = controlledStateTimeoutProvider;
      this.uninitializeHelper = uninitializeHelper;
      Logger = loggerProvider.GetLogger(GetType().FullName);
    }

    public IChipChannel ChipChannel { get; }

    public SessionType CurrentSessionType
    {
      get => AuroraChipControllerState.CurrentSessionType;
      private set => AuroraChipControllerState.CurrentSessionType = value;
    }

    public ChipControllerState CurrentState
    {
      get => AuroraChipControllerState.CurrentState;
    }

    public string ChipMode
    {
      get => AuroraChipControllerState.ChipMode;
      set => AuroraChipControllerState.ChipMode = value;
    }

    public string Port
    {
      get => AuroraChipControllerState.Port;
    }

    public int SessionPrivateToken
    {
      get
      {
        // Before InitializeAsync or InitializeMinimalAsync with a HIID has run, there is no serial
        // to key the token on.
        if (AuroraChipControllerState.InitializedHiid != null)
        {
          // The token is looked up by the initialized instrument's serial, so one instrument keeps
          // the same token across sessions; without an initialized HIID a fresh random value is
          // used, so a later session cannot reuse it.
          return privateTokenProvider.GetOrAddPrivateTokenForDevice(new SerialNumber(AuroraChipControllerState.InitializedHiid.GetSerialNumber()));
        }
        else
        {
          return Randomizer.GenerateRandomNumber();
        }
      }
    }

    public bool IsSessionOpenedWithDfi
    {
      get { return AuroraChipControllerState.IsSessionOpenedWithDfi; }
      set { AuroraChipControllerState.IsSessionOpenedWithDfi = value; }
    }

    /// <summary>
    /// Sends a new HUP (Human User Presence) timer setting and bonding update.
    /// </summary>
    /// <param name="option">Write to Memory or store update in bonding.</param>
    /// <returns>A task.</returns>
    public Task UpdateBondingAsync(BondingOption option = BondingOption.Memory)
    {
      return ChipChannel.ExecuteOnConnectedAsync(async () => { await ChipChannel.UpdateBondingAsync(option).ConfigureAwait(false); });
    }

    /// <summary>
    /// Reads the detect information.
    /// 
    /// If communication error 5 is raised during detection of the hi it will be ignored.
    /// Probably this is because the hi is not in DFI mode.
    /// In this circumstance this return an empty DetectInformation object
    /// </summary>
    /// <param name="detectInfo">Major.</param>
    /// <returns>The detect information.</returns>
    public async Task<DetectInformation> ReadDetectInformationAsync(int detectInfo)
    {
      using (Logger?.CreatePerformanceSensor("HardwareAbstractionDetection", "AuroraChipController.ReadDetectInformationAsync"))
      {
        try
        {
          // Detection goes through ExecuteOnConnectedAsync so the channel is connected before the
          // memory accessor reads detect information.
          return await ChipChannel.ExecuteOnConnectedAsync(() => MemoryChipAccessor.GetDetectInformationAsync(detectInfo)).ConfigureAwait(false);
        }
        catch (ChipServiceException exception) when (exception.CommunicationErrorId == ErrorId.CommunicationErrorId5)
        {
          /* This is expected behavior if the chip is not in DFI.*/
          Logger?.Warn("Ignore exception during detection.", exception);
          // Callers must treat a default DetectInformation as "nothing detected" rather than as
          // valid instrument data.
          return new DetectInformation();
        }
      }
    }

    /// <summary>
    /// Initializes chip controller, so that it is ready to provide its services. Makes no assumptions on chip state,
    /// since used at hi startup.
    /// </summary>
    /// <param name="hiid">Optional HIIDv1 data.</param>
    /// <returns>A task. Task remains uncompleted until the chip is initialized.</returns>
    public async Task InitializeMinimalAsync(HiidData hiid = null)
    {
      /* Explicitly test on equality with 'null' due to binary compatibility reasons. */
      if (hiid != null)
      {
        // The HIID is deep-copied so later changes to the caller's object cannot alter the state
        // this controller verifies against.
        AuroraChipControllerState.InitializedHiid = new HiidData
        {
          Version = hiid.Version,
          Properties = hiid.DeepCopyHiid(),
        };
      }

      using (Logger?.CreatePerformanceSensor("ChipService", "Initialize core chip accessor"))
      {
        // Minimal initialization loads no memory map or command map, so only the accessor's own
        // startup runs here.
        await MemoryChipAccessor.InitializeMinimalAsync().ConfigureAwait(false);
      }

      if (AuroraChipControllerState?.InitializedHiid?.Properties?.TryGetValue("HIID.ApplicationStagingInfo.FittedSide",
                                                                  out object fittedSide) ?? false)
      {
        Logger?.Debug(() => string.Invariant($"Fitted Side: {fittedSide?.ToString() ?? "Unfitted"}, Port=[{Port}]"));
      }
      Logger?.Debug(() => $"Chip controller is initialized for port: {Port}");
    }

    /// <summary>
    /// Initialize the providers mapping the default properties to their corresponding eus.
    /// </summary>
    /// <param name="hiid">The HIID that represent the device.</param>
    /// <returns>Tasks that initializes the instance of Chip controller.</returns>
    public async Task InitializeAsync(HiidData hiid)
    {
      // Unlike InitializeMinimalAsync, the HIID is required here; a null argument fails on the
      // Version access before any state is touched.
      AuroraChipControllerState.InitializedHiid = new HiidData
      {
        Version = hiid.Version,
        Properties = hiid.DeepCopyHiid(),
      };
      if (AuroraChipControllerState?.InitializedHiid?.Properties?.TryGetValue("HIID.ApplicationStagingInfo.FittedSide",
                                                                               out object fittedSide) ?? false)
      {
        Logger?.Debug(() => string.Invariant($"Fitted Side: {fittedSide?.ToString() ?? "Unfitted"}, Port=[{Port}]"));
      }
      // Every (re)initialization starts with the safety unmute flag cleared, including the one
      // done by ReconnectAndInitializeChipAccessorAsync.
      AuroraChipControllerState.IsSafetyUnmuted = false;
      var releasePackageVersion = AuroraChipControllerState.InitializedHiid.GetReleasePackageVersion();

      // The release-package check applies only when the channel opts into that flow; otherwise an
      // unsupported package goes on to the map version checks below.
      if (ChipChannel.IsReleasePackageSupportedFlow())
      {
        if (!chipConfigurationArtifacts.IsReleasePackageSupported(AuroraChipControllerState.InitializedHiid.Properties))
        {
          throw new ChipServiceException(ErrorId.NinjagoException,
              false, $"ReleasePackageVersion={releasePackageVersion?.ToString() ?? "No release package"};" +
              $"GenericModel={AuroraChipControllerState.InitializedHiid?.GetGenericModel().ToString() ?? "No generic model"}");
        
        }
      }
      // Compatibility information is cached per HIID properties by the artifacts, so repeated
      // initializations of the same instrument reuse it.
      var compatibilityInformation = chipConfigurationArtifacts.GetOrAddCompatibilityInformation(AuroraChipControllerState.InitializedHiid.Properties);

      // A DFI instrument may not report a runtime memory map version, so the check runs in DFI
      // mode only when the HIID actually contains that key.
      if (ChipMode != "Dfi" || AuroraChipControllerState.InitializedHiid.Properties.ContainsKey("HIID.PlatformVersionInfo.RunTimeMemoryMapVersion"))
      {
        var runtimeMemoryMapVersion = AuroraChipControllerState.InitializedHiid.GetRuntimeMemoryMapVersion();
        // Only major versions must match; a minor difference, e.g. 4.2 on the instrument against
        // 4.5 in the package, is accepted.
        if (runtimeMemoryMapVersion.Major != compatibilityInformation.RuntimeMemoryMapVersion.Major)
        {
          throw new InvalidOperationException($"Instrument memory map version {runtimeMemoryMapVersion} is not compatible with memory map " +
            $"version {compatibilityInformation.RuntimeMemoryMapVersion} from release package version {releasePackageVersion}.");
        }
      }
      // From HIID interface version 3.1 the command map version is not checked here, so 3.0 is
      // checked and 3.1 or later is not.
      if (compatibilityInformation.HiidInterfaceVersion < new Version(3, 1))
      {
        var runtimeCommandMapVersion = AuroraChipControllerState.InitializedHiid.GetRuntimeCommandMapVersion();
        if (runtimeCommandMapVersion.Major != compatibilityInformation.RuntimeCommandMapVersion.Major)
        {
          throw new InvalidOperationException($"Instrument command map version {runtimeCommandMapVersion} is not compatible with command map " +
            $"version {compatibilityInformation.RuntimeCommandMapVersion} from release package version {releasePackageVersion}.");
        }
      }

      // The memory map manager must be set before any container is created, because every later
      // read, write and cache method calls CreateMemoryMapContainer on it.
      using (Logger?.CreatePerformanceSensor("ChipService", "Initialize memory map"))
      {
        AuroraChipControllerState.MemoryMapManager = chipConfigurationArtifacts.GetOrAddRuntimeMemoryMapManager(AuroraChipControllerState.InitializedHiid.Properties);
      }

      using (Logger?.CreatePerformanceSensor("ChipService", "Initialize command map"))
      {
        // The command map is loaded here; CreateCommand and TryCreateCommand in the other methods
        // depend on it.
        CommandEventFactoryProvider.InitializeProvider(AuroraChipControllerState.InitializedHiid.Properties);
      }

      using (Logger?.CreatePerformanceSensor("ChipService", "CollectDefaultProductionSettings"))
      {
        var productionSettings = chipConfigurationArtifacts.GetOrAddDefaultProductionSettings(AuroraChipControllerState.InitializedHiid.Properties);
        AuroraChipControllerState.DefaultProductionSettings = productionSettings.DefaultProductionSettings;
        AuroraChipControllerState.BuildTimeVariables = productionSettings.BuildTimeVariables;
        AuroraChipControllerState.BuildTimeControlAndProgramCycleSetup = productionSettings.BuildTimeControlAndProgramCycleSetup;
      }

      using (Logger?.CreatePerformanceSensor("ChipService", "Wait for firmware ready"))
      {
        // Needed for InitializeAsync during connect, to have chip ready when opening session.
        try
        {
          // This wait runs before the accessor gets its memory map container, so the chip has
          // finished booting before it is addressed with the new map.
          await MemoryChipAccessor.VerifyInstrumentReadyAsync().ConfigureAwait(false);
        }
        catch (Exception)
        {
          // In DFI mode a failed readiness check is only logged and initialization continues; in
          // any other mode the original exception is rethrown.
          if (ChipMode == "Dfi")
          {
            Logger?.Warn("VerifyInstrumentReadyAsync failed. Continuing with instrument in an unknown state.");
          }
          else
          {
            throw;
          }
        }
      }

      using (Logger?.CreatePerformanceSensor("ChipService", "Initialize chip accessor"))
      {
        // Each initialization hands the accessor a new container, so state from a previous
        // instrument or map is not carried over.
        await MemoryChipAccessor.InitializeAsync(AuroraChipControllerState.MemoryMapManager.CreateMemoryMapContainer()).ConfigureAwait(false);

        // The cache is rebuilt only after the accessor holds the new container, because
        // InitializeChipCache reads and replaces the accessor's cache.
        InitializeChipCache();
      }
      Logger?.Debug(() => $"Chip controller is initialized for port: {Port}");
    }

    /// <summary>
    /// Resets the instrument.
    /// </summary>
    /// <param name="resetType">Type of the reset.</param>
    /// <param name="waitForInstrumentReady">Whether or not to wait for instrument ready after reset</param>
    public async Task ResetInstrumentAsync(ResetType resetType = ResetType.SoftReset, bool waitForInstrumentReady = true)
    {
      try
      {
        using (Logger?.CreatePerformanceSensor("ChipService", "ResetInstrumentAsync"))
        {
          bool isReset = await MemoryChipAccessor.ResetInstrumentAsync(resetType, waitForInstrumentReady).ConfigureAwait(false);
          // A reset that returns false is turned into a ChipServiceException so callers see
          // failure as an exception, the same as a transport error.
          if (!isReset)
          {
            // HALs own exception variant.
            throw new ChipServiceException(string.Invariant($"Failed to reset instrument using {resetType}"));
          }
        }
        Logger?.Debug(() => string.Invariant($"The HI on port: {Port}, is reset using {resetType}."));
      }
      catch (Exception ex)
      {
        // Every failure, including the one thrown just above, is logged with port and reset type
        // and then rethrown unchanged.
        Logger?.Error(string.Invariant($"An error occured when resetting the HI connected to port: {Port} using {resetType}."), ex);
        throw;
      }
    }

    /// <summary>
    /// Wait for instrument ready.
    /// </summary>
    /// <param name="verifyInstrumentOptions">
    /// Options for controlling how VerifyInstrument is executed in this wait loop operation, e.g.
    /// whether or not to update the attach progress percentage regularly or to verify the instrument serial number.
    /// </param>
    /// <param name="throwsIfNotReady">
    /// Whether or not to throw an exception if the instrument is not ready when the
    /// instrument verification is done, possibly including the application timeout. 
    /// </param>
    /// <param name="applicationTimeout">
    /// Expected Application Timeout in millisecond after which the check will timeout. If null is
    /// given the Medium Timeout will be used.
    /// </param>
    /// <returns>A task that can be awaited.</returns>
    public Task<VerifyInstrumentResults> WaitForInstrumentReadyAsync(VerifyInstrumentOptions verifyInstrumentOptions = VerifyInstrumentOptions.All, bool throwsIfNotReady = true, int? applicationTimeout = null)
    {
      return MemoryChipAccessor.VerifyInstrumentReadyAsync(verifyInstrumentOptions, throwsIfNotReady, applicationTimeout);
    }

    /// <summary>
    /// Reads HI memory Raw.
    /// </summary>
    /// <param name="physicalMemory">Collection for raw logical memory blocks.</param>
    /// <returns>Task that reads the memory Raw on the HI.</returns>
    public async Task ReadRawAsync(PhysicalMemoryCollection physicalMemory)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "ReadRawAsync"))
      {
        Logger?.Info($"Read Raw on port: {Port}.");
        await MemoryChipAccessor.ReadRawAsync(physicalMemory).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Writes HI memory.
    /// </summary>
    /// <param name="physicalMemory">Collection of raw logical memory blocks.</param>
    /// <returns>Task that writes the HI memory.</returns>
    public async Task WriteRawAsync(PhysicalMemoryCollection physicalMemory)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "WriteRawAsync"))
      {
        await MemoryChipAccessor.WriteRawAsync(physicalMemory).ConfigureAwait(false);
        Logger?.Info("WriteRaw physical to HI connected to port: {0:N0}\r\n{1}", new object[] { Port, physicalMemory.Count() });
      }
    }

    /// <summary>
    /// Reads one or more variables from the hearing instrument of the memory map container defined in the configuration file.
    /// </summary>
    /// <param name="variables">The variables to read from the hearing instrument.</param>
    /// <returns>Task that writes the hearing instrument variables.</returns>
    public async Task ReadAsync(params IVariable[] variables)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "ReadAsync"))
      {
        // Verification needs the serial from initialization; before initialization with a HIID,
        // reads go straight to the instrument.
        if (AuroraChipControllerState.InitializedHiid != null)
        {
          await VerifyInstrumentAsync(AuroraChipControllerState.InitializedHiid).ConfigureAwait(false);
        }

        Logger?.Info(String.Invariant($"Read variables from HI connected to port: {Port}\r\n{VariableToStringConverter.Convert(Logger, variables)}"));
        await MemoryChipAccessor.ReadAsync(variables).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Reads one or more variables from the hearing instrument of the memory map container defined in the configuration file.
    /// </summary>
    /// <param name="endUserSettings">The EndUserSettings to use when reading memory map container</param>
    /// <param name="variables">The variables to read from the hearing instrument.</param>
    /// <returns>Task that writes the hearing instrument variables.</returns>
    public async Task ReadAsync(IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "ReadAsync"))
      {
        if (AuroraChipControllerState.InitializedHiid != null)
        {
          await VerifyInstrumentAsync(AuroraChipControllerState.InitializedHiid).ConfigureAwait(false);
        }
        Logger?.Info(String.Invariant($"Read variables from HI connected to port: {Port}\r\n{VariableToStringConverter.Convert(Logger, variables)}"));
        await MemoryChipAccessor.ReadAsync(endUserSettings, variables).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Writes one or more variables to the hearing instrument of the memory map container defined in the configuration file.
    /// </summary>
    /// <param name="variables">The variables to write to the hearing instrument.</param>
    /// <returns>Task that writes the hearing instrument variables.</returns>
    public async Task WriteAsync(params IVariable[] variables)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "WriteAsync"))
      {
        // Unlike ReadAsync, this write neither verifies the instrument nor passes through the
        // NVRAM cache optimization used by WriteNvramAsync.
        Logger?.Info(String.Invariant($"Write variables from HI connected to port: {Port}\r\n{VariableToStringConverter.Convert(Logger, variables)}"));
        await MemoryChipAccessor.WriteAsync(CancellationToken.None, null, variables).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Reads runtime memory map version and program slot records from hearing instrument.
    /// </summary>
    /// <returns>Actual values.</returns>
    public async Task<Dictionary<string, int>> IdentifyAsync()
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "IdentifyAsync"))
      {
        var res = await MemoryChipAccessor.IdentifyAsync().ConfigureAwait(false);
        return res; 
      }
    }

    /// <summary>
    /// Sends request to open a hi session.
    /// </summary>
    /// <param name="sessionType">Type of session.</param>
    public async Task OpenHiSessionAsync(SessionType sessionType)
    {
      // The session is opened and the transaction pipeline is opened in one batch, so the pipeline
      // command runs right after the session is accepted.
      var sessionCommand = CommandEventFactoryProvider.CreateCommand("session.open_session");

      sessionCommand.SetInput("session_type", (int)sessionType);
      sessionCommand.SetInput("private_token_key", SessionPrivateToken);
      // Session time is whole seconds since 2020-01-01 UTC; Math.Abs keeps it positive even for a
      // clock set before that date, and Convert.ToInt32 overflows only after about 68 years.
      sessionCommand.SetInput("session_time", Convert.ToInt32(Math.Abs(DateTime.UtcNow.Subtract(new DateTime(2020, 1, 1)).TotalSeconds)));
      sessionCommand.SetInput("application_id", ChipChannel.ApplicationId);
      sessionCommand.SetInput("application_version_major", ChipChannel.ApplicationVersion.Major);
      sessionCommand.SetInput("application_version_minor", ChipChannel.ApplicationVersion.Minor);
      sessionCommand.SetInput("application_version_revision", ChipChannel.ApplicationVersion.Revision);

      var openTransactionCommand = CommandEventFactoryProvider.CreateCommand("session.open_transaction_pipeline");

      await MemoryChipAccessor.ExecuteHICommandsAsync(sessionCommand, openTransactionCommand).ConfigureAwait(false);
      // The session type is recorded only after both commands succeed, so a failed open leaves the
      // previous session type in place.
      AuroraChipControllerState.CurrentSessionType = sessionType;
    }

    /// <summary>
    /// Verifies if the instrument on the port has the same serial as the hiid provided.
    /// </summary>
    /// <param name="hiid">The HIID data to verify the instrument with.</param>
    /// <returns>Indicate the asynchronous operation</returns>
    public async Task VerifyInstrumentAsync(HiidData hiid)
    {
      if (hiid == null)
      {
        throw new ArgumentNullException(nameof(hiid));
      }

      using (Logger?.CreatePerformanceSensor("ChipService", "VerifyInstrumentAsync"))
      {
        // The instrument is verified against the serial from initialization, not the one in the
        // supplied HIID; that HIID is only compared for the log message.
        SerialNumber serial = new SerialNumber(AuroraChipControllerState.InitializedHiid.GetSerialNumber());
        // A first verification, with no stored serial, always counts as a different serial and is
        // never skipped.
        var serialIsDifferent = AuroraChipControllerState.LastInstrumentVerificationSerial == null ||
                                !AuroraChipControllerState.LastInstrumentVerificationSerial.Equals(serial);
        // LastInstrumentVerificationTime is compared in UTC, matching the UtcNow stored after each
        // successful verification.
        var timeSinceLastInstrumentVerification = DateTime.UtcNow - AuroraChipControllerState.LastInstrumentVerificationTime;
        var message = string.Empty;

        /*
         * 500-ms verification guard is needed on CI49-3 due to having 
         * multiple communication mediums. DK-GT can have both TWS and 
         * HCI open at the same time and they can independently open 
         * Ninjago session. HI can then get confused about who is its 
         * current holder.
         *
         * We assume that MMI can initialize and use HI for ~500 ms without 
         * HI Framework interrupting this activity. After this time we let 
         * the verification go through and re-check who is the actual owner 
         * of the session, opening it with own identification if needed.
         *
         * See also Jira issue GAADK-4645 while the root-cause of the issue 
         * is being investigated to hopefully find a better solution 
         * someday in the future.
         */

        if (serialIsDifferent ||
            timeSinceLastInstrumentVerification.TotalMilliseconds > 500)
        {
          message = PrepareLogMessage(serial, new SerialNumber(hiid.GetSerialNumber()));
          Logger?.Debug(() => $"Verify instrument for HI - serial in supplied Hiid is {message} as serial from initialization; time since last verification: {timeSinceLastInstrumentVerification}");
          try
          {
            await MemoryChipAccessor.VerifyInstrumentAsync(serial.Format, serial.Number, IsSessionRequired()).ConfigureAwait(false);
          }
          catch (Exception e)
          {
            message = PrepareLogMessage(serial, new SerialNumber(hiid.GetSerialNumber()));
            Logger?.Error($"Verify instrument for HI interrupted with error. Serial in supplied Hiid is {message} as serial from initialization; time since last verification: {timeSinceLastInstrumentVerification}, ChipMode: {ChipMode}", e);
            throw;
          }
          // The serial and time are stored only after a successful verification, so a failed one
          // is retried on the next call with no 500 ms skip.
          AuroraChipControllerState.LastInstrumentVerificationSerial = serial;
          AuroraChipControllerState.LastInstrumentVerificationTime = DateTime.UtcNow;
        }
        else
        {
          message = PrepareLogMessage(serial, new SerialNumber(hiid.GetSerialNumber()));
          Logger?.Debug(() => $"Skipped verify instrument for HI - serial in supplied Hiid is {message} as serial from initialization; time since last verification: {timeSinceLastInstrumentVerification}");
        }
      }
    }

    /// <summary>
    /// In the listed modes the instrument is verified without requiring a session; in any other
    /// mode, such as "Normal", a session is required.
    /// </summary>
    private bool IsSessionRequired()
    {
      /* When IsSessionRequired is false, some commmand, which require session are not available e.g. open_transaction_pipeline */
      string[] modesRequiringNoSession = { "Initial", "ConnectedUnlocked", "Technical", "FirmwareUpdate", "Dfi", "DeviceUpdate" };
      return !modesRequiringNoSession.Contains(ChipMode);
    }

    /// <summary>
    /// Sets the keep alive period.
    /// </summary>
    /// <param name="keepAlivePeriod">The keep alive period.</param>
    /// <returns>A task that returns when the keep alive period has been set in the hardware abstraction.</returns>
    public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
    {
      return MemoryChipAccessor.SetKeepAlivePeriodAsync(keepAlivePeriod);
    }

    /// <summary>
    /// Prepares instrument for connected mode usage.
    /// </summary>
    /// <param name="instrumentDetails">Instrument details.</param>
    /// <param name="skipControlledState">Set to true if this is used in RWT mode, with controlled state transactions.</param>
    /// <returns>A task.</returns>
    public async Task PrepareConnectedHiAsync(InstrumentDetails instrumentDetails, bool skipControlledState = false)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "PrepareConnectedHiAsync"))
      {
        // The flag is stored in shared state because EnterControlledStateAsync reads it later
        // instead of taking it as a parameter.
        AuroraChipControllerState.SkipEnterControlledState = skipControlledState;

        // A fitting state or fitting ID mismatch aborts preparation before anything is written to
        // the instrument.
        await VerifyFittingStateAndFittingIdAsync(instrumentDetails).ConfigureAwait(false);

        string techNvRamBootScopeValue;
        // Technical mode keeps the NonUser boot scope; otherwise the instrument is first switched
        // to user mode through an NVRAM write.
        bool isExecutingTechnicalSettings = await ShouldTechnicalConfigurationBePreservedAsync().ConfigureAwait(false);
        if (isExecutingTechnicalSettings)
        {
          techNvRamBootScopeValue = "NonUser";
          ChipMode = "Technical";
        }
        else
        {
          await EnsureUserModeAsync().ConfigureAwait(false);
          techNvRamBootScopeValue = "Connected";
          ChipMode = "Normal";
        }

        // The boot scope value passed here must be an enum name known to the boot scope pointer
        // variable, since SetEnumValue maps it to the index sent to the instrument.
        await EnterControlledStateAsync(techNvRamBootScopeValue).ConfigureAwait(false);
        // The cache is established after the controlled state is entered, which also resets
        // ActualSlot to 0, the slot used for the RAM view.
        await EstablishChipCacheFittingStateNewAsync().ConfigureAwait(false);
        // Only "left" and "right", in any letter case, bind a side; any other or missing value
        // leaves the port binding unchanged.
        CheckFittedSide();
      }
    }

    private void CheckFittedSide()
    {
      if (AuroraChipControllerState?.InitializedHiid?.Properties != null
          && AuroraChipControllerState.InitializedHiid.Properties.TryGetValue("HIID.ApplicationStagingInfo.FittedSide",
                                                                     out object fittedSide))
      {
        var fittedSideValue = fittedSide?.ToString();

        if (!string.IsNullOrEmpty(fittedSideValue))
        {
          switch (fittedSideValue.ToLower(CultureInfo.InvariantCulture))
          {
            case "left":
              ChipChannel.BindSideToPort(InstrumentSide.Left);
              break;
            case "right":
              ChipChannel.BindSideToPort(InstrumentSide.Right);
              break;
          }
        }
      }
    }

    /// <summary>
    /// The chip values compared here come from the instrument's own staging area, while
    /// instrumentDetails carries what detection reported.
    /// </summary>
    private async Task VerifyFittingStateAndFittingIdAsync(InstrumentDetails instrumentDetails)
    {
      var localContainer = AuroraChipControllerState.MemoryMapManager.CreateMemoryMapContainer();
      IVariable fittingIdVariable = localContainer.SelectVariable("hiid_pack.application_staging_xble.FittingID");
      IVariable fittingStateVariable = localContainer.SelectVariable("hiid_pack.production_staging_xble.FittingState");

      await ReadAsync(fittingIdVariable, fittingStateVariable).ConfigureAwait(false);

      var hiidFittingState = instrumentDetails.GetFittingState();
      var chipFittingStateValue = GetFittingStateChipValue(hiidFittingState);
      // An unknown HIID fitting state maps to -1, which never equals a chip value of 0 to 2, so it
      // always gives a mismatch.
      var actualFittingStateFromChipValue = (int)fittingStateVariable.ToPrimValue();

      if (actualFittingStateFromChipValue != chipFittingStateValue)
      {
        throw new ChipServiceException(ErrorId.FittingStateMismatch, false,
          "FittingState obtained from XBle does not match the one from Nvram.");
      }

      byte[] chipFittingIdBytes = fittingIdVariable.ToPrimList().Select(value =>
        Convert.ToByte(value, CultureInfo.InvariantCulture)).ToArray();
      // The Guid constructor requires exactly 16 bytes; any other length from the chip throws
      // ArgumentException.
      var fittingId = new Guid(chipFittingIdBytes);

      var chipFittingStateValueCompleted = GetFittingStateChipValue(FittingState.Completed.ToString());

      // The fitting ID must match only when the chip reports Completed; New and Incomplete
      // instruments are not checked.
      if (actualFittingStateFromChipValue == chipFittingStateValueCompleted && instrumentDetails.GetFittingId() != fittingId)
      {
        Logger?.Debug(() => string.Invariant($"FittingID_tracking: detectinfo = {instrumentDetails.GetFittingId()}, NVRAM = {fittingId}"));
        throw new ChipServiceException(ErrorId.FittingIdMismatchDueToProdSetAfterHIIDrop,
             /*internal*/false,
             "The HIID data is not in sync with NVRAM, reboot the instrument by flipping battery drawer");
      }
    }

    /// <summary>
    /// Maps fitting state names to chip values, e.g. "Incomplete" to 1; any other string, including
    /// null, gives -1.
    /// </summary>
    private static int GetFittingStateChipValue(string fittingState) => fittingState switch
    {
      nameof(FittingState.New) => 0,
      nameof(FittingState.Incomplete) => 1,
      nameof(FittingState.Completed) => 2,
      _ => -1,
    };

    private Task EstablishChipCacheFittingStateNewAsync()
    {
      // When fitting a HI in NEW state we build a ChipCache with the default settings from the HI.
      // When the HI goes afterwards into connected mode, the chip cache provide access to the settings
      // in question in a virtual NVM. If the HI is flipped out of connected mode without an NVRAM write
      // these default settings will be in the virtual NVM, otherwise the changed setting will be in the
      // virtual NVM.
      if (AuroraChipControllerState.InitializedHiid.GetFittingState() == FittingState.New.ToString())
      {
        // The default production settings from InitializeAsync feed the cache only for a New
        // instrument; for other states the cache is left as it is.
        return EstablishChipCacheAsync(AuroraChipControllerState.DefaultProductionSettings.ToArray());
      }
      return Task.CompletedTask;
    }

    /// <summary>
    /// Prepare iOS session utilized to avoid getting the Apple device identification prompt during fitting.
    /// </summary>
    /// <returns>Task that represent the asynchronous operation.</returns>
    public async Task PrepareIosSession()
    {
      // We only need to prepare for iOS, the command is no-op on a non-iOS medium anyway.
      if (!ChipChannel.IsIosMedium)
      {
        return;
      }

      try
      {
        // The command is looked up only by its full name, so it must exist in the command map or
        // CreateCommand fails.
        await ExecuteHiCommandAsync("app_commands.fitting_support.prepare_ios_session", ImmutableDictionary<string, object>.Empty).ConfigureAwait(false);
      }
      catch (NinjagoException)
      {
        // Occurs when we prepare the iOS session while HI is reset. Reconnect and continue, the iOS settings are reset upon reconnect.
        Logger?.Debug(() => "Timed out during PrepareIosSession. Reconnect.");
        // After reconnecting, the full InitializeAsync runs again and the iOS command is not
        // retried.
        await ReconnectAndInitializeChipAccessorAsync().ConfigureAwait(false);
      }
      catch (Syrora.MpHal.MediumService.MediumException)
      {
        // Due to NOT following connect/disconnect sequence on iOS, HI may close in the middle?
        Logger?.Debug(() => "Disconnection, most likely from Prepare iOS session. Reconnect.");
        await ReconnectAndInitializeChipAccessorAsync().ConfigureAwait(false);
      }
    }

    public async Task OpenUpdateSession(string serialNumber, Guid updateToken)
    {
      var serial = new SerialNumber(serialNumber);

      // The update session reuses the device's private token, keyed by the given serial, and sends
      // today's UTC date without the time of day.
      await ExecuteHiCommandAsync("dfu_server.open_update_session", new Dictionary<string, object>
      {
        { "update_token", updateToken.ToByteArray() },
        { "private_client_token", privateTokenProvider.GetOrAddPrivateTokenForDevice(serial) },
        { "last_update_time", ByteBuffer.FromDate(DateTime.UtcNow.Date) },
        { "software_application_id", ChipChannel.ApplicationId },
        { "serial_number", SerialNumberHelper.Combine(serial.Format, serial.Number) },
      }).ConfigureAwait(false);

      AuroraChipControllerState.CurrentSessionType = SessionType.DfuServerUpdateSession;
    }

    public async Task CloseUpdateSession(ConnectionOptions connectionOptions)
    {
      await ExecuteHiCommandAsync("dfu_server.close_update_session", new Dictionary<string, object>
      {
        { "update_token", connectionOptions.UpdateToken.ToByteArray() },
        { "keep_sopi_session", connectionOptions.KeepSopiSession },
      }).ConfigureAwait(false);

      // The token removed is keyed by the initialized HIID's serial, so a later session with this
      // instrument gets a new token.
      privateTokenProvider.RemoveToken(new SerialNumber(AuroraChipControllerState.InitializedHiid.GetSerialNumber()));

      // KeepSopiSession decides the session type recorded afterwards, SopiMaster or NoSession.
      AuroraChipControllerState.CurrentSessionType = connectionOptions.KeepSopiSession ? SessionType.SopiMaster : SessionType.NoSession;
    }

    public Task EnterHighSpeedProgrammingModeAsync(bool disableStreaming, bool disconnectOthers = false)
    {
      var parameters = new Dictionary<string, object>
      {
        { "disable_streaming", Convert.ToInt32(disableStreaming) },
        { "disconnect_others", Convert.ToInt32(disconnectOthers) },
      };

      return ExecuteHiCommandAsync("session.enter_high_speed_programming_mode", parameters);
    }

    public Task ExitHighSpeedProgrammingModeAsync()
    {
      // Null input means the command is sent with no inputs set.
      return ExecuteHiCommandAsync("session.exit_high_speed_programming_mode", null);
    }

    public void Uninitialize()
    {
      this.uninitializeHelper.Uninitialize();
    }

    public async Task ReconnectAndInitializeChipAccessorAsync()
    {
      await ChipChannel.ReconnectAsync().ConfigureAwait(false);
      // Reinitializing with the stored HIID re-runs every compatibility check and rebuilds the
      // memory map, command map and chip cache.
      await InitializeAsync(AuroraChipControllerState.InitializedHiid).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends request to close a hi session.
    /// </summary>
    public async Task CloseHiSessionAsync()
    {
      // With no session recorded, no close command is sent, so calling this twice is harmless.
      if (AuroraChipControllerState.CurrentSessionType == SessionType.NoSession)
      {
          return;
      }

      var command = CommandEventFactoryProvider.CreateCommand("session.close_session");
      await MemoryChipAccessor.ExecuteHICommandsAsync(command).ConfigureAwait(false);

      AuroraChipControllerState.CurrentSessionType = SessionType.NoSession;
    }

    /// <summary>
    /// Sends commands to establish session with hi.
    /// </summary>
    /// <param name="bootScope">Technical or NonUser scope.</param>
    public async Task EnterControlledStateAsync(string bootScope)
    {
      var memoryMapContainer = AuroraChipControllerState.MemoryMapManager.CreateMemoryMapContainer();
      IControlVector generalControlVector = memoryMapContainer.Scope[ScopeTypes.General].ControlVector;
      IVariable bootScopePointer = generalControlVector.Pointer.PointerVariable;
      bootScopePointer.SetEnumValue(bootScope);
      // The boot scope index comes from the memory map's enum for the pointer variable, so it
      // matches the instrument's own numbering.
      int bootScopeIndex = (int)bootScopePointer.ToPrimValue();
      var hiid = AuroraChipControllerState.InitializedHiid;
      var serial = new SerialNumber(hiid.GetSerialNumber());
      var compatibilityInformation = chipConfigurationArtifacts.GetOrAddCompatibilityInformation(hiid.Properties);
      var finalImageVersion = compatibilityInformation.FinalImageVersion;
      // Only final image major version 1 needs the extra NVRAM boot scope write; other versions,
      // or a missing version, go straight on.
      if (finalImageVersion?.Major == 1)
      {
        /* V1 of the loader requires verify instrument to set address used for reading nvram */
        await MemoryChipAccessor.VerifyInstrumentAsync(serial.Format, serial.Number, false).ConfigureAwait(false);
        var transaction = new WriteRamTransaction();
        var nvramScopeSelection = new ScopeSelection { Scope = ScopeTypes.General, Record = "Fixed" };
        IVariable nvramBootScopeVariable = ExtractScopeChangeVariable(memoryMapContainer, nvramScopeSelection);
        transaction.AddScopeChanges(Enumerable.Repeat(nvramBootScopeVariable, 1));
        transaction.AddContentVariables(Enumerable.Repeat(bootScopePointer, 1), false);
        // The write uses the general control vector's access code, which the transaction needs to
        // change the scope.
        transaction.AccessCode = generalControlVector.AccessCode;

        await MemoryChipAccessor.WriteAsync(transaction, null, CancellationToken.None).ConfigureAwait(false);
      }

      if (!AuroraChipControllerState.SkipEnterControlledState)
      {
        // With no timeout provider the controlled state timeout is 7200 seconds, two hours.
        int timeoutSeconds = ControlledStateTimeoutProvider?.ControlledStateTimeout ?? 7200;
        await MemoryChipAccessor.ExecuteHICommandsAsync(CreateEnterControlledStateHiCommands(serial.Format, serial.Number, bootScopeIndex, timeoutSeconds)).ConfigureAwait(false);
      }

      // Entering the controlled state always resets the tracked program slot to 0.
      AuroraChipControllerState.ActualSlot = 0;

      Logger?.Debug(() => $"Establish session to HI on port: {Port}");
    }

    private IHICommand[] CreateEnterControlledStateHiCommands(int serialFormat, int serialNumber, int bootScopeRecordValue, int timeoutSeconds)
    {
      bool addControlledStateTimeoutCommand = false;
      List<IHICommand> commands = new List<IHICommand>();
      // Newer command maps provide enter_controlled_state; older ones fall back to
      // establish_session with serial format and number as separate inputs.
      if (CommandEventFactoryProvider.TryCreateCommand("session.enter_controlled_state", out var commmand))
      {
        commmand.SetInput("boot_record_key", bootScopeRecordValue);
        commmand.SetInput("serial_number", SerialNumberHelper.Combine(serialFormat, serialNumber));
        // A timeout command is added only for the newer command and only for a positive timeout,
        // so 0 or less leaves the instrument's timeout as it was.
        addControlledStateTimeoutCommand = timeoutSeconds > 0;
      }
      else
      {
          commmand = CommandEventFactoryProvider.CreateCommand("app_commands.fitting_support.establish_session");
          commmand.SetInput("boot_file_index", bootScopeRecordValue);
          commmand.SetInput("serial_format", serialFormat);
          commmand.SetInput("serial_number", serialNumber);
      }
      commands.Add(commmand);
      if (addControlledStateTimeoutCommand)
      {
        var timeoutCmd = CommandEventFactoryProvider.CreateCommand("session.set_controlled_state_timeout");
        timeoutCmd.SetInput("timeout", timeoutSeconds);
        commands.Add(timeoutCmd);
      }
      return commands.ToArray();
    }

    /// <summary>
    /// Builds the variable that selects a scope record; with no key on the control vector, the
    /// parent scope's pointer address is used.
    /// </summary>
    protected static IVariable ExtractScopeChangeVariable(IMemoryMapContainer memoryMapContainer, ScopeSelection scopeSelection)
    {
      IControlVector controlVector = memoryMapContainer.Scope[scopeSelection.Scope, scopeSelection.Record].ControlVector;
      ScopeSelectionVariable result;
      if (controlVector.Key.HasValue)
      {
        result = new ScopeSelectionVariable(controlVector);
      }
      else
      {
        int pointerAddress;
        switch (scopeSelection.Scope)
        {
          case ScopeTypes.User:
            pointerAddress = memoryMapContainer.Scope[ScopeTypes.General].ControlVector.Pointer.PointerVariableAddress;
            break;
          case ScopeTypes.Diagnostic:
            pointerAddress = memoryMapContainer.Scope[ScopeTypes.Version].ControlVector.Pointer.PointerVariableAddress;
            break;
          case ScopeTypes.General:
          case ScopeTypes.Version:
            // General and Version have no parent pointer, so 65535 stands in as the address.
            pointerAddress = 65535;
            break;
          default:
            // Any scope type other than the four handled here throws ArgumentOutOfRangeException.
            throw new ArgumentOutOfRangeException(nameof(scopeSelection), scopeSelection.Scope, "ScopeSelection does not match expected Scopetypes");
        }

        IControlVector parentCv = memoryMapContainer.Scope[scopeSelection.Scope].ControlVector;
        result = new ScopeSelectionVariable(parentCv, controlVector, pointerAddress);
      }
      return result;
    }

    /// <summary>
    /// Sends commands to exit the controlled state established with hi.
    /// </summary>
    public Task ExitControlledStateAsync()
    {
      var exitControlledStateCommand = CommandEventFactoryProvider.CreateCommand("session.exit_controlled_state");
      return MemoryChipAccessor.ExecuteHICommandsAsync(exitControlledStateCommand);
    }

    /// <summary>
    /// Tries to reconnect to the physical port the instrument is initialized to.
    /// Waits until the instrument has finished starting up.
    /// </summary>
    /// <param name="delayBeforeConnectingToMedium">
    /// If not 0, then delay this amount of milliseconds before try to connect - GMAPPS-640.
    /// </param>
    /// <param name="applicationTimeout">
    /// Expected Application Timeout in millisecond after which the check will timeout. If null is
    /// given the Medium Timeout will be used.
    /// </param>
    public async Task ReconnectAsync(VerifyInstrumentOptions verificationOptions = VerifyInstrumentOptions.All, int delayBeforeConnectingToMedium = 0,
      int connectingToMediumTimeout = 0, int? applicationTimeout = null)
    {
      await ChipChannel.ReconnectAsync(delayBeforeConnectingToMedium, connectingToMediumTimeout).ConfigureAwait(false);
      await WaitForInstrumentReadyAsync(verificationOptions, true, applicationTimeout).ConfigureAwait(false);
    }

    /// <summary>
    /// Executes the hi command asynchronous.
    /// Version which returns the hi command.
    /// </summary>
    /// <param name="commandName">Name of the command.</param>
    /// <param name="input">The input.</param>
    /// <param name="hintPaths">Optional hint paths to search the command within.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<IDictionary<string, object>> ExecuteHiCommandAsync(string commandName, IDictionary<string, object> input = null, params string[] hintPaths)
    {
      // hintPaths must not be null here, because its Length is read for the sensor name before the
      // null-safe check below.
      using (Logger?.CreatePerformanceSensor("ChipService", $"{nameof(ExecuteHiCommandAsync)} ({(hintPaths.Length < 1 ? "no hint paths" : String.Join(",", hintPaths))}) + ({commandName})"))
      {
        IHICommand command = null;
        if (hintPaths?.Length > 0)
        {
          foreach (var path in hintPaths)
          {
            // Hint paths are plain prefixes tried in order; the first that resolves wins, and
            // otherwise the bare name must exist or CreateCommand fails.
            if (CommandEventFactoryProvider.TryCreateCommand(path + commandName, out command))
            {
              break;
            }
          }
        }

        command = command ?? CommandEventFactoryProvider.CreateCommand(commandName);
        if (input != null)
        {
          foreach (var p in input)
          {
            command.SetInput(p.Key, p.Value);
          }
        }

        await MemoryChipAccessor.ExecuteHICommandsAsync(command).ConfigureAwait(false);
        // Null means the command produced no output; an empty output gives an empty dictionary.
        return command.Output?.ToDictionary(v => v.Key, v => v.Value);
      }
    }

    /// <summary>
    /// Try to execute the specified HI command.
    /// If command is not available, null is returned.
    /// Otherwise the command is executed, and not allowed to fail.
    /// </summary>
    /// <param name="commandName">Name of the command.</param>
    /// <param name="input">Optional input to pass to the command.</param>
    /// <returns>Marked task with output from the command, or null if command is unavailable.</returns>
    public async Task<(bool success, IDictionary<string, object> commandOutput)> TryExecuteHiCommandAsync(string commandName, IDictionary<string, object> input = null)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "TryExecuteHiCommandAsync: (" + commandName + ")"))
      {
        // A command missing from the command map returns (false, null) without executing; a
        // failure during execution still throws.
        if (!CommandEventFactoryProvider.TryCreateCommand(commandName, out var command))
        {
          return (false, null);
        }

        if (input != null)
        {
          foreach (var p in input)
          {
            command.SetInput(p.Key, p.Value);
          }
        }

        await MemoryChipAccessor.ExecuteHICommandsAsync(command).ConfigureAwait(false);
        bool succedAndHasOutput = true;
        var output = command.Output?.ToDictionary(v => v.Key, v => v.Value);
        return (succedAndHasOutput, output);
      }
    }

    /// <summary>
    /// Executes the hi commands asynchronous.
    /// </summary>
    /// <param name="hiChipCommands">The HI chip commands.</param>
    /// <param name="useOutputEnumerations">Whether or not to convert numeric outputs to their enum names.</param>
    /// <returns>
    /// A task returning the executed commands with their output.
    /// </returns>
    public async Task<IEnumerable<HIChipCommand>> ExecuteHiCommandsAsync(IEnumerable<HIChipCommand> hiChipCommands, bool useOutputEnumerations = false)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "ExecuteHiCommandsAsync"))
      {
        var hiCommands = HiChipCommandsToHiCommands(hiChipCommands);
        // All commands go out as one batch, and results are read back in input order from the same
        // command objects.
        await MemoryChipAccessor.ExecuteHICommandsAsync(hiCommands.ToArray()).ConfigureAwait(false);
        var result = new List<HIChipCommand>();
        foreach (var hiCommand in hiCommands)
        {
          var chipCommand = new HIChipCommand(false, false)
          {
            CommandName = hiCommand.Name,
            Output = hiCommand.Output?.ToDictionary(r => r.Key, r => useOutputEnumerations && hiCommand.HasOutputEnumerations(r.Key) ? hiCommand.GetResult<string>(r.Key) : r.Value),
          };
          chipCommand.BundlingIdentifier = hiCommand.BundlingIdentifier;
          result.Add(chipCommand);
        }
        return result;
      }
    }

    /// <summary>
    /// Converts HI chip commands to command map commands.
    /// </summary>
    /// <param name="hiChipCommands">The HI chip commands.</param>
    /// <returns>The command map commands.</returns>
    private IList<IHICommand> HiChipCommandsToHiCommands(IEnumerable<HIChipCommand> hiChipCommands)
    {
      IList<IHICommand> result = new List<IHICommand>();
      // A null command list gives an empty list, so nothing is executed and an empty result is
      // returned.
      if (hiChipCommands != null)
      {
        foreach (HIChipCommand chipCommand in hiChipCommands)
        {
          var command = CommandEventFactoryProvider.CreateCommand(chipCommand.CommandName);
          command.BundlingIdentifier = chipCommand.BundlingIdentifier;
          if (chipCommand.Input != null)
          {
            foreach (var variables in chipCommand.Input)
            {
              command.SetInput(variables.Key, variables.Value);
            }
          }

          result.Add(command);
        }
      }

      return result;
    }

    /// <summary>
    /// Determines if a given command is supported on the connected HI.
    /// </summary>
    /// <param name="commandName">The command name.</param>
    /// <returns>If the command name can be found.</returns>
    public bool IsHiCommandSupported(string commandName)
    {
      return CommandEventFactoryProvider.HasCommand(commandName);
    }

    /// <summary>
    /// Initializes the chip cache based on the build time variables.
    /// </summary>
    public void InitializeChipCache()
    {
      var defaultCache = GetCache();
      // Build-time variables override what is already in the cache before it replaces the
      // accessor's cache.
      AuroraChipControllerState.BuildTimeVariables.MergeTo(defaultCache);
      this.MemoryChipAccessor.Cache.ReplaceCache(defaultCache);
      // The EUS cache is cleared together with the cache replacement, so no EUS-specific entries
      // survive from before.
      this.MemoryChipAccessor.ClearEusCache();
    }

    /// <summary>
    /// Gets the cache.
    /// </summary>
    /// <returns>The cache.</returns>
    public IMemoryMapContainer GetCache()
    {
      // Each call returns a new container filled from the cache, so callers can change it without
      // touching the cache itself.
      IMemoryMapContainer container = AuroraChipControllerState.MemoryMapManager.CreateMemoryMapContainer();
      MemoryChipAccessor.Cache.Retrieve(container);
      return container;
    }

    /// <summary>
    /// Determines whether or not to restore changed technical configuration.
    /// </summary>
    /// <returns>True to restore technical configuration, otherwise false.</returns>
    public async Task<bool> ShouldTechnicalConfigurationBePreservedAsync()
    {
      // Only the fitting application can keep a technical configuration; any other application
      // always gets false.
      if (ChipChannel.ApplicationId == (int)ApplicationTypes.Fitting)
      {
        var localContainer = AuroraChipControllerState.MemoryMapManager.CreateMemoryMapContainer();
        var nvramBootScopePointer = localContainer.Scope[ScopeTypes.General, "Fixed"].ControlVector.Pointer.PointerVariable;
        var cv = localContainer.Scope[ScopeTypes.User, "NonUser"].ControlVector;
        // Newer memory maps name the cycle selector ProgramCycleSelector and older ones
        // pmCycleSelect; whichever exists is used.
        IVariable cycleVariable = cv.ControlItems.Any(c => c.ControlPath == "ProgramCycleSelector.instance")
                                ? cv.GetControlVariable("ProgramCycleSelector.instance")
                                : cv.GetControlVariable("pmCycleSelect.instance");
        var fittedHIState = localContainer.SelectVariable("hiid_pack.application_staging_xble.FittedHIState");

        await ReadAsync(nvramBootScopePointer, cycleVariable, fittedHIState).ConfigureAwait(false);

        var nvramBootScopeValue = nvramBootScopePointer.ToEnumValue();
        var cycleValue = cycleVariable.ToEnumValue();
        const string ShutDownCycleValue = "ShutDown";
        const string NonUserScopeValue = "NonUser";

        // Technical configuration is kept only when NVRAM boots into NonUser and the cycle
        // selector is not ShutDown.
        if (nvramBootScopeValue == NonUserScopeValue && cycleValue != ShutDownCycleValue)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Configures HI state to prepare for connected nvram access in user mode.
    /// </summary>
    public async Task EnsureUserModeAsync()
    {
      var localContainer = AuroraChipControllerState.MemoryMapManager.CreateMemoryMapContainer();
      var nvramBootScopePointer = localContainer.Scope[ScopeTypes.General, "Fixed"].ControlVector.Pointer.PointerVariable;
      var cv = localContainer.Scope[ScopeTypes.User, "NonUser"].ControlVector;
      IVariable cycleVariable = cv.ControlItems.Any(c => c.ControlPath == "ProgramCycleSelector.instance")
                              ? cv.GetControlVariable("ProgramCycleSelector.instance")
                              : cv.GetControlVariable("pmCycleSelect.instance");
      var fittedHIState = localContainer.SelectVariable("hiid_pack.application_staging_xble.FittedHIState");
      // These cache entries are cleared first so the cache cannot optimize away the write below.
      MemoryChipAccessor.Cache.Clear(nvramBootScopePointer, cycleVariable, fittedHIState);
      MemoryChipAccessor.ClearEusCache();

      // Writing User boot scope, the ShutDown cycle and FittedHIState 0 puts the instrument into
      // user mode.
      nvramBootScopePointer.SetEnumValue("User");
      cycleVariable.SetEnumValue("ShutDown");
      fittedHIState.SetPrimValue(0);

      await WriteNvramAsync(nvramBootScopePointer, cycleVariable, fittedHIState).ConfigureAwait(false);
    }

    /// <summary>
    /// Executes an NVRAM write transaction.
    /// </summary>
    /// <param name="variables">Variables to write.</param>
    /// <returns></returns>
    public async Task WriteNvramAsync(params IVariable[] variables)
    {
      // Only this overload rejects a null array; the other overloads pass it on unchecked.
      if (variables is null)
      {
        throw new ArgumentNullException(nameof(variables));
      }

      using (Logger?.CreatePerformanceSensor("ChipService", "WriteNvramAsync"))
      {
        await WriteNvramAsync(CancellationToken.None, null, variables).ConfigureAwait(false);
      }
    }

    public async Task WriteNvramAsync(CancellationToken cancellationToken, params IVariable[] variables)
    {
      await WriteNvramAsync(cancellationToken, null , variables).ConfigureAwait(false);
    }

    /// <summary>
    /// Executes an NVRAM write transaction.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token that is send on with the write command.</param>
    /// <param name="endUserSettings">The EndUserSettings to use when writing the variables</param>
    /// <param name="variables">Variables to write.</param>
    /// <returns></returns>
    public async Task WriteNvramAsync(CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "WriteNvramAsync"))
      {
        IMemoryMapContainer localContainer = AuroraChipControllerState.MemoryMapManager.CreateMemoryMapContainer();
        // Variables are copied into a new container so the cache optimization cannot change the
        // caller's variables.
        IEnumerable<IVariable> localVariables = variables.CopyTo(localContainer);
        // The cache removes variables whose values it already holds; 50 is passed on as the
        // accessor's optimization limit.
        IVariable[] optimizedVariables = MemoryChipAccessor.OptimizeWithCache(localVariables, 50);
        Logger?.Debug(() => $"ChipCache variables count: Before {localVariables?.Count()} " + $" after {optimizedVariables?.Length}");
        // When the cache removes every variable, nothing is sent and the instrument is not
        // verified either.
        if (optimizedVariables.Length > 0)
        {
          // The instrument is verified and its readiness awaited just before the write, so the
          // write goes to the initialized, ready instrument.
          await VerifyInstrumentAsync(AuroraChipControllerState.InitializedHiid).ConfigureAwait(false);
          await WaitForInstrumentReadyAsync(VerifyInstrumentOptions.StatusAttachmentProgress).ConfigureAwait(false);
          Logger?.Info(() => "Write variables to HI\r\n" + VariableToStringConverter.Convert(Logger, optimizedVariables));
          await MemoryChipAccessor.WriteAsync(cancellationToken, endUserSettings, optimizedVariables).ConfigureAwait(false);
        }
        else
        {
          Logger?.Warn(String.Invariant($"All of the variables were optimized away by the cache on port: {Port}\r\n{VariableToStringConverter.Convert(Logger, variables)}"));
        }
      }
    }

    /// <summary>
    /// Configures HI with nvram cache for future transaction optimization.
    /// Some virtual nvram items should always reflext the value stored on HI.
    /// These are stored using applyAlways.
    /// </summary>
    /// <param name="completeNvRamSetting">Nvram settings to put in the chip cache.</param>
    public async Task EstablishChipCacheAsync(IVariable[] completeNvRamSetting)
    {
      using (Logger?.CreatePerformanceSensor("ChipService", "EstablishChipCacheAsync"))
      {
        try
        {
          // Without NVRAM runtime caching this method does nothing.
          if (!MemoryChipAccessor.Cache.IsNvRamRuntimeCachingEnabled())
          {
            return;
          }

          var localCache = GetCache(); //creates a new memory map container on every method call
          var nvramBootScopePointer = localCache.Scope[ScopeTypes.General, "Fixed"].ControlVector.Pointer.PointerVariable;
          var cv = localCache.Scope[ScopeTypes.User, "NonUser"].ControlVector;
#pragma warning disable 612
          var cycleVariable = cv.ControlItems.Any(c => c.ControlPath == "ProgramCycleSelector.instance")
                                ? cv.GetControlVariable("ProgramCycleSelector.instance")
                                : cv.GetControlVariable("pmCycleSelect.instance");
#pragma warning restore 612
          // The pointer and cycle are read from the instrument only when the cache lacks them.
          if (!nvramBootScopePointer.HasValue() || !cycleVariable.HasValue())
          {
            await ReadAsync(nvramBootScopePointer, cycleVariable).ConfigureAwait(false);
          }

          // These values are taken before the merge so production settings cannot overwrite the
          // live boot scope and cycle.
          var nvramBootScopeValue = nvramBootScopePointer.ToEnumValue();
          var cycleValue = cycleVariable.ToEnumValue();

          // Update cache with production settings.
          completeNvRamSetting.MergeTo(localCache);

          nvramBootScopePointer.SetEnumValue(nvramBootScopeValue);
          cycleVariable.SetEnumValue(cycleValue);

          /* If RAM caching is enabled we need to update that as well */
          if (MemoryChipAccessor.Cache.IsRamAndNvRamRuntimeCachingEnabled())
          {
            // User boot scope maps to the Connected RAM scope; any other boot scope name is used
            // as the RAM scope as it is.
            var targetRamScopeName = nvramBootScopeValue == "User" ? "Connected" : nvramBootScopeValue;
            localCache.RamView(AuroraChipControllerState.ActualSlot, targetRamScopeName).ToRam();
          }
          MemoryChipAccessor.Cache.Apply(localCache);
        }
        catch (Exception e)
        {
          Logger?.Error(String.Format(CultureInfo.InvariantCulture, "An error occured when establishing cache in program slot {0}", AuroraChipControllerState.ActualSlot), e);
          throw;
        }
      }
    }

    /// <summary>
    /// Determines if a new session needs to be opened by comparing the current session type to the target session type.
    /// This follows the validity state listed in the 'Ninjago session framework v1.1' section 1.5.1 table.
    /// </summary>
    /// <param name="targetSessionType">The target session type.</param>
    /// <returns>A bool determining if a new session is nessesary.</returns>
    public bool IsNewSessionRequired(SessionType targetSessionType)
    {
      // Any current/target pair not listed, including an equal pair, does not need a new session.
      switch (CurrentSessionType)
      {
        case SessionType.FittingCloudSession:
          if (targetSessionType == SessionType.ConnectedUnsecured)
          {
            return true;
          }
          break;
        case SessionType.NoSession:
          if (targetSessionType == SessionType.FittingSession || targetSessionType == SessionType.ConnectedSecured || targetSessionType == SessionType.ConnectedUnsecured || targetSessionType == SessionType.SopiMaster
              || targetSessionType == SessionType.HiEstablished)
          {
            return true;
          }
          break;
        case SessionType.FittingSession:
          if (targetSessionType == SessionType.ConnectedSecured || targetSessionType == SessionType.ConnectedUnsecured || targetSessionType == SessionType.SopiMaster)
          {
            return true;
          }
          break;
        case SessionType.ConnectedSecured:
          if (targetSessionType == SessionType.ConnectedUnsecured || targetSessionType == SessionType.SopiMaster)
          {
            return true;
          }
          break;
        case SessionType.ConnectedUnsecured:
          if (targetSessionType == SessionType.SopiMaster)
          {
            return true;
          }
          break;
      }
      return false;
    }

    /// <summary>
    /// Clears the NVRAM cache, so it no longer applies to NVRAM.
    /// </summary>
    /// <param name="eusNames">Limit clearing to a a set of EUSs.</param>
    public void ClearEusCache(IEnumerable<string> eusNames)
    {
      MemoryChipAccessor.ClearEusCache(eusNames);
    }

    /// <summary>
    /// Clears the NVRAM cache, so it no longer applies to NVRAM.
    /// </summary>
    public void ClearEusCache()
    {
      MemoryChipAccessor.ClearEusCache();
    }

    private string PrepareLogMessage(SerialNumber initializedSerial, SerialNumber providedSerial)
    {
      // Only the log text depends on this; verification always uses the initialized serial.
      if (!initializedSerial.Equals(providedSerial))
      {
        return "not the same";
      }
      return "the same";
    }

    /// <summary>
    /// Gets the programming protocol version.
    /// </summary>
    /// <returns>The programming protocol version.</returns>
    public ProgrammingProtocolVersions GetProgrammingProtocolVersion()
    {
      return MemoryChipAccessor.GetProgrammingProtocolVersion();
    }
  }
}
