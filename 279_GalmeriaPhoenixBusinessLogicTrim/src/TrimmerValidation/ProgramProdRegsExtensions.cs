using System;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Extension methods for ProgramProdRegs.
    /// </summary>
    internal static class ProgramProdRegsExtensions
    {
        /// <summary>
        /// Gets the program prod regs unit.
        /// </summary>
        /// <param name="programProdRegs">The program prod regs.</param>
        /// <param name="name">The name.</param>
        /// <returns>The unit.</returns>
        public static ProdRegsUnit GetProgramProdRegsUnit(this ProgramProdRegs programProdRegs, string name)
        {
            // A null program or a null unit array returns null, so calls can be chained without
            // checks.
            ProdRegsUnit[] source = programProdRegs?.ProgramUnits;
            return source == null ? null : Array.Find(source, (ProdRegsUnit u) => u.Name == name);
        }
    }
}
