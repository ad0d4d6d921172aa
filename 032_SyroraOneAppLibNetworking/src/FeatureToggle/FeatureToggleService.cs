/*
 * Answers feature-flag questions from remote capability data and falls back to local values.
 * Construction wraps the capability fetch in an async lazy value and schedules its start on the
 * task pool, so the request can already be under way when the first flag is asked. Every public
 * query awaits that same lazy value through GetFeatureFlagAsync, which looks up one string key in
 * the remote FeatureFlags dictionary.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using System.Reactive.Concurrency;

namespace Syrora.OneApp.Lib.Networking.FeatureToggle;

public sealed class FeatureToggleService : IFeatureToggleService
{
    private readonly ILocalFeatureToggles _fallbackFeatureToggles;
    private readonly ICapabilityClient<OneAppCapabilityDto> _oneAppCapabilityClient;
    private readonly AsyncLazy<CapabilityRetrieved<OneAppCapabilityDto>?> _capabilityLazy;
    private readonly IAppLogger<FeatureToggleService> _logger;

    public FeatureToggleService(ILocalFeatureToggles localFeatureToggles, ICapabilityClient<OneAppCapabilityDto> oneAppCapabilityClient, IAppLogger<FeatureToggleService> logger)
    {
        _fallbackFeatureToggles = localFeatureToggles;
        _oneAppCapabilityClient = oneAppCapabilityClient;
        _logger = logger;
        _capabilityLazy = new AsyncLazy<CapabilityRetrieved<OneAppCapabilityDto>?>(Initialize);

        // This runs in the background so the constructor returns without waiting on the network;
        // the returned disposable is discarded.
        _ = TaskPoolScheduler.Default.Schedule(() => { _capabilityLazy.Init(); });
    }

    /// <summary>
    /// Each query pairs a remote key literal with a local fallback. The fallback property is read
    /// when the query is called, before the capability is awaited.
    /// </summary>
    public Task<bool> IsSoundBoosterFeatureEnabled()
    {
        return GetFeatureFlagAsync("SoundBoosterEnabled", _fallbackFeatureToggles.IsSoundBoosterEnabled);
    }

    public Task<bool> IsMultipleTvaFeatureEnabled()
    {
        return GetFeatureFlagAsync("MultipleTvaEnabled", _fallbackFeatureToggles.IsMultipleTvaEnabled);
    }

    public Task<bool> IsNotificationsFeatureEnabled()
    {
        return GetFeatureFlagAsync("NotificationsEnabled", _fallbackFeatureToggles.IsNotificationsEnabled);
    }

    public Task<bool> IsConsumerSupportEnabled()
    {
        return GetFeatureFlagAsync("ConsumerSupportEnabled", _fallbackFeatureToggles.IsConsumerSupportEnabled);
    }

    public Task<bool> IsClearBluetoothCacheAndroid13Enabled()
    {
        return GetFeatureFlagAsync("ClearBluetoothCacheAndroid13Enabled", _fallbackFeatureToggles.IsClearBluetoothCacheAndroid13Enabled);
    }

    public Task<bool> IsWfuEnabled()
    {
        return GetFeatureFlagAsync("WfuEnabled", _fallbackFeatureToggles.IsWfuEnabled);
    }

    public Task<bool> IsAutomaticRedirectionToTroubleshootingEnabled()
    {
        // The remote key and the local property have different names, so renaming one does not
        // rename the other.
        return GetFeatureFlagAsync("AutomaticRedirectionToTroubleshootingEnabled", _fallbackFeatureToggles.IsRedirectionToTroubleshootingEnabled);
    }

    public Task<bool> IsAuracastEnabled()
    {
        return GetFeatureFlagAsync("AuracastEnabled", _fallbackFeatureToggles.IsAuracastEnabled);
    }

    private async Task<bool> GetFeatureFlagAsync(string featureName, bool fallbackValue)
    {
        // The remote value wins whenever the capability data, its FeatureFlags dictionary and the
        // key all exist, even when that value is false. For example, WfuEnabled set to false makes
        // IsWfuEnabled return false whatever the local toggle says, while a missing
        // AuracastEnabled key returns the local value.
        CapabilityRetrieved<OneAppCapabilityDto>? capability = await _capabilityLazy;
        if (capability != null
            && capability.CapabilityDto.FeatureFlags != null
            && capability.CapabilityDto.FeatureFlags.TryGetValue(featureName, out bool flag))
        {
            _logger.Debug("Feature toggle for {featureName} is set to {flag}.", featureName, flag);
            return flag;
        }

        _logger.Debug("Feature toggle for {featureName} is set to fallback value: {fallbackValue}.", featureName, fallbackValue);
        return fallbackValue;
    }

    private async Task<CapabilityRetrieved<OneAppCapabilityDto>?> Initialize()
    {
        CapabilityResult capabilityResult = await _oneAppCapabilityClient.GetCapabilityData();
        // Any other result, such as no internet or an unavailable service, becomes null, which
        // makes every flag use its fallback.
        if (capabilityResult is CapabilityRetrieved<OneAppCapabilityDto> retrievedCapabilityResult)
        {
            return retrievedCapabilityResult;
        }

        return null;
    }
}
