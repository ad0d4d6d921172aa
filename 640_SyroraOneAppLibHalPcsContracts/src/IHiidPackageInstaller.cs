namespace Syrora.OneApp.Lib.Hal.Pcs.Contracts;

/// <summary>
/// Downloads a newer HIID package from PCS and re-initializes the HAL with it.
/// </summary>
public interface IHiidPackageInstaller
{
    Task CheckForHiidPackageUpdates();
}
