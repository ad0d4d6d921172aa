using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

/// <summary>
/// The streaming devices sheet flow.
/// </summary>
public interface IStreamingDevicesFlow : ICleanableFlow
{
}
