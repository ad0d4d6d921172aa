using System.IO;
using System.Threading.Tasks;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Interface to get branding restrictions from PCS.
/// </summary>
public interface IPcsBrandingRestrictionsProvider
{
    /// <summary>
    /// Gets the branding restrictions of a package from PCS.
    /// </summary>
    /// <param name="documentId">The document id of the branding restrictions artifact including version.</param>
    /// <returns>Stream containing the branding restrictions data.</returns>
    Task<Stream> GetBrandingRestrictionsArtifactAsync(string documentId);

    /// <summary>
    /// Checks if a package exists.
    /// </summary>
    /// <param name="packageName">The name of the package.</param>
    /// <returns>True if the package exists. False otherwise.</returns>
    Task<bool> PackageExists(string packageName);
}
