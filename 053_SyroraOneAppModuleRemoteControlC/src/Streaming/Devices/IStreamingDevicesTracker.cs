/*
 * Publishes the current streaming device list each time it changes.
 */
using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

public interface IStreamingDevicesTracker
{
    IObservable<StreamingDevicesState> StreamingDevicesChangedObservable { get; }
}
