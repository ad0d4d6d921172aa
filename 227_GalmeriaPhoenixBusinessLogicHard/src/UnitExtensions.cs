/*
 * Converts a unit both ways between the hardware contracts and Phoenix HAL data types, passing
 * Name through the constructor and converting its properties between the hardware form and a
 * PropertyBase list.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using System.Collections.Generic;
using System.Linq;

internal static class UnitExtensions
{
    internal static global::Galmeria.Phoenix.HalDataTypes.Unit ToPhoenixType(this global::Syrora.MpHal.HearingInstrumentContracts.Unit unit)
    {
        return new global::Galmeria.Phoenix.HalDataTypes.Unit(unit.Name)
                   {
                       // An empty source gets a fresh empty list; otherwise each entry is
                       // converted with ToPropertyBase and collected into a new list.
                       Properties = unit.Properties.Count == 0 ? new List<global::Galmeria.Phoenix.PropertyBase>() : unit.Properties.Select(x => x.ToPropertyBase()).ToList(), 
                   };
    }

    internal static global::Syrora.MpHal.HearingInstrumentContracts.Unit ToHalType(this global::Galmeria.Phoenix.HalDataTypes.Unit unit)
    {
        return new global::Syrora.MpHal.HearingInstrumentContracts.Unit(unit.Name)
                   {
                       // ToReadOnlyDictionary builds the hardware property form from the Phoenix
                       // PropertyBase list.
                       Properties = unit.Properties.ToReadOnlyDictionary(), 
                   };
    }
}
