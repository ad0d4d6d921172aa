/*
 * Handles the cloud reply to a request for the available update package for one side. On success
 * with no package, the newest version shown to the user is set equal to the current one.
 * UpdateDetectionData then marks the detection successful, copies package data when there is a
 * package, flags completion and notifies the controller. After that the package (which may be
 * null) is cached and the transaction is committed. NotFound overrides the base path: it stores a
 * single-space newest version and does the same update without caching. Both paths expect a
 * detected instrument already stored for the side.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class GetAvailableUpdatePackageResponseHandler : DetectionHandlerBase
{
    private FirmwareUpdatePackage Package { get; }
    IQueryHipcModel QueryHipcModel { get; }

    private IFirmwareUpgradeDataSupport FirmwareUpgradeDataSupport { get; }
    private IUpdatePackageCacheSupport UpdatePackageCacheSupport { get; }

    public GetAvailableUpdatePackageResponseHandler(
        string hiUpgradeSessionId,
        string detectId, 
        StrictSide side, 
        FirmwareUpdatePackage package,
        IHiFirmwareUpgradeCallbacks uiCallbacks, 
        IHiUpgradeSessionStorage upgradeSessionStorage,
        IQueryHipcModel queryHipcModel,
        IFirmwareUpgradeDataSupport firmwareUpgradeDataSupport,
        IHIConnectionManager hiConnectionManager, 
        IUpdatePackageCacheSupport updatePackageCacheSupport,
        ILogging logging) : base(hiUpgradeSessionId, detectId, side, uiCallbacks, upgradeSessionStorage, 
        hiConnectionManager, logging)
    {
        Package = package;
        QueryHipcModel = queryHipcModel;
        FirmwareUpgradeDataSupport = firmwareUpgradeDataSupport;
        UpdatePackageCacheSupport = updatePackageCacheSupport;
    }

    public override void HandleSuccessful()
    {
        using (var t = UpgradeSessionStorage.GetHiUpgradeSessionForWrite(HiUpgradeSessionId))
        {
            var instrumentData = t.Session.Instruments.Value(Side);
            
            // With no package there is nothing newer, so for example a current version "2.1" also
            // becomes the newest version "2.1".
            if (Package == null)
            {
                instrumentData.DetectedInstrument.FirmwareNewestVersionForUser = 
                    instrumentData.DetectedInstrument.FirmwareCurrentVersionForUser;
            }

            UpdateDetectionData(instrumentData, t.Session);
            // Runs after UpdateDetectionData has already raised the status change, and before
            // Commit.
            UpdatePackageCacheSupport.CacheUpdatePackage(t, Side, Package);
            t.Commit();
        }
    }

    public override void HandleNotFound()
    {
        using (var t = UpgradeSessionStorage.GetHiUpgradeSessionForWrite(HiUpgradeSessionId))
        {
            var instrumentData = t.Session.Instruments.Value(Side);
            // Stores a single space rather than a version string. On this path no package data is
            // copied and nothing is cached.
            instrumentData.DetectedInstrument.FirmwareNewestVersionForUser = " ";
            UpdateDetectionData(instrumentData, t.Session);
            t.Commit();
        }
    }

    /// <summary>
    /// Shared by both reply paths. DetectionStatusChanged runs while the caller's write transaction
    /// is still open and before its Commit, so the controller sees the session before it is stored.
    /// </summary>
    private void UpdateDetectionData(InstrumentData instrumentData, HiUpgradeSession hiUpgradeSession)
    {
        instrumentData.DetectedInstrument.DetectionResultCode = DetectionResultCode.Success;
        
        if (Package != null)
        {
            FirmwareUpgradeDataSupport.UpdateInstrumentDataFromUpdatePackageV1(instrumentData, Package);
        }
        instrumentData.IsDetectionCompleted = true;
        DetectionController.DetectionStatusChanged(hiUpgradeSession, UICallbacks, hiConnectionManager);
    }
}
