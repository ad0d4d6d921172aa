/*
 * Gives release-package data in three shapes: the full portfolio and hardware values as XML, the
 * package configuration as JSON, and artifacts as streams.
 */
namespace Syrora.MpConfig.Core
{
    using System.IO;
    using System.Text.Json;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    public interface IPcsReleasePackageProvider
    {
        Task<XElement> GetFullPortfolioDocument();
        Task<XElement> GetHardwareValuesDocument();
        /// <summary>
        /// Name and version identify the package, the same pair PackageExists takes, and the
        /// document id picks the artifact.
        /// </summary>
        Task<Stream> GetArtifactFromReleasePackageAsync(
            string packageName,
            System.Version packageVersion,
            string documentId);
        Task<JsonElement> GetReleasePackageConfiguration();
        Task<bool> PackageExists(string packageName, System.Version packageVersion);
    }
}
