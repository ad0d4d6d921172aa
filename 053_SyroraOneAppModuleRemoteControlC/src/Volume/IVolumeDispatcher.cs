using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Sends volume values and mute flags (left, right) of one volume source to the instruments.
/// </summary>
public interface IVolumeDispatcher
{
    Task SendValues((int? Left, int? Right)? volume, (bool? Left, bool? Right)? mute = null, VolumeSource source = VolumeSource.Main, bool muteOverride = false);
}
