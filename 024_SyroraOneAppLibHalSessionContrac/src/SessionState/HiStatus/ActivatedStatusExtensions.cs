using System;
using System.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

/// <summary>
/// Extensions for <see cref="ActivatedStatus"/>.
/// </summary>
public static class ActivatedStatusExtensions
{
    /// <summary>
    /// Gets the service with a given name from the <see cref="ActivatedStatus"/>.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="serviceName"></param>
    /// <returns>The service with a given name. Null if status is null or service doesn't exist.</returns>
    public static UtlService? GetService(this ActivatedStatus? status, string serviceName)
    {
        // Name alone is matched and the first hit wins, so if two versions of one service are
        // listed, the earlier one is returned.
        return status?.CompatibleServices?.FirstOrDefault(s => s.Name == serviceName);
    }

    /// <summary>
    /// Determines if the service with the given name is supported by the status.<br />
    /// If device hasn't returned compatible contracts, function returns true by default.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="serviceName"></param>
    /// <returns>True if the status contains the given service or CompatibleServices is null.</returns>
    public static bool SupportsService(this ActivatedStatus? status, string serviceName)
    {
        // Any listed version of the service counts; use the overload with a minimum version to
        // require newer commands.
        return IsServiceSupported(status, x => x.GetService(serviceName) is not null);
    }

    /// <summary>
    /// Determines if the service with the given name and minimal version is supported by the status.<br />
    /// If device hasn't returned compatible contracts, function returns true by default.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="serviceName"></param>
    /// <param name="minimumVersion"></param>
    /// <returns>
    /// True if the status contains the given service with at least minimum version
    /// or CompatibleServices is null.</returns>
    public static bool SupportsService(this ActivatedStatus? status, string serviceName, Version minimumVersion)
    {
        // The lifted comparison is false when the service is missing, because its version is then
        // null. Version compares major, then minor, so 2.0 meets a minimum of 1.2.
        return IsServiceSupported(
            status,
            s => s.GetService(serviceName)?.Version >= minimumVersion);
    }

    /// <summary>
    /// A null status is never supported. A status whose CompatibleServices is null counts as
    /// supporting every service, so the predicate runs only when a list is present. An empty list
    /// makes every lookup fail.
    /// </summary>
    private static bool IsServiceSupported(this ActivatedStatus? status, Func<ActivatedStatus, bool> statusPredicate)
    {
        return status is { CompatibleServices: null } || status is not null && statusPredicate(status);
    }
}
