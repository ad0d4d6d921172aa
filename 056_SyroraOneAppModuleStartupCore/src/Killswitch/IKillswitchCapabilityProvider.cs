/*
 * Exposes killswitch capability data as an observable stream for subscribers to follow.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Module.Startup.Core.Killswitch;

public interface IKillswitchCapabilityProvider
{
    public IObservable<KillswitchCapabilityDto> KillswitchCapability { get; }
}
