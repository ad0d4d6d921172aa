/*
 * Handles the cloud reply that identifies the update for one side's detected instrument. On
 * success it builds instrument data from three inputs: the HAL-detected instrument, the returned
 * identification data and the session medium. If the brand converts to a HIPC entity, the data is
 * assigned to the session with its model name (and its serial when the upgrade is forced). The
 * session is then committed, and an available-package request follows once the transaction is
 * disposed. An unrecognised brand clears the side instead, commits, and raises a detection status
 * change at once. Error replies use the handling inherited from DetectionHandlerBase.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class GetUpdateInformationResponseHandler : DetectionHandlerBase
{
    private UpdatePackageIdentificationData IdentificationData { get; }
    IUpgradeDataProvider UpgradeDataProvider { get; }
    IQueryHipcModel QueryHipcModel { get; }
    public GetUpdateInformationResponseHandler(
        string hiUpgradeSessionId, 
        string detectId, 
        StrictSide side, 
        UpdatePackageIdentificationData identificationData, 
        IHiFirmwareUpgradeCallbacks uiCallbacks, 
        IHiUpgradeSessionStorage upgradeSessionStorage,
        IQueryHipcModel hipcModel,
        IUpgradeDataProvider upgradeDataProvider, 
        IHIConnectionManager hiConnectionManager,
        ILogging logging) : base(hiUpgradeSessionId, detectId, side, uiCallbacks, upgradeSessionStorage,
        hiConnectionManager, logging)
    {
        IdentificationData = identificationData;
        UpgradeDataProvider = upgradeDataProvider;
        QueryHipcModel = hipcModel;
    }

    public override void HandleSuccessful()
    {
        // The flag carries the decision out of the using block, so the package request is issued
        // only after the transaction has been disposed.
        bool shouldRequestAvailablePackage = false;
        // Unlike GetHiUpgradeSessionForWrite used elsewhere, a missing session ends here with an
        // InvalidOperationException that names the storage object.
        if (!UpgradeSessionStorage.TryGetHiUpgradeSessionForWrite(HiUpgradeSessionId, out var t))
        {
            throw new InvalidOperationException($"Unable to {nameof(UpgradeSessionStorage.TryGetHiUpgradeSessionForWrite)} for '{UpgradeSessionStorage}'");
        }

        using (t)
        {
            var builder = new IncompleteInstrumentDataBuilder(
                t.Session.Instruments.Value(Side).HalDetectedInstrument, IdentificationData, t.Session.Medium);

            var incompleteInstrumentData = builder.GetInstrumentData();

            // On the known-brand branch no status change is raised here. The side stays not
            // completed until the package reply is handled.
            if (IsKnownBrand(incompleteInstrumentData.IdentificationData.InternalInstrumentBrand))
            {
                this.Log().Debug("Detected HI is partial, requesting package for it.");
                AssignHiToSession(t.Session, incompleteInstrumentData);
                shouldRequestAvailablePackage = true;
                t.Commit();
            }
            else
            {
                this.Log().Debug("Detected HI belongs to different brand - ignoring.");
                AssignHiToSession(t.Session, null);
                t.Commit();
                DetectionController.DetectionStatusChanged(t.Session, UICallbacks, hiConnectionManager);
            }
        }
        if (shouldRequestAvailablePackage)
        {
            // The last argument is null.
            UpgradeDataProvider.RequestAvailableUpdatePackage(HiUpgradeSessionId, DetectId, Side, null);
        }
    }
            
    /// <summary>
    /// Passing null clears the side's instrument. The model name and the forced-upgrade serial are
    /// only set when there is data.
    /// </summary>
    private void AssignHiToSession(HiUpgradeSession session, InstrumentData data)
    {
        session.Instruments.Assign(Side, data);
        if (data != null)
        {
            AppendInternalInstrumentModelData(data);
            if (session.IsForcedUpgrade)
            {
                session.Serials.Assign(Side, data.IdentificationData.SerialNumber);
            }
        }
    }

    /// <summary>
    /// A brand counts as known when the HIID-to-HIPC conversion yields a non-empty string. The
    /// unchecked int-to-uint cast turns a negative id such as -1 into 4294967295.
    /// </summary>
    private bool IsKnownBrand(int brandId)
    {
        return !string.IsNullOrEmpty(QueryHipcModel
            .ConvertHiidPropertyToHipcEntity("HIID.EIMProductModelKey.InternalInstrumentBrand", (uint) brandId));
    }

    private void AppendInternalInstrumentModelData(InstrumentData data)
    {
        // Whatever the conversion returns, including null or empty, is stored as the model name.
        string model = QueryHipcModel.ConvertHiidPropertyToHipcEntity("HIID.EIMProductModelKey.InternalInstrumentModel", (uint) data.IdentificationData.InternalInstrumentModel);
        data.DetectedInstrument.InternalInstrumentModel = model;
    }
}
