/*
 * Exposes whether the legacy version tracking reports a first-ever launch.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Migration.Version {
    public interface ILegacyVersionTracking
    {
        bool IsFirstLaunchEver { get; }
    }
}
