using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

/// <summary>
/// The streaming devices the instruments know now.
/// </summary>
public sealed record StreamingDevicesState(IReadOnlyList<StreamingDevice> Devices);
