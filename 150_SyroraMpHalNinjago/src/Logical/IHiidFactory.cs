using System;
using System.Collections.Generic;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.Ninjago.Logical
{
    /// <summary>Hiid data factory.</summary>
    public interface IHiidFactory
    {
        /// <summary>Creates a HIID memory map container for the given HIID version.</summary>
        /// <param name="version">The HIID memory map version.</param>
        /// <param name="esPlatformTargetUid">
        /// Optional ES platform target UID to use when filtering or adapting the returned
        /// memory map container. Use <c>-1</c> to indicate no specific target.
        /// </param>
        /// <returns>
        /// An <see cref="IMemoryMapContainer"/> populated for the specified HIID version and
        /// target, or a suitable default if no matching HIID is found.
        /// </returns>
        IMemoryMapContainer CreateHiidMemoryMapContainer(Version version, int esPlatformTargetUid = -1);

        /// <summary>Gets the names of the HIID entries supported for diet builds (memory map entry names).</summary>
        /// <param name="version">The HIID memory map version.</param>
        /// <returns>A set of valid entry names used to filter data.</returns>
        IEnumerable<string> GetHiidDietEntries(Version version);

        /// <summary>Checks whether the given HIID version is supported and returns the version for the compatible version if found.</summary>
        /// <param name="version">The HIID version to check for compatibility.</param>
        /// <param name="compatibleHiidVersion">The matching compatible HIID version (if any).</param>
        /// <returns>True if there is a match, false otherwise.</returns>
        bool IsCompatible(Version version, out Version compatibleHiidVersion);
    }
}
