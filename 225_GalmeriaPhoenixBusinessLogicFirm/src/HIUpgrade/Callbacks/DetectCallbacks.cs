/*
 * Handles the detection callbacks of one detect run within one upgrade session, and writes each
 * outcome into the stored session through a write transaction from GetTransaction. DetectError and
 * DetectStatusChanged record a failed or completed detection and then notify the UI callbacks.
 * InstrumentDetected maps a detected instrument to a side and stores its instrument data. For
 * complete instruments that support wireless upgrade, it resolves the update package at once, from
 * the cache or by a blocking request. Otherwise it commits the session first and then hands the
 * package or update-information request to the upgrade data provider. Each transaction is opened
 * in a using block, so it is disposed even when a step throws.
 */
using System;
using System.Linq;
using System.Threading;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts.Utilities.Carrier;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;

/// <summary>
/// Not a singleton: the four parameters of Factory match the first four constructor parameters and
/// fix the session, detect run, expected serials and forced mode for one instance, while the
/// remaining parameters are injected.
/// </summary>
[Export(typeof(DetectCallbacks), IsSingleton = false)]
internal class DetectCallbacks : IDetectCallbacksFacade, ILoggable
{
    private readonly string hiUpgradeSessionId;
    private readonly string detectId;
    /// <summary>
    /// Expected serial per side. InstrumentDetected ignores complete instruments whose serial is
    /// not among these, and derives the instrument's side from the side that holds the serial.
    /// </summary>
    private readonly Sideable<string> hiSerialNumbers;
    /// <summary>
    /// In forced mode the port decides the side and the wrong-side check is skipped.
    /// </summary>
    private readonly bool isForcedUpgrade;
    /// <summary>
    /// Dependencies are Lazy, so each is resolved only when a callback first reads its Value.
    /// </summary>
    private readonly Lazy<IFirmwareUpgradeDataSupport> firmwareUpgradeDataSupport;
    private readonly Lazy<IHiUpgradeSessionStorage> upgradeSessionStorage;
    private readonly Lazy<IHiFirmwareUpgradeCallbacks> uiCallbacks;
    private readonly Lazy<IQueryHipcModel> queryHipcModel;
    private readonly Lazy<IQueryConstantsModel> queryConstantsModel;
    private readonly Lazy<IUpgradeDataProvider> upgradeDataProvider;
    private readonly Lazy<IUpgradeServiceSelector> upgradeServiceSelector;
    private readonly Lazy<IUpdatePackageCacheSupport> updatePackageCacheSupport;
    private readonly Lazy<IHIConnectionManager> hiConnectionManager;
    public ILogging Logging { get; private set; }

    [ImportingFactory]
    public delegate DetectCallbacks Factory(string hiUpgradeSessionId, string detectId, Sideable<string> hiSerialNumbers, bool isForcedUpgrade);

    /// <summary>
    /// Logging is optional and stays null when no ILogging&lt;DetectCallbacks&gt; is supplied.
    /// </summary>
    [ImportingConstructor]
    public DetectCallbacks(
        string hiUpgradeSessionId,
        string detectId,
        Sideable<string> hiSerialNumbers,
        bool isForcedUpgrade,
        Lazy<IFirmwareUpgradeDataSupport> firmwareUpgradeDataSupport,
        Lazy<IHiUpgradeSessionStorage> upgradeSessionStorage,
        Lazy<IHiFirmwareUpgradeCallbacks> uiCallbacks,
        Lazy<IQueryHipcModel> queryHipcModel,
        Lazy<IQueryConstantsModel> queryConstantsModel,
        Lazy<IUpgradeDataProvider> upgradeDataProvider,
        Lazy<IUpgradeServiceSelector> upgradeServiceSelector,
        Lazy<IUpdatePackageCacheSupport> updatePackageCacheSupport,
        [Instance("ServiceWrapper")] Lazy<IHIConnectionManager> hiConnectionManager,
        [Instance(IsOptional = true)] ILogging<DetectCallbacks> logging = null)
    {
        this.hiUpgradeSessionId = hiUpgradeSessionId;
        this.detectId = detectId;
        this.hiSerialNumbers = hiSerialNumbers;
        this.isForcedUpgrade = isForcedUpgrade;
        this.firmwareUpgradeDataSupport = firmwareUpgradeDataSupport;
        this.upgradeSessionStorage = upgradeSessionStorage;
        this.uiCallbacks = uiCallbacks;
        this.queryHipcModel = queryHipcModel;
        this.queryConstantsModel = queryConstantsModel;
        this.upgradeDataProvider = upgradeDataProvider;
        this.upgradeServiceSelector = upgradeServiceSelector;
        this.updatePackageCacheSupport = updatePackageCacheSupport;
        this.hiConnectionManager = hiConnectionManager;
        Logging = logging;
    }

    /// <summary>
    /// Records a failed HAL detection only when the session's current DetectId equals this
    /// instance's detectId. A callback from another detect run is logged, rolled back without
    /// changes and returns without notifying the UI.
    /// </summary>
    public void DetectError(string errorId)
    {
        using (IHiUpgradeSessionTransaction transaction = GetTransaction())
        {
            if (transaction.Session.DetectId != detectId)
            {
                this.Log().Warn($"Detect error received, but context does not match. Current detectId - /{transaction.Session.DetectId}/, ours detectId - /{detectId}/. Session rollback requested.");
                transaction.Rollback();
                return;
            }

            transaction.Session.HasHalDetectionFailed = true;
            transaction.Commit();
        }

        // The UI is notified after the using block, so the session is already committed and
        // released. The error id is converted to a detect error code, and the last argument is
        // passed as null.
        uiCallbacks.Value.RaiseInstrumentDetectionStatusChanged(
            hiUpgradeSessionId,
            detectId,
            ErrorCodeConverter.ConvertToDetectErrorCode(errorId),
            null);
    }

    /// <summary>
    /// Only Completed changes state. Started and Aborted are ignored, and any other value throws
    /// ArgumentException. Unlike DetectError, no DetectId match is checked here.
    /// </summary>
    public void DetectStatusChanged(DetectState status)
    {
        switch (status)
        {
            case DetectState.Completed:
                using (IHiUpgradeSessionTransaction transaction = GetTransaction())
                {
                    transaction.Session.HasHalDetectionCompleted = true;
                    transaction.Commit();

                    // Runs after Commit but inside the using block, so DetectionController
                    // receives the session object of the still-open transaction.
                    DetectionController.DetectionStatusChanged(transaction.Session, uiCallbacks.Value, hiConnectionManager.Value);
                }
                break;

            case DetectState.Started:
            case DetectState.Aborted:
                break;

            default:
                throw new ArgumentException("Detection state out of expected value.");
        }
    }

    /// <summary>
    /// A null instrument is logged and ignored. Instruments that are neither complete nor
    /// incomplete Phoenix instruments fall through both branches and change nothing.
    /// </summary>
    public void InstrumentDetected(InstrumentBase instrument)
    {
        if (instrument == null)
        {
            this.Log().Error("HIUpgradeManagerService: detected instrument equals null");
            return;
        }

        if (instrument is PhoenixCompleteInstrument phoenixCompleteInstrument)
        {
            // A complete instrument whose serial is not expected for this session is ignored
            // without logging.
            if (!hiSerialNumbers.AsEnumerable().Contains(phoenixCompleteInstrument.Serial))
            {
                return;
            }

            // Single throws if both Left and Right hold this serial.
            StrictSide strictSideOfDetectedInstrument = new[] { StrictSide.Left, StrictSide.Right }.Single(x => hiSerialNumbers.Value(x) == phoenixCompleteInstrument.Serial);

            if (!isForcedUpgrade)
            {
                // Only ports "0" and "1" are mapped to a side; other ports skip the check. For
                // example, if the serial is expected on Left but the port maps to Right, the UI is
                // told about the wrong side and the session is left untouched.
                if ((instrument.Port == "0" || instrument.Port == "1") && PortSideConverter.PortToStrictSide(instrument.Port) != strictSideOfDetectedInstrument)
                {
                    uiCallbacks.Value.RaiseInstrumentDetectedOnWrongSide(hiUpgradeSessionId, detectId);
                    return;
                }
            }

            if (isForcedUpgrade)
            {
                if ((instrument.Port == "0" || instrument.Port == "1"))
                {
                    // The port overrides the serial-derived side; any other port keeps the side
                    // found from the serial.
                    strictSideOfDetectedInstrument = PortSideConverter.PortToStrictSide(instrument.Port);
                }
            }

            // The wireless path resolves the package synchronously while the transaction stays
            // open, and marks detection complete for that side in the same commit.
            if (phoenixCompleteInstrument.SupportsWirelessUpgrade)
            {
                using (IHiUpgradeSessionTransaction transaction = GetTransaction())
                {
                    // Must run before reading Instruments.Value(side) below, because it stores the
                    // data for that side.
                    AssignCompleteInstrumentToUpgradeSession(transaction, phoenixCompleteInstrument, strictSideOfDetectedInstrument);

                    if (isForcedUpgrade)
                    {
                        HandleForcedUpgradeSerialAssignment(transaction, strictSideOfDetectedInstrument, phoenixCompleteInstrument);
                    }

                    UpdatePackageIdentificationData identificationData = transaction.Session.Instruments.Value(strictSideOfDetectedInstrument).IdentificationData;
                    bool allowDevelopmentPackages = transaction.Session.AllowDevelopmentPackages;

                    // The cache lookup is keyed by session, side and serial. On a miss, the
                    // package is requested and then cached through the same transaction.
                    if (!updatePackageCacheSupport.Value.TryGetCachedUpdatePackage(
                            hiUpgradeSessionId,
                            strictSideOfDetectedInstrument,
                            phoenixCompleteInstrument.Serial,
                            out var updatePackage))
                    {
                        // Blocks on the task while holding the session transaction. The second
                        // Result reads the package out of the returned response, and no
                        // cancellation is possible.
                        updatePackage = upgradeServiceSelector.Value.GetFirmwareUpgradeDataEngine(hiUpgradeSessionId).RequestAvailableUpdatePackage(
                            identificationData,
                            phoenixCompleteInstrument.HipcConfiguration,
                            allowDevelopmentPackages,
                            CancellationToken.None).Result.Result;

                        updatePackageCacheSupport.Value.CacheUpdatePackage(transaction, strictSideOfDetectedInstrument, updatePackage);
                    }

                    var instrumentData = transaction.Session.Instruments.Value(strictSideOfDetectedInstrument);
                    // A null package leaves the instrument data unchanged, apart from
                    // IsDetectionCompleted.
                    if (updatePackage != null)
                    {
                        firmwareUpgradeDataSupport.Value.UpdateInstrumentDataFromUpdatePackageV2(instrumentData, updatePackage, transaction.Session.Scope);
                    }
                    instrumentData.IsDetectionCompleted = true;
                    transaction.Commit();
                }
            }
            else
            {
                // Here the forced serial swap runs before the instrument data is built, whereas
                // the wireless path above runs it afterwards.
                using (IHiUpgradeSessionTransaction transaction = GetTransaction())
                {
                    if (isForcedUpgrade)
                    {
                        HandleForcedUpgradeSerialAssignment(transaction, strictSideOfDetectedInstrument, phoenixCompleteInstrument);
                    }
                    AssignCompleteInstrumentToUpgradeSession(transaction, phoenixCompleteInstrument, strictSideOfDetectedInstrument);
                    transaction.Commit();
                }

                // The request is made after the transaction is committed and disposed, so the
                // session is not held during it.
                upgradeDataProvider.Value.RequestAvailableUpdatePackage(
                    hiUpgradeSessionId,
                    detectId,
                    strictSideOfDetectedInstrument,
                    phoenixCompleteInstrument.HipcConfiguration);
            }
        }
        else if (instrument is PhoenixIncompleteInstrument phoenixIncompleteInstrument)
        {
            // The side comes from the port alone; incomplete instruments get no serial filter and
            // no wrong-side check.
            StrictSide strictSideOfDetectedInstrument = PortSideConverter.PortToStrictSide(instrument.Port);

            using (IHiUpgradeSessionTransaction transaction = GetTransaction())
            {
                // Replaces whatever was stored for that side with data that holds only the
                // detected instrument.
                InstrumentData incompleteInstrumentData = new InstrumentData
                {
                    HalDetectedInstrument = instrument
                };
                transaction.Session.Instruments.Assign(strictSideOfDetectedInstrument, incompleteInstrumentData);
                transaction.Commit();
            }

            upgradeDataProvider.Value.GetUpdateInformation(
                hiUpgradeSessionId,
                detectId,
                phoenixIncompleteInstrument.UpgradeId.ToString(),
                instrument.Port);
        }
    }

    /// <summary>
    /// Puts the detected serial on the given side, swapping when it was expected on the other side.
    /// Example: with Left=A and Right=B, detecting B on Left sees Right holding B, sets Right to A
    /// and then Left to B, giving Left=B and Right=A with no duplicate.
    /// </summary>
    private static void HandleForcedUpgradeSerialAssignment(
        IHiUpgradeSessionTransaction hiUpgradeSessionTransaction,
        StrictSide side,
        PhoenixCompleteInstrument phoenixCompleteInstrument)
    {
        if (hiUpgradeSessionTransaction.Session.Serials.Value(side.Flip()) == phoenixCompleteInstrument.Serial)
        {
            string swappedSerial = hiUpgradeSessionTransaction.Session.Serials.Value(side);
            hiUpgradeSessionTransaction.Session.Serials.Assign(side.Flip(), swappedSerial);
        }

        hiUpgradeSessionTransaction.Session.Serials.Assign(side, phoenixCompleteInstrument.Serial);
    }

    /// <summary>
    /// Throws InvalidOperationException when the session cannot be opened for write. Callers own
    /// the returned transaction and dispose it with using.
    /// </summary>
    private IHiUpgradeSessionTransaction GetTransaction()
    {
        if (!upgradeSessionStorage.Value.TryGetHiUpgradeSessionForWrite(hiUpgradeSessionId, out var hiUpgradeSessionTransaction))
        {
            throw new InvalidOperationException($"Unable to {nameof(upgradeSessionStorage.Value.TryGetHiUpgradeSessionForWrite)} for '{hiUpgradeSessionId}'");
        }
        return hiUpgradeSessionTransaction;
    }

    /// <summary>
    /// Builds the instrument data from the session's Medium and the detected instrument, then
    /// replaces the entry stored for that side.
    /// </summary>
    private void AssignCompleteInstrumentToUpgradeSession(
        IHiUpgradeSessionTransaction hiUpgradeSessionTransaction,
        PhoenixCompleteInstrument phoenixCompleteInstrument,
        StrictSide side)
    {
        var completeInstrumentDataBuilder = new CompleteInstrumentDataBuilder(
            hiUpgradeSessionTransaction.Session.Medium,
            phoenixCompleteInstrument,
            queryHipcModel.Value,
            queryConstantsModel.Value,
            firmwareUpgradeDataSupport.Value);

        InstrumentData completeInstrumentData = completeInstrumentDataBuilder.GetInstrumentData(side);
        hiUpgradeSessionTransaction.Session.Instruments.Assign(side, completeInstrumentData);
    }
}
