/*
 * Handles the cloud reply to registering that an update has started for one side, and on success
 * starts writing the firmware image. On success the update uid is stored twice: as text in the
 * identification data, and as a Guid on the upgrade package. After commit, the package is
 * converted to its HAL form and WriteImageAsync is started on the session's medium at the port for
 * the side. QueuedHalWriteImageCallbacks, built from the injected services, receives the write's
 * progress and results. Latency raises a cloud-communication event carrying the serial. Each error
 * reply maps to its own UpgradeError, marks the upgrade completed and not started, commits, and
 * then tells the UI.
 */
using Syrora.MpConfig;
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class RegisterUpdateStartedResponseHandler : CloudResponseHandlerBase
{
    private readonly IHiUpgradeSessionStorage upgradeSessionStorage;
    private readonly IActionQueue actionQueue;
    private readonly IQueryHipcModel queryHipcModel;
    private readonly IApplicationUsageLogging usageLogging;
    private readonly IHIConnectionManager hiConnectionManager;
    private readonly IWriteImageManager writeImageManager;
    private readonly IHiFirmwareUpgradeCallbacks uiCallback;
    private readonly IUpgradeDataProvider dataProvider;
    private readonly IConverters converters;
    private readonly IBondingListBackupManager bondingListBackupManager;

    private string updateUid;
    /// <summary>
    /// Double quotes are stripped on set, so "\"abc\"" is stored as "abc". Null stays null, and
    /// reading it then gives the string of Guid.Empty.
    /// </summary>
    private string UpdateUid
    {
        get => updateUid ?? Guid.Empty.ToString();
        set
        {
            var refined = value?.Replace("\"", "");
            updateUid = refined;
        }

    }

    /// <summary>
    /// Sent with every UI event this handler raises.
    /// </summary>
    protected string Serial { get; set; }


    public RegisterUpdateStartedResponseHandler(string hiUpgradeSessionId,
        string detectId, string updateUid, string instrumentSerial, StrictSide side, IHiFirmwareUpgradeCallbacks uiCallbacks,
        IHiUpgradeSessionStorage upgradeSessionStorage, IBondingListBackupManager bondingListBackupManager, 
        IActionQueue actionQueue, IQueryHipcModel queryHipcModel, IApplicationUsageLogging usageLogging, 
        IHIConnectionManager hiConnectionManager, IUpgradeDataProvider dataProvider, ILogging logging, 
        IConverters converters, IWriteImageManager halWriteImageManager) : 
        base(hiUpgradeSessionId, detectId, side, logging)
    {
        UpdateUid = updateUid;
        Serial = instrumentSerial;
        this.upgradeSessionStorage = upgradeSessionStorage;
        this.actionQueue = actionQueue;
        this.queryHipcModel = queryHipcModel;
        this.usageLogging = usageLogging;
        this.hiConnectionManager = hiConnectionManager;
        uiCallback = uiCallbacks;
        this.dataProvider = dataProvider;
        this.converters = converters;
        writeImageManager = halWriteImageManager;
        this.bondingListBackupManager = bondingListBackupManager;
    }

    public override void HandleSuccessful()
    {
        HiUpgradeSession session;

        using (var t = upgradeSessionStorage.GetHiUpgradeSessionForWrite(HiUpgradeSessionId))
        {
            session = t.Session;
            var instrumentData = t.Session.Instruments.Value(Side);
            instrumentData.IdentificationData.UpdateUid = UpdateUid;
            // new Guid throws FormatException when the uid text is not in a Guid format. The quote
            // stripping done on set lets a quoted value parse.
            instrumentData.HIUpgradePackage.UpgradeId = new Guid(UpdateUid);
            t.Commit();
        }

        // Reads from the session object kept after the transaction is disposed, so it sees the uid
        // written above.
        var package = PackageConverter.ConvertBlPackageToHalPackage(session.Instruments.Value(Side).HIUpgradePackage);
        var halCallbacks = new QueuedHalWriteImageCallbacks(HiUpgradeSessionId, DetectId, uiCallback, 
            bondingListBackupManager, upgradeSessionStorage, hiConnectionManager, actionQueue,
            queryHipcModel, usageLogging, dataProvider, this.Log().CreateLogging<QueuedHalWriteImageCallbacks>(),
            converters);
        // The call is not awaited; the outcome of the write reaches the rest of the upgrade only
        // through halCallbacks.
        writeImageManager.WriteImageAsync(session.MediumSessionId, PortSideConverter.StrictSideToPort(Side), package, halCallbacks);
    }
        
    public override void HandleLatency()
    {
        uiCallback.RaiseInstrumentUpgradeCloudCommunicationOccurred(HiUpgradeSessionId, DetectId, Side, Serial);
    }

    public override void HandleBadRequest()
    {
        NotifyWithUpgradeError(UpgradeError.ClientErrorOnPackageInformationFetch);
    }

    public override void HandleFailure()
    {
        NotifyWithUpgradeError(UpgradeError.CloudErrorOnPackageInformationFetch);
    }

    public override void HandleTimeout()
    {
        NotifyWithUpgradeError(UpgradeError.CloudTimeOutOnPackageInformationFetch);
    }

    public override void HandleNotFound()
    {
        NotifyWithUpgradeError(UpgradeError.PackageNotFound);
    }

    public override void HandleUnderMaintenance()
    {
        NotifyWithUpgradeError(UpgradeError.CloudIsUnderMaintenance);
    }

    public override void HandleBadResponse()
    {
        NotifyWithUpgradeError(UpgradeError.BadResponseOnPackageInformationFetch);
    }

    /// <summary>
    /// The session is committed as completed and not started before the UI hears of the error, so a
    /// handler reacting to the event reads the final state.
    /// </summary>
    protected void NotifyWithUpgradeError(UpgradeError upgradeError)
    {
        using (var t = upgradeSessionStorage.GetHiUpgradeSessionForWrite(HiUpgradeSessionId))
        {
            var instrumentData = t.Session.Instruments.Value(Side);
            instrumentData.IsUpgradeCompleted = true;
            instrumentData.IsUpgradeStarted = false;
            t.Commit();
        }

        uiCallback.RaiseInstrumentUpgradeError(
            HiUpgradeSessionId, DetectId, Side, Serial, upgradeError);
        // Side and the error are passed as extra arguments alongside the message text.
        this.Log().Error("HIUpgradeManager: Upgrade error on side", Side, upgradeError);
    }
}
