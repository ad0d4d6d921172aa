/*
 * Records failed cloud detection replies for one side of an HI upgrade session and tells the
 * detection controller about them. Every error callback goes through HandleUnsuccessfulResponse.
 * It opens the session for write and stores the result code on that side's detected instrument,
 * creating the instrument if none exists yet. It then marks detection completed, commits, and
 * passes the session to DetectionController.DetectionStatusChanged. The latency callback writes
 * nothing to storage; it only raises a UI status event. Subclasses supply HandleSuccessful and may
 * replace any single error path.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal abstract class DetectionHandlerBase : CloudResponseHandlerBase
{
    protected readonly IHiUpgradeSessionStorage UpgradeSessionStorage;
    protected readonly IHiFirmwareUpgradeCallbacks UICallbacks;
    protected readonly IHIConnectionManager hiConnectionManager;

    protected DetectionHandlerBase(string hiUpgradeSessionId, string detectId, StrictSide side, 
        IHiFirmwareUpgradeCallbacks uiCallbacks, IHiUpgradeSessionStorage upgradeSessionStorage, 
        IHIConnectionManager hiConnectionManager, ILogging logging) : 
        base(hiUpgradeSessionId, detectId, side, logging)
    {
        UpgradeSessionStorage = upgradeSessionStorage;
        UICallbacks = uiCallbacks;
        this.hiConnectionManager = hiConnectionManager;
    }

    /// <summary>
    /// Takes the side as a parameter instead of reading Side, so each override must pass its own
    /// Side. The error is logged with the invariant culture, so the text is the same on any machine
    /// locale.
    /// </summary>
    protected void HandleUnsuccessfulResponse(StrictSide side, DetectionResultCode detectionResultCode)
    {
        Logging.Error(((FormattableString)$"{GetType()}: request failed for {side} side - {detectionResultCode}").ToString(CultureInfo.InvariantCulture));
        using (var t = UpgradeSessionStorage.GetHiUpgradeSessionForWrite(HiUpgradeSessionId))
        {
            var session = t.Session;
            var instrumentData = session.Instruments.Value(side);
            var detectedInstrument = instrumentData.DetectedInstrument;
            
            // A failure can arrive before any detection data exists for the side, so a new
            // HiDetectionData carries the code in that case instead of it being lost.
            if (detectedInstrument != null)
            {
                detectedInstrument.DetectionResultCode = detectionResultCode;
            }
            else
            {
                instrumentData.DetectedInstrument = new HiDetectionData
                {
                    DetectionResultCode = detectionResultCode,
                    Side = side
                };
            }

            // The flag is set before Commit so that it is part of the stored session.
            instrumentData.IsDetectionCompleted = true;
            t.Commit();
            // Runs after Commit but inside the using block, and is passed the same session object
            // that was just written.
            DetectionController.DetectionStatusChanged(session, UICallbacks, hiConnectionManager);
        }
    }

    public override void HandleLatency()
    {
        UICallbacks.RaiseInstrumentDetectionStatusChanged(HiUpgradeSessionId, DetectId, DetectionStatus.FetchingHiInformationFromCloud,
            null);
    }

    public override void HandleBadRequest()
    {
        HandleUnsuccessfulResponse(Side, DetectionResultCode.BadRequest);
    }

    public override void HandleFailure()
    {
        HandleUnsuccessfulResponse(Side, DetectionResultCode.Failure);
    }

    public override void HandleTimeout()
    {
        HandleUnsuccessfulResponse(Side, DetectionResultCode.Timeout);
    }

    public override void HandleNotFound()
    {
        HandleUnsuccessfulResponse(Side, DetectionResultCode.NotFound);
    }

    public override void HandleUnderMaintenance()
    {
        HandleUnsuccessfulResponse(Side, DetectionResultCode.UnderMaintenance);
    }

    public override void HandleBadResponse()
    {
        HandleUnsuccessfulResponse(Side, DetectionResultCode.BadResponse);
    }
}
