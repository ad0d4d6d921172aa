/*
 * Exposes the Hiid interface versions as one XML element, plus artifact retrieval by version and
 * document id and existence checks per version.
 */
namespace Syrora.MpConfig.Core
{
    using System.IO;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    public interface IPcsHiidProvider
    {
        Task<XElement> GetHiidInterfaceVersions();
        Task<Stream> GetHiidArtifactAsync(System.Version hiidVersion, string documentId);
        Task<bool> PackageExists(System.Version hiidVersion);
    }
}
