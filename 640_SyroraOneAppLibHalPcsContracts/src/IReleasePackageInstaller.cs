using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Pcs.Contracts;

/// <summary>
/// Makes sure the release package an instrument needs is installed (downloaded from PCS when missing).
/// </summary>
public interface IReleasePackageInstaller
{
    Task<bool> EnsureReleasePackageInstalled(IHearingInstrument hearingInstrument);
}
