/*
 * Backs up each selected instrument's bonding list before a firmware upgrade and writes it back
 * afterwards. The backup pass connects where needed, reads the list through the utility manager,
 * keeps it as XML in the session's identification data, then disconnects. If every side succeeds,
 * or the user chooses to continue after a failure, detection state is reset and a rescan starts
 * whose callbacks carry the upgrade on. The restore pass later reads that XML, connects to the
 * instrument detected after the upgrade, writes the list back and queues a disconnect without
 * reboot. It then reports a status per side to the caller's continuation. The upgrade session
 * inside the transaction is the only state shared between the two passes; the manager's fields
 * hold only its dependencies.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using Syrora.MpConfig;
  using Galmeria.Phoenix.ApplicationService.LoggingService;
  using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
  using Galmeria.Phoenix.BusinessLogic.ActionQueue;
  using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
  using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
  using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;
  // using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManagerInterface;
  using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
  using Galmeria.Phoenix.BusinessLogic.HIConnection;
  using Galmeria.Phoenix.BusinessLogic.SessionStorage;
  using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
  using Galmeria.Phoenix.BusinessLogic.Utility;
  using Galmeria.Phoenix.Composition;

  /// <summary>
  /// Exported as a single shared instance, so nothing per upgrade is kept in fields; every call
  /// works on the session passed in.
  /// </summary>
  [Export(typeof(IBondingListBackupManager), IsSingleton = true)]
  internal class BondingListBackupManager : IBondingListBackupManager, ILoggable
  {
    private readonly IHiUpgradeSessionStorage upgradeSessionStorage;
    private readonly IHiFirmwareUpgradeCallbacks uiCallbacks;
    /// <summary>
    /// Optional import; when it is absent this stays null and the Logging property below returns
    /// null.
    /// </summary>
    private readonly Lazy<ILogging<BondingListBackupManager>> logging;
    private readonly IHIConnectionManager hiConnectionManager;
    private readonly IWriteImageManager writeImageManager;
    private readonly IUtilityManager utilityManager;
    private readonly IActionQueue actionQueue;
    private readonly IQueryHipcModel queryHipcModel;
    private readonly IApplicationUsageLogging usageLogging;
    private readonly IConverters converters;
    private readonly IMediumConnectionStorage mediumConnectionStorage;
    private readonly IConnectEngineWrapper connectEngine;

    public ILogging Logging => this.logging?.Value;

    /// <summary>
    /// The connection, utility and write-image managers are resolved by the "ServiceWrapper"
    /// instance name; logging may be omitted and defaults to null.
    /// </summary>
    [ImportingConstructor]
    public BondingListBackupManager(
      IHiUpgradeSessionStorage upgradeSessionStorage,
      IHiFirmwareUpgradeCallbacks uiCallbacks,
      IActionQueue actionQueue,
      IQueryHipcModel queryHipcModel,
      IApplicationUsageLogging usageLogging,
      IConverters converters,
      IMediumConnectionStorage mediumConnectionStorage,
      IConnectEngineWrapper connectEngine,
      [Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
      [Instance("ServiceWrapper")] IUtilityManager utilityManager,
      [Instance("ServiceWrapper")] IWriteImageManager writeImageManager,
      [Instance(IsOptional = true)] Lazy<ILogging<BondingListBackupManager>> logging = null)
    {
      this.upgradeSessionStorage = upgradeSessionStorage;
      this.uiCallbacks = uiCallbacks;
      this.logging = logging;
      this.hiConnectionManager = hiConnectionManager;
      this.utilityManager = utilityManager;
      this.writeImageManager = writeImageManager;
      this.actionQueue = actionQueue;
      this.queryHipcModel = queryHipcModel;
      this.usageLogging = usageLogging;
      this.converters = converters;
      this.mediumConnectionStorage = mediumConnectionStorage;
      this.connectEngine = connectEngine;
    }

    /// <summary>
    /// Entry point of the backup pass; it ends either in an abort event or in a rescan started by
    /// SuccessContinuation.
    /// </summary>
    public async Task BackupBondingList(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide> sidesToUpdate, UpgradeFlowDecisionMaker upgradeFlowDecisionMaker, IUpgradeDataProvider dataProvider)
    {
      // A side with no instrument data raises an UpdateAborted error and stops the whole pass
      // before any side is backed up or any rescan starts.
      if (IsAnyInstrumentDataEmpty(hiUpgradeSessionTransaction, sidesToUpdate))
      {
        return;
      }

      var failedSides = new List<StrictSide>();
      var hiUpgradeSession = hiUpgradeSessionTransaction.Session;
      // Connection states are read once here and used to decide per side whether a connect is
      // needed first.
      var mediumSession = this.mediumConnectionStorage.GetMediumConnectionForRead(hiUpgradeSessionTransaction.Session.MediumSessionId);

      foreach (var side in sidesToUpdate)
      {
        // The started event is raised even for a side that is skipped just below.
        this.uiCallbacks.RaiseInstrumentUpgradeStarted(hiUpgradeSessionTransaction.HiUpgradeSessionId, hiUpgradeSession.DetectId, side);

        var instrument = hiUpgradeSession.Instruments.Value(side).HalDetectedInstrument as PhoenixCompleteInstrument;

        // A side whose detected instrument is not a PhoenixCompleteInstrument is neither backed up
        // nor counted as failed, so it does not block the success path.
        if (instrument == null)
        {
          continue;
        }

        // A missing connection state compares unequal to Connected, so that side is treated as
        // disconnected and gets connected before the read.
        var isConnected =
          mediumSession.ConnectionState.Value(side)?.ConnectionStatus == InstrumentConnectionStatus.Connected;

        var restoreBondingListSuccessful = await BackupBondingList(hiUpgradeSessionTransaction, instrument, side, isConnected).ConfigureAwait(false);

        if (!restoreBondingListSuccessful)
        {
          failedSides.Add(side);
        }
      }

      // For example, with Left and Right selected and only Right failing, failedSides is [Right],
      // so one failure event covers both sides and success is skipped.
      if (!failedSides.Any())
      {
        this.SuccessContinuation(hiUpgradeSessionTransaction, sidesToUpdate, dataProvider);
        return;
      }

      // The rechargeable flag is computed over all sides being updated, not only the failed ones.
      var isAnyRechargeable = IsAnyRechargeable(hiUpgradeSession.Instruments, sidesToUpdate);

      this.uiCallbacks.RaiseBondingListBackupFailed(hiUpgradeSessionTransaction.HiUpgradeSessionId, hiUpgradeSession.DetectId, isAnyRechargeable);

      var handling = await upgradeFlowDecisionMaker.GetBondingListBackupFailedDecision(hiUpgradeSessionTransaction.HiUpgradeSessionId, hiUpgradeSession.DetectId, isAnyRechargeable).ConfigureAwait(false);

      // Abort raises an aborted event with reason Manual and starts no rescan;
      // ContinueWithoutRestore proceeds exactly as if the backup had succeeded; any other value
      // throws.
      switch (handling)
      {
        case BondingListBackupFailHandling.Abort:
          this.uiCallbacks.RaiseInstrumentUpgradeAborted(hiUpgradeSessionTransaction.HiUpgradeSessionId, hiUpgradeSession.DetectId, UpgradeAbortionReason.Manual);
          break;
        case BondingListBackupFailHandling.ContinueWithoutRestore:
          this.SuccessContinuation(hiUpgradeSessionTransaction, sidesToUpdate, dataProvider);
          break;
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Every side in sidesToRestore gets one status, and the continuation is called once, after all
    /// sides are handled.
    /// </summary>
    public async Task RestoreBondingList(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide> sidesToRestore, Action<Sideable<BondingListRestoreStatus?>> continuation)
    {
      var hiUpgradeSession = hiUpgradeSessionTransaction.Session;
      var result = new Sideable<BondingListRestoreStatus?>();

      foreach (var side in sidesToRestore)
      {
        var instrument = hiUpgradeSession.Instruments.Value(side);

        // Results are keyed by the side derived from the pre-upgrade instrument's port, not by the
        // loop variable.
        var sideFromPort = PortSideConverter.PortToStrictSide(instrument.HalDetectedInstrument.Port);

        var bondingList = instrument.IdentificationData.BondingList;
        // No stored list, for example because the read was unsupported or returned no data, yields
        // NothingToRestore without connecting.
        if (bondingList == null)
        {
          result.Assign(sideFromPort, BondingListRestoreStatus.NothingToRestore);
          continue;
        }

        // The list is only written when the side was detected again after the upgrade; otherwise
        // the status is NotReconnected.
        if (!hiUpgradeSession.InstrumentsAfterUpgrade.HasSide(side))
        {
          result.Assign(sideFromPort, BondingListRestoreStatus.NotReconnected);
          continue;
        }

        var isRestored = await RestoreBondingList(hiUpgradeSession, bondingList, hiUpgradeSession.InstrumentsAfterUpgrade.Value(side), side).ConfigureAwait(false);

        var restoreStatus = isRestored ? BondingListRestoreStatus.Success : BondingListRestoreStatus.Failed;
        result.Assign(sideFromPort, restoreStatus);
      }

      continuation(result);
    }

    /// <summary>
    /// Any exception, including an XML deserialization error, becomes false, which the caller
    /// reports as Failed.
    /// </summary>
    private async Task<bool> RestoreBondingList(HiUpgradeSession hiUpgradeSession, string bondingList, PhoenixCompleteInstrument instrument, StrictSide side)
    {
      try
      {
        await this.RestoreBondingList(hiUpgradeSession, instrument.Port, DeserializeBondingList(bondingList), instrument.Serial, side).ConfigureAwait(false);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Connects, writes the list, then queues the disconnect; a failure in connect or write throws
    /// before anything is queued.
    /// </summary>
    private async Task RestoreBondingList(HiUpgradeSession hiUpgradeSession, string port, BondingPreservationInformation bondingList, string serialNumber, StrictSide side)
    {
      var mediumSessionId = hiUpgradeSession.MediumSessionId;
      await this.ConnectAsync(mediumSessionId, port, serialNumber).ConfigureAwait(false);

      this.Log().Debug("Starting bonding list restore");
      await this.utilityManager.RestoreBondingListAsync(mediumSessionId, port, bondingList).ConfigureAwait(false);
      this.Log().Debug("Bonding list restored");

      // Disconnect
      // Queue an action so it runs after hal has re-detected this instrument. This is required because of the special disconnect behavior done in InstrumentRestoreAfterUpgradeCallbacks.
      // Some disconnect reasons (like BondingListChanged), will always trigger an instrument reboot, but after a fresh upgrade there is no need for a reboot since no rechargeable are fitted.
      this.actionQueue.QueuePriorityAsyncAction(hiUpgradeSession.HiUpgradeSessionId, async () =>
      {
        // If no write transaction for the medium session can be obtained, the disconnect is
        // skipped without any error.
        if (this.mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumSessionId, out var mediumTx))
        {
          using (mediumTx)
          {
            this.Log().Debug($"Disconnecting [{side}] instrument without reboot.");
            await this.connectEngine.DisconnectInstrumentsKillCommunication(mediumTx.Session, new[] { side });
            // Commit runs only after the disconnect completes; if it throws, the using block
            // disposes the transaction without committing.
            mediumTx.Commit();
          }
        }
      }, "RestoreBondingList").Wait();
    }

    /// <summary>
    /// Resets detection data, then wraps the post-backup callbacks in QueuedHalDetectionCallbacks,
    /// which also receives the action queue. Both get the session and detect ids; the inner
    /// callbacks also receive this manager and the data provider.
    /// </summary>
    private void SuccessContinuation(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide> sidesToUpdate, IUpgradeDataProvider dataProvider)
    {
      this.ResetDetectionData(hiUpgradeSessionTransaction, sidesToUpdate);

      var detectionCallbacks = new DetectAfterBackupCallbacks(
        hiUpgradeSessionTransaction.HiUpgradeSessionId,
        hiUpgradeSessionTransaction.Session.DetectId,
        sidesToUpdate,
        this,
        this.upgradeSessionStorage,
        this.uiCallbacks,
        this.hiConnectionManager,
        this.writeImageManager,
        this.actionQueue,
        this.queryHipcModel,
        this.usageLogging,
        dataProvider,
        this.Log().CreateLogging<DetectAfterBackupCallbacks>(),
        this.converters);

      var queuedHalDetectionCallbacks = new QueuedHalDetectionCallbacks(
        hiUpgradeSessionTransaction.HiUpgradeSessionId,
        hiUpgradeSessionTransaction.Session.DetectId,
        this.upgradeSessionStorage,
        detectionCallbacks,
        this.actionQueue,
        this.Log().CreateLogging<QueuedHalDetectionCallbacks>(),
        this.converters);

      // The rescan is not awaited; its results arrive through the callbacks built above, and only
      // changes since the previous scan are rescanned.
      this.hiConnectionManager.DetectAsync(hiUpgradeSessionTransaction.Session.MediumSessionId, queuedHalDetectionCallbacks, InstrumentScanMode.RescanChangesOnly);
    }

    /// <summary>
    /// Clears the detection-failed flag and marks each updated side as not yet detected, so the
    /// status pushed through DetectionController reflects the pending rescan.
    /// </summary>
    private void ResetDetectionData(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide> sidesToUpdate)
    {
      var hiUpgradeSession = hiUpgradeSessionTransaction.Session;

      hiUpgradeSession.HasHalDetectionFailed = false;

      foreach (var side in sidesToUpdate)
      {
        hiUpgradeSession.Instruments.Value(side).IsDetectionCompleted = false;
      }

      DetectionController.DetectionStatusChanged(hiUpgradeSession, this.uiCallbacks, this.hiConnectionManager);
    }

    /// <summary>
    /// Returns true when the list is read successfully with or without data, and also when the
    /// instrument does not support it; returns false on a failed read or any exception.
    /// </summary>
    private async Task<bool> BackupBondingList(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, PhoenixCompleteInstrument phoenixCompleteInstrument, StrictSide side, bool isConnected)
    {
      try
      {
        var hiUpgradeSession = hiUpgradeSessionTransaction.Session;
        // The port is derived from the side, not read from the instrument.
        var port = PortSideConverter.StrictSideToPort(side);

        var bondingList = await this.BackupBondingList(hiUpgradeSession.MediumSessionId, port, phoenixCompleteInstrument.Serial, isConnected).ConfigureAwait(false);

        if (!bondingList.IsSupported)
        {
          return true;
        }

        if (!bondingList.ReadStatusOk)
        {
          return false;
        }

        // Only a list with data is stored; otherwise the session's BondingList is left as it was.
        if (bondingList.HasData)
        {
          var instrument = hiUpgradeSession.Instruments.Value(side);
          instrument.IdentificationData.BondingList = SerializeBondingList(bondingList);
        }

        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Connects only when the caller found the side disconnected, but always disconnects afterwards
    /// with RebootDetected, even if it was already connected.
    /// </summary>
    private async Task<BondingPreservationInformation> BackupBondingList(
      string mediumSessionId, string port, string serialNumber, bool isConnected)
    {
      if (!isConnected)
      {
        await this.ConnectAsync(mediumSessionId, port, serialNumber).ConfigureAwait(false);
      }

      this.Log().Debug("Starting bonding list backup");
      var bondingList = await this.utilityManager.BackupBondingListAsync(mediumSessionId, port).ConfigureAwait(false);
      this.Log().Debug("Bonding list backed up");

      this.Log().Debug("Starting HAL Disconnect");
      await this.hiConnectionManager.DisconnectAsync(mediumSessionId, port, DisconnectOption.RebootDetected).ConfigureAwait(false);
      this.Log().Debug("HAL Disconnect finished");

      return bondingList;
    }

    /// <summary>
    /// Every connect made here disables custom DSP verification.
    /// </summary>
    private async Task ConnectAsync(string mediumSessionId, string port, string serialNumber)
    {
      this.Log().Debug("Starting HAL Connect");
      await this.hiConnectionManager.ConnectAsync(mediumSessionId, port, serialNumber, ConnectionOption.DisableCustomDspVerification).ConfigureAwait(false);
      this.Log().Debug("HAL Connect finished");
    }

    /// <summary>
    /// Produces the XML string kept in the session; it is read back by DeserializeBondingList
    /// during restore.
    /// </summary>
    private static string SerializeBondingList(BondingPreservationInformation list)
    {
      var serializer = new System.Xml.Serialization.XmlSerializer(typeof(BondingPreservationInformation));
      using (var stringWriter = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture))
      {
        serializer.Serialize(stringWriter, list);
        return stringWriter.ToString();
      }
    }

    /// <summary>
    /// Malformed or incompatible XML makes Deserialize throw; the restore wrapper catches it and
    /// reports failure.
    /// </summary>
    private static BondingPreservationInformation DeserializeBondingList(string list)
    {
      var serializer = new System.Xml.Serialization.XmlSerializer(typeof(BondingPreservationInformation));
      using (var stringReader = new System.IO.StringReader(list))
      {
        return (BondingPreservationInformation)serializer.Deserialize(stringReader);
      }
    }

    /// <summary>
    /// True if any side's detected instrument is a PhoenixCompleteInstrument with a rechargeable
    /// configuration; other instrument types count as not rechargeable, and an empty side list
    /// gives false.
    /// </summary>
    private static bool IsAnyRechargeable(Sideable<InstrumentData> instruments, IReadOnlyCollection<StrictSide> sides)
    {
      return sides.Any(side =>
      {
        if (instruments.Value(side).HalDetectedInstrument is not PhoenixCompleteInstrument phoenixCompleteInstrument)
        {
          return false;
        }

        return phoenixCompleteInstrument.HipcConfiguration.IsRechargeable();
      });
    }

    /// <summary>
    /// Stops at the first side with null instrument data, raising one error for that side with an
    /// empty message, and does not check the remaining sides; an empty side list returns false.
    /// </summary>
    private bool IsAnyInstrumentDataEmpty(IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, IReadOnlyCollection<StrictSide> sidesToUpdate)
    {
      var hiUpgradeSession = hiUpgradeSessionTransaction.Session;

      foreach (var side in sidesToUpdate)
      {
        if (hiUpgradeSession.Instruments.Value(side) != null)
        {
          continue;
        }

        this.uiCallbacks.RaiseInstrumentUpgradeError(hiUpgradeSessionTransaction.HiUpgradeSessionId, hiUpgradeSession.DetectId, side, string.Empty, UpgradeError.UpdateAborted);
        this.Log().Error("No HI for update on selected side");
        return true;
      }

      return false;
    }
  }
}
