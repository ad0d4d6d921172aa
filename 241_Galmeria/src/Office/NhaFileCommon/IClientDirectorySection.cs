using System.Collections.Generic;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Interface of ClientDirectorySection
    /// </summary>
    public interface IClientDirectorySection
    {
        /// <summary>
        /// A list of ClientDirectoryEntries.
        /// </summary>
        IList<IClientDirectoryEntry> ClientDirectoryEntries { get; }
    }
}
