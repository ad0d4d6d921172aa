namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs;

/// <summary>
/// Installs the release package an instrument reports missing.
/// </summary>
internal interface IReleasePackageRefresher
{
}
