using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

/// <summary>
/// Handles the sound booster toolbox button.
/// </summary>
public interface ISoundBoosterToolboxHandler
{
    Task StartAsync();
}
