using System;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Extension methods for HIProdRegs.
    /// </summary>
    internal static class HiProdRegsExtensions
    {
        /// <summary>
        /// Gets the program prod regs from patient device model.
        /// </summary>
        /// <param name="prodRegs">The prodRegs.</param>
        /// <param name="id">The identifier.</param>
        /// <returns>The program pro regs corresponding to the identifier.</returns>
        public static ProgramProdRegs GetProgramProdRegs(this HIProdRegs prodRegs, ProgramId id)
        {
            // A null prodRegs or a null program list yields null rather than throwing; the first
            // program with a matching id wins.
            ProgramProdRegs[] source = prodRegs?.ProgramUnits;
            return source == null ? null : Array.Find(source, (ProgramProdRegs info) => info.ProgramId == id);
        }

        /// <summary>
        /// Gets the program prod regs unit.
        /// </summary>
        /// <param name="prodRegs">The prodRegs.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="unitName">The unit name.</param>
        /// <returns>The unit.</returns>
        public static ProdRegsUnit GetProgramProdRegsUnit(this HIProdRegs prodRegs, ProgramId id, string unitName)
        {
            // Null from either lookup propagates as null because both extension steps accept a
            // null receiver.
            return prodRegs.GetProgramProdRegs(id).GetProgramProdRegsUnit(unitName);
        }

        /// <summary>
        /// Gets the general prod regs unit.
        /// </summary>
        /// <param name="prodRegs">The prodRegs.</param>
        /// <param name="unitName">Name of the unit.</param>
        /// <returns>The unit.</returns>
        public static ProdRegsUnit GetGeneralProdRegsUnit(this HIProdRegs prodRegs, string unitName)
        {
            ProdRegsUnit[] source = prodRegs?.GeneralUnits;
            // Unit names are matched with ordinal string equality; the first match wins and no
            // match returns null.
            return source == null ? null : Array.Find(source, (ProdRegsUnit u) => u.Name == unitName);
        }
    }
}
