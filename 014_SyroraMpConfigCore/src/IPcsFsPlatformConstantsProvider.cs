/*
 * Supplies the FsPlatform constants artifact stream for a requested version, plus an existence
 * check that takes no arguments.
 */
namespace Syrora.MpConfig.Core
{
    public interface IPcsFsPlatformConstantsProvider
    {
        System.Threading.Tasks.Task<System.IO.Stream> GetFsPlatformConstantsArtifactAsync(System.Version constantsVersion);
        System.Threading.Tasks.Task<bool> PackageExists();
    }
}
