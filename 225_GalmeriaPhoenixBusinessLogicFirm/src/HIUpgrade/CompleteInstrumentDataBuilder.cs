/*
 * Builds the InstrumentData bundle for a fully detected instrument in a hearing-instrument
 * upgrade. It reuses the base class's detection data and adds package identification data from
 * IFirmwareUpgradeDataSupport and an empty HiUpgradePackage. There are two ways the side gets set:
 * the override derives it from the instrument's port, while GetInstrumentData stamps the side
 * chosen by the caller.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using ConfigurationExtension = Galmeria.Phoenix.HipcConfigurationExtension;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class CompleteInstrumentDataBuilder : CompleteInstrumentDataBuilderBase
{
    private readonly IFirmwareUpgradeDataSupport firmwareUpgradeDataSupport;

    public CompleteInstrumentDataBuilder(
        UpgradeCommunicationMedium upgradeCommunicationMedium,
        PhoenixCompleteInstrument phoenixCompleteInstrument,
        IQueryHipcModel queryHipcModel,
        IQueryConstantsModel queryConstantsModel,
        IFirmwareUpgradeDataSupport firmwareUpgradeDataSupport)
        : base(
            upgradeCommunicationMedium,
            phoenixCompleteInstrument,
            queryHipcModel,
            queryConstantsModel)
    {
        this.firmwareUpgradeDataSupport = firmwareUpgradeDataSupport;
    }

    /// <summary>
    /// The detection side comes from the caller rather than the port. The identification data is
    /// built from InstrumentInfo created from the same instrument, with null passed as the second
    /// argument.
    /// </summary>
    public InstrumentData GetInstrumentData(StrictSide side)
    {
        return new InstrumentData
               {
                   HalDetectedInstrument = CompleteInstrument,
                   DetectedInstrument = CreateDetectionData(side),
                   IdentificationData =
                       firmwareUpgradeDataSupport.CreateUpgradePackageIdentificationData(
                           InstrumentInfo.FromPhoenixInstrument(CompleteInstrument), null),
                   HIUpgradePackage = new HiUpgradePackage()
               };
    }

    protected override HiDetectionData CreateDetectionData()
    {
        var data = base.CreateDetectionData();
        // The base method leaves Side unset, so this override fills it from the instrument's port.
        data.Side = CompleteInstrument.Port.PortToStrictSide();
        return data;
    }

    /// <summary>
    /// Calls base.CreateDetectionData directly rather than the override, so the port-derived side
    /// is never computed on this path and the caller's side is the only one set.
    /// </summary>
    private HiDetectionData CreateDetectionData(StrictSide side)
    {
        var data = base.CreateDetectionData();
        data.Side = side;
        return data;
    }
}
