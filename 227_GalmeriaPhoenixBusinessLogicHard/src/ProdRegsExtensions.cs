/*
 * Converts ProdRegs both ways between the Phoenix HAL data types and the hardware contracts types.
 * Each direction copies Version, rebuilds every program with its slot, template and unit list, and
 * converts the top-level unit list, handing each unit to the UnitExtensions conversions. Aliases
 * give the short names Program and Unit to the hardware types, so the Phoenix program type is
 * reached through HalDataTypes.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using System.Linq;

using global::Galmeria.Phoenix.HalDataTypes;

using HalProdRegs = global::Syrora.MpHal.HearingInstrumentContracts.ProdRegs;
using Program = global::Syrora.MpHal.HearingInstrumentContracts.Program;
using Unit = global::Syrora.MpHal.HearingInstrumentContracts.Unit;

internal static class ProdRegsExtensions
{
    internal static HalProdRegs ToHalType(this global::Galmeria.Phoenix.HalDataTypes.ProdRegs prodRegs)
    {
        // The ?. operators keep a null Programs list, a null per-program Units list or a null
        // top-level Units list null rather than empty; ToList materialises each result, so the new
        // object holds lists and not deferred queries over the source.
        return new HalProdRegs
                   {
                       Version = prodRegs.Version,
                       Programs = prodRegs.Programs?.Select(p =>
                                                                new Program
                                                                    {
                                                                        ProgramSlot = p.ProgramSlot,
                                                                        ProgramTemplate = p.ProgramTemplate,
                                                                        Units = p.Units?.Select(u => u.ToHalType()).ToList(),
                                                                    }).ToList(),
                       Units = prodRegs.Units?.Select(x => x.ToHalType()).ToList(),
                   };
    }

    internal static ProdRegs ToPhoenixType(this HalProdRegs prodRegs)
    {
        // Mirror of ToHalType: HalDataTypes.Program must be qualified because the alias Program
        // names the hardware type, and each unit goes through UnitExtensions.ToPhoenixType.
        return new ProdRegs
                   {
                       Version = prodRegs.Version,
                       Programs = prodRegs.Programs?.Select(p =>
                                                                new HalDataTypes.Program
                                                                    {
                                                                        ProgramSlot = p.ProgramSlot,
                                                                        ProgramTemplate = p.ProgramTemplate,
                                                                        Units = p.Units?.Select(x => x.ToPhoenixType()).ToList(),
                                                                    }).ToList(),
                       Units = prodRegs.Units?.Select(x => x.ToPhoenixType()).ToList(),
                   };
    }
}
