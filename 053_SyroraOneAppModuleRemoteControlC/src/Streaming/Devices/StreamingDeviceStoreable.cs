using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

/// <summary>
/// The saved streaming device names.
/// </summary>
public sealed record StreamingDeviceStoreable(Guid Id, List<StreamingDeviceDto> StreamingDevices) : IStoreable;
