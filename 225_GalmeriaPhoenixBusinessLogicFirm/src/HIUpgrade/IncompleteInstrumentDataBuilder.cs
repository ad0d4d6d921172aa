/*
 * Builds InstrumentData for an instrument whose detection was incomplete and flags its detection
 * data as corrupted. It reads no configuration; serial and style come from the supplied
 * identification data, and the side comes from the instrument's port. The constructor also stamps
 * that identification data with the instrument's upgrade id and a fixed final image version.
 */
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class IncompleteInstrumentDataBuilder
{
    private PhoenixIncompleteInstrument Instrument { get; }
    private UpdatePackageIdentificationData IdentificationData { get; }
    private UpgradeCommunicationMedium Medium { get; }

    public IncompleteInstrumentDataBuilder(InstrumentBase instrument,
                                           UpdatePackageIdentificationData identificationData,
                                           UpgradeCommunicationMedium medium)
    {
        // The as cast gives null for other instrument types. In that case UpdateUid becomes null
        // and CreateDetectionData fails when it reads Instrument.Port, so a
        // PhoenixIncompleteInstrument is required.
        Instrument = instrument as PhoenixIncompleteInstrument;
        identificationData.UpdateUid = Instrument?.UpgradeId.ToString();
        identificationData.FinalImageVersion = "[0,0,0]";
        IdentificationData = identificationData;
        Medium = medium;
    }

    public InstrumentData GetInstrumentData()
    {
        return new InstrumentData
               {
                   HalDetectedInstrument = Instrument,
                   DetectedInstrument = CreateDetectionData(),
                   IdentificationData = IdentificationData
               };
    }

    private HiDetectionData CreateDetectionData()
    {
        return new HiDetectionData
               {
                   Serial = IdentificationData.SerialNumber,
                   Style = IdentificationData.Style,
                   Side = Instrument.Port.PortToStrictSide(),
                   EstimatedTimeMonaural = HiEstimatedUpdateTime.MonauralUpdateTime(Medium, null, null, false),
                   EstimatedTimeBinaural = HiEstimatedUpdateTime.BinauralUpdateTime(Medium, null, null, false),
                   HasCorruptedData = true
               };
    }
}
