namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Ram memory view interface. Exposes meta data and provides functionality to copy values to the memory map's model.
    /// Is typically created from RamImage objects.
    /// </summary>
    public interface IRamMemoryView : ILogicalMemoryView
    {
        /// <summary>
        /// Gets the list of scopes that are referenced in the ram image.
        /// </summary>
        IEnumerable<ScopeSelection> ScopeSelections { get; }

        /// <summary>
        /// Gets the cycle name that is defined within the ram image.
        /// </summary>
        string CycleName { get; }

        /// <summary>
        /// Gets the numeric cycle selector value that is defined within the ram image.
        /// </summary>
        double? CycleSelectorValue { get; }

        /// <summary>
        /// Copies all variables to the memory map container they are part of.
        /// </summary>
        /// <returns>Returns a collection of variables iterator.</returns>
        IEnumerable<IVariable> ToRam();

        /// <summary>
        /// Copies all variables to the specified memory map container.
        /// </summary>
        /// <param name="destination">The destination container.</param>
        /// <returns>Returns a collection of variables iterator.</returns>
        IEnumerable<IVariable> ToRam(IMemoryMapContainer destination);
    }
}
