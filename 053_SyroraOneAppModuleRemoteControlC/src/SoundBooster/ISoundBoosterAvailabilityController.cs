/*
 * Declares an asynchronous check of whether the sound booster is supported.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

public interface ISoundBoosterAvailabilityController
{
    Task<bool> IsSupported();
}
