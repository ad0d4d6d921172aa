namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System.Collections.Generic;

    /// <summary>
    /// Logical memory view interface provides both, single read/write, and bulk api to access regions and control vector's contents.
    /// </summary>
    public interface ILogicalMemoryView : IEnumerable<IVariable>
    {

        /// <summary>
        /// Selects variable by path. Throws exception if variable not found.
        /// </summary>
        /// <param name="path">path to be looked up in the collection to select the variable</param>
        /// <returns>IVariable that may be used to access value</returns>
        IVariable SelectVariable(string path);


        /// <summary>
        /// Try to selects variable by path.
        /// </summary>
        /// <param name="path">path to be looked up in the collection to select the variable</param>
        /// <param name="variable">IVariable that may be used to access value. Null if not found.</param>
        /// <returns>true if found</returns>
        bool TrySelectVariable(string path, out IVariable variable);
    }
}
