/*
 * Asynchronous check that reports as a boolean whether a connection exists.
 */
namespace Syrora.MpConfig.PackageUpdates
{
    public interface IConnectionChecker
    {
        Task<bool> HasConnection();
    }
}
