/*
 * Converts HIID data both ways between the hardware contracts type and the Phoenix HAL data type,
 * passing Version through and converting Properties with ToPropertyBaseDictionary or
 * ToObjectDictionary.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;


internal static class HiidDataExtensions
{
    internal static global::Galmeria.Phoenix.HalDataTypes.HiidData ToPhoenixType(this global::Syrora.MpHal.HearingInstrumentContracts.HiidData hiidData)
    {
        return new global::Galmeria.Phoenix.HalDataTypes.HiidData
                   {
                       Version = hiidData.Version,
                       Properties = hiidData.Properties.ToPropertyBaseDictionary(),
                   };
    }

    internal static global::Syrora.MpHal.HearingInstrumentContracts.HiidData ToHalType(this global::Galmeria.Phoenix.HalDataTypes.HiidData hiidData)
    {
        return new global::Syrora.MpHal.HearingInstrumentContracts.HiidData
                   {
                       // Only this direction accepts a null source: a null hiidData gives an
                       // object with null Version and Properties, whereas ToPhoenixType
                       // dereferences its argument without a check.
                       Version = hiidData?.Version,
                       Properties = hiidData?.Properties.ToObjectDictionary(),
                   };
    }
}
