/*
 * Scopes pick which ProdRegsUnit array to read from each side of a Sideable HIProdRegs: the
 * general units, or the units of one program. Each scope is read from XML and carries the unit
 * wrappers that act on the units it returns.
 */
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    public abstract class ProdRegsScope
    {
        public abstract Sideable<ProdRegsUnit[]> GetProdRegsUnits(Sideable<HIProdRegs> hiProdRegs, ProgramId programId);

        [XmlArray("ProdRegsUnitWrappers")]
        public ProdRegsUnitWrapper[] ProdRegsUnitWrappers { get; set; }

    }

    public class GeneralScope : ProdRegsScope
    {
        public override Sideable<ProdRegsUnit[]> GetProdRegsUnits(Sideable<HIProdRegs> hiProdRegs, ProgramId programId) {
            var result = new Sideable<ProdRegsUnit[]>();
            // programId is not used here; a null hiProdRegs or side gives null for that side.
            result.Left = hiProdRegs?.Left?.GeneralUnits;
            result.Right = hiProdRegs?.Right?.GeneralUnits;
            return result;
        }
    }

    public class ProgramScope : ProdRegsScope
    {
        public override Sideable<ProdRegsUnit[]> GetProdRegsUnits(Sideable<HIProdRegs> hiProdRegs, ProgramId programId) {
            var result = new Sideable<ProdRegsUnit[]>();
            // A program missing on one side gives null for that side only; two entries with the
            // same programId make SingleOrDefault throw.
            result.Left = hiProdRegs?.Left?.ProgramUnits?.SingleOrDefault(p => p.ProgramId == programId)?.ProgramUnits;
            result.Right = hiProdRegs?.Right?.ProgramUnits?.SingleOrDefault(p => p.ProgramId == programId)?.ProgramUnits;
            return result;
        }
    }
}
