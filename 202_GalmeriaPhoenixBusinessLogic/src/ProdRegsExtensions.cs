using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Methods to manipulate product regs values
    /// </summary>
    public static class ProdRegsExtensions
    {
        /// <summary>
        /// Determines whether there exists general product register with given name, on HIProdRegs
        /// </summary>
        /// <param name="prodRegs">the product registers</param>
        /// <param name="side">the side</param>
        /// <param name="unitName">product register unit name</param>
        /// <param name="name">product register name</param>
        /// <returns>true, if the unit and the prodreg exist</returns>
        public static bool IsGeneralStringProdRegs(this Sideable<HIProdRegs> prodRegs, StrictSide side, string unitName,
            string name)
        {
            // A missing side value, unit or register all come back as null, so every one of them
            // reads as false.
            return prodRegs.GetGeneralStringProdRegs(side, unitName, name) != null;
        }

        /// <summary>
        /// Retrieve string product register value from program unit
        /// </summary>
        /// <param name="prodRegs">HiProdRegs object to look in</param>
        /// <param name="side">Left/right side</param>
        /// <param name="programId">Program Id</param>
        /// <param name="unitName">Product registers unit name</param>
        /// <param name="name">Product register name</param>
        /// <returns>String product register</returns>
        public static string GetProgramStringProdRegs(this Sideable<HIProdRegs> prodRegs, StrictSide side,
            ProgramId programId, string unitName, string name)
        {
            // A missing program or unit leaves GetStringProdRegs returning null, so the .Value
            // read here gives null.
            return prodRegs.GetProgramProdRegsUnit(side, programId, unitName).GetStringProdRegs(name)?.Value;
        }

        /// <summary>
        /// Assigns the value of the specified HIProdRegs string value
        /// </summary>
        /// <param name="prodRegs">The prod regs</param>
        /// <param name="side">The side</param>
        /// <param name="unitName">The unit name</param>
        /// <param name="name">The prod regs name</param>
        /// <param name="value">The value</param>
        /// <returns>if the value was updated</returns>
        public static bool SetGeneralStringProdRegs(this Sideable<HIProdRegs> prodRegs, StrictSide side,
            string unitName, string name, string value)
        {
            // Only the first unit with the name is searched, and only its first register with the
            // name. A duplicate name later in either array is never updated.
            var stringProdRegs = prodRegs.Value(side).GeneralUnits
                .FirstOrDefault(p => p.Name == unitName)?
                .StringValue.FirstOrDefault(v => v.Name == name);

            if (stringProdRegs == null)
            {
                return false;
            }

            // Setting the value it already holds counts as no change and reports false, so a
            // caller can use the result to tell whether anything was written.
            if (stringProdRegs.Value == value)
            {
                return false;
            }

            stringProdRegs.Value = value;

            return true;
        }

        /// <summary>
        /// Retrieve specific product register unit from program unit
        /// </summary>
        /// <param name="prodRegs">HiProdRegs object to look in</param>
        /// <param name="side">Left/right side</param>
        /// <param name="programId">Program Id</param>
        /// <param name="unitName">Product registers unit name</param>
        /// <returns>Product register unit</returns>
        public static ProdRegsUnit GetProgramProdRegsUnit(this Sideable<HIProdRegs> prodRegs, StrictSide side,
            ProgramId programId, string unitName)
        {
            // Each step passes null through, so a missing program or unit gives null rather than
            // throwing.
            return prodRegs.Value(side).GetProgramProdRegs(programId).GetProgramProdRegsUnit(unitName);
        }

        /// <summary>
        /// Retrieve string product register from general unit
        /// </summary>
        /// <param name="prodRegs">HiProdRegs object to look in</param>
        /// <param name="side">Left/right side</param>
        /// <param name="unitName">Product registers unit name</param>
        /// <param name="name">Product register name</param>
        /// <returns>String product register</returns>
        public static StringProdRegs GetGeneralStringProdRegs(this Sideable<HIProdRegs> prodRegs, StrictSide side,
            string unitName, string name)
        {
            // FirstOrDefault can return null here. GetStringProdRegs is an extension method that
            // checks for a null unit, so the call still returns null for a missing unit.
            return prodRegs.Value(side)
                .GeneralUnits.FirstOrDefault(p => p.Name == unitName).GetStringProdRegs(name);
        }

        /// <summary>
        /// Retrieve specific program unit from product registers
        /// </summary>
        /// <param name="prodRegs">HiProdRegs object to look in</param>
        /// <param name="id">Program Id</param>
        /// <returns>Program unit</returns>
        private static ProgramProdRegs GetProgramProdRegs(this HIProdRegs prodRegs, ProgramId id)
        {
            var programUnits = prodRegs?.ProgramUnits;
            // Array.Find returns the first match, or null when nothing matches.
            return programUnits == null ? null : Array.Find(programUnits, info => info.ProgramId == id);
        }

        /// <summary>
        /// Retrieve specific product register unit
        /// </summary>
        /// <param name="programProdRegs">ProgramProdRegs where to look the unit</param>
        /// <param name="name">Product registers unit name</param>
        /// <returns>Product register unit</returns>
        private static ProdRegsUnit GetProgramProdRegsUnit(this ProgramProdRegs programProdRegs, string name)
        {
            var programUnits = programProdRegs?.ProgramUnits;
            return programUnits == null ? null : Array.Find(programUnits, unit => unit.Name == name);
        }

        /// <summary>
        /// Retrieve specific string product register
        /// </summary>
        /// <param name="unit">Product register unit where to look for the product register</param>
        /// <param name="name">Product register name</param>
        /// <returns>String product register</returns>
        private static StringProdRegs GetStringProdRegs(this ProdRegsUnit unit, string name)
        {
            var stringProdRegs = unit?.StringValue;
            // A unit with no string array gives null in the same way as a name that is not found.
            return stringProdRegs == null
                ? null
                : Array.Find(stringProdRegs, productRegister => productRegister.Name == name);
        }
    }
}
