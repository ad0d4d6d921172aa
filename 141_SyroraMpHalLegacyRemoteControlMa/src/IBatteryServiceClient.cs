/*
 * Declares reading battery info and subscribing to or unsubscribing from battery notifications,
 * each for a given session ID and port.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.MpHal.LegacyRemoteControlManager;

internal interface IBatteryServiceClient
{
    public Task<BatteryInfo> GetBatteryInfoAsync(string sessionId, string port);

    public Task SubscribeAsync(string sessionId, string port, IChipCallbacks callbacks);

    public Task UnsubscribeAsync(string sessionId, string port);
}
