/*
 * Exposes one asynchronous boolean check for each named feature, eight in all, so callers await
 * each toggle through its own method.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.Contracts;

public interface IFeatureToggleService
{
    Task<bool> IsSoundBoosterFeatureEnabled();

    Task<bool> IsMultipleTvaFeatureEnabled();

    Task<bool> IsNotificationsFeatureEnabled();

    Task<bool> IsConsumerSupportEnabled();

    Task<bool> IsClearBluetoothCacheAndroid13Enabled();

    Task<bool> IsWfuEnabled();

    Task<bool> IsAutomaticRedirectionToTroubleshootingEnabled();
    
    Task<bool> IsAuracastEnabled();
}
