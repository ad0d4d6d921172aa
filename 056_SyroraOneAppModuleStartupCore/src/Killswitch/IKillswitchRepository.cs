/*
 * Stores one killswitch capability value, which can be read as possibly null, replaced, or wiped.
 */
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Module.Startup.Core.Killswitch;

public interface IKillswitchRepository
{
    Task<KillswitchCapabilityDto?> GetKillswitchAsync();
    Task SetKillswitchAsync(KillswitchCapabilityDto value);
    Task Wipe();
}
