/*
 * Fetches an Fsvm artifact stream by document id and checks whether a named package exists.
 */
namespace Syrora.MpConfig.Core
{
    using System.IO;
    using System.Threading.Tasks;

    public interface IPcsFsvmProvider
    {
        Task<Stream> GetFsvmArtifactAsync(string documentId);
        Task<bool> PackageExists(string packageName);
    }
}
