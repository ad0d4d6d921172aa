namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Container interface to access the content of a memory map besides by path directly.
    /// </summary>
    public interface ILogicalRam
    {
        /// <summary>
        /// Gets the list of loaded scopes.
        /// </summary>
        IEnumerable<ScopeSelection> ScopeSelections { get; }

        /// <summary>
        /// Gets the container of control vector access interface.
        /// </summary>
        IEnumerable<IControlVector> ControlVectors { get; }

        /// <summary>
        /// Gets the container of runtime and buildtime region access interface.
        /// </summary>
        IEnumerable<IVariable> RegionVariables { get; }

        /// <summary>
        /// Gets the container of miscellaneous access interface.
        /// </summary>
        IEnumerable<IVariable> MiscellaneousVariables { get; }

        /// <summary>
        /// Gets the list of all access interfaces.
        /// </summary>
        IEnumerable<IVariable> Variables { get; }
    }
}
