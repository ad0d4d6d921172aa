/*
 * Provides style-relations artifact streams by document id and an existence check that takes no
 * arguments.
 */
namespace Syrora.MpConfig.Core
{
    using System.IO;
    using System.Threading.Tasks;

    public interface IPcsStyleRelationsProvider
    {
        Task<Stream> GetStyleRelationsArtifactAsync(string documentId);
        Task<bool> PackageExists();
    }
}
