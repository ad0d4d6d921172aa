/*
 * Makes sure the release package described by a ReleasePackagePayload is installed, and reports
 * the outcome as a bool.
 */
using Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs;

internal interface IReleasePackageInstallerInternal
{
    public Task<bool> EnsureReleasePackageInstalled(ReleasePackagePayload payload);
}
