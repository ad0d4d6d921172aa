/*
 * Reports the culture names that are available in the package's resources.
 */
using System.Collections.Generic;

namespace Syrora.SoundStudio.Data.Resources
{
    public interface IPackageResourceManager
    {
        IEnumerable<string> AvailableCultures { get; }
    }
}
