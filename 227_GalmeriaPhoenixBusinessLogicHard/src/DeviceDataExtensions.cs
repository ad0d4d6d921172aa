/*
 * Converts device data in both directions between the hardware layer's DeviceData and the
 * HalDataTypes DeviceData. Business data and fitting id are copied directly. Each nested part goes
 * through its own conversion behind a null-conditional operator, so a missing part stays null
 * instead of throwing.
 */
using Syrora.MpHal.HearingInstrumentContracts;

using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public static class DeviceDataExtensions
    {
        public static HalDataTypes.DeviceData ToPhoenixType(
            this global::Syrora.MpHal.HearingInstrumentContracts.DeviceData deviceData)
        {
            // The HIPC configuration arrives from the hardware side in a form that
            // ToHipcConfiguration wraps into the Phoenix configuration object.
            return new HalDataTypes.DeviceData
                       {
                           BusinessData = deviceData.BusinessData,
                           FittingId = deviceData.FittingId,
                           HiidSelection = deviceData.HiidSelection?.ToPhoenixType(),
                           HipcConfiguration = deviceData.HipcConfiguration?.ToHipcConfiguration(),
                           ProdRegs = deviceData.ProdRegs?.ToPhoenixType(),
                           EndUserSettings = deviceData.EndUserSettings?.ToPhoenixType()
                       };
        }

        public static global::Syrora.MpHal.HearingInstrumentContracts.DeviceData ToHalType(
            this HalDataTypes.DeviceData deviceData)
        {
            return new global::Syrora.MpHal.HearingInstrumentContracts.DeviceData
                       {
                           // On the way back the HIPC configuration is reduced to its Properties
                           // as a read-only dictionary; a null configuration or null Properties
                           // both give null.
                           BusinessData = deviceData.BusinessData,
                           FittingId = deviceData.FittingId,
                           HiidSelection = deviceData.HiidSelection?.ToHalType(),
                           HipcConfiguration = deviceData.HipcConfiguration?.Properties?.ToReadOnlyDictionary(),
                           ProdRegs = deviceData.ProdRegs?.ToHalType(),
                           EndUserSettings = deviceData.EndUserSettings?.ToHalType()
                       };
        }
    }
}
