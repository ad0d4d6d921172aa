/*
 * Abstracts an asynchronous check that reports whether a connection is available.
 */
using System.Threading.Tasks;

namespace Syrora.MpConfig.PackageUpdates;

public interface IConnectionChecker
{
    Task<bool> HasConnection();
}
