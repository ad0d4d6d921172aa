/*
 * Builds the streaming device list by combining three streams: the devices each aid knows, the
 * address each aid streams from, and the user's saved names read from the repository. Every
 * combination goes through Merge, which joins the two aids' lists into one entry per address. The
 * saved names are read once at start and again after each NotifyStreamingDeviceNameChanged, one
 * read after another in order. The result is shared among subscribers, who get the last state on
 * subscribing.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using HalStreamingDevice = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices.StreamingDevice;
using IStreamingDevicesManager = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices.IStreamingDevicesManager;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

/// <summary>
/// The streaming devices bonded to the hearing aids (one entry per device, with its handle on each aid), the one the
/// aids stream from, each under the name the user saved for its address (else its device type); the saved names are
/// read again when a name changes.
/// </summary>
internal sealed class StreamingDevicesTracker : IStreamingDevicesTracker, IStreamingDevicesNameRefreshNotifier
{
    private readonly IRepository<StreamingDeviceStoreable> _repository;
    /// <summary>
    /// Triggers a new read of the saved names; a value sent while no one is subscribed is lost, but
    /// a fresh connection rereads the names through StartWith anyway.
    /// </summary>
    private readonly Subject<Unit> _nameChanged = new();

    public StreamingDevicesTracker(IStreamingDevicesManager streamingDevicesManager, IRepository<StreamingDeviceStoreable> repository)
    {
        _repository = repository;
        // Concat runs the reads one at a time in order, so a slow earlier read cannot overwrite
        // the names from a later one.
        var names = _nameChanged.StartWith(Unit.Default)
            .Select(_ => Observable.FromAsync(ReadNamesAsync))
            .Concat();
        // Seeding with the current devices and a null selection lets CombineLatest emit as soon as
        // the first name read completes, without waiting for a device event; Replay(1) with
        // RefCount shares one upstream subscription and hands late subscribers the last state.
        StreamingDevicesChangedObservable = streamingDevicesManager.KnownDevicesStream
            .StartWith(streamingDevicesManager.CurrentStreamingDevices)
            .CombineLatest(streamingDevicesManager.SelectedDeviceStream.StartWith((HiData<byte[]>)null), names, Merge)
            .Replay(1)
            .RefCount();
    }

    public IObservable<StreamingDevicesState> StreamingDevicesChangedObservable { get; }

    public void NotifyStreamingDeviceNameChanged() => _nameChanged.OnNext(Unit.Default);

    /// <summary>
    /// Flattens the name lists of all stored records into one list.
    /// </summary>
    private async Task<IReadOnlyList<StreamingDeviceDto>> ReadNamesAsync() =>
        (await _repository.GetAsync()).SelectMany(stored => stored.StreamingDevices).ToList();

    private static StreamingDevicesState Merge(HiData<IReadOnlyList<HalStreamingDevice>> known, HiData<byte[]> selected,
        IReadOnlyList<StreamingDeviceDto> names)
    {
        // A null report yields an empty side; the left aid's devices come first, so a group's
        // first entry, which supplies the fallback name, is the left one when both aids know the
        // device.
        var all = (known?.Left ?? Array.Empty<HalStreamingDevice>()).Concat(known?.Right ?? Array.Empty<HalStreamingDevice>());
        // The left aid's selection wins; the right one is used only when the left is null.
        var selectedAddress = selected?.Left ?? selected?.Right;
        // Example: left knows A with handle 3, right knows A with handle 5 and B with handle 2;
        // the result is A (3, 5) then B (NoHandle, 2), in order of first appearance. A saved name
        // matches when its string equals the address's ToString form, uppercase hex without
        // separators, and the first match wins; IsLeSupported is always false here.
        return new StreamingDevicesState(all
            .GroupBy(device => device.Address)
            .Select(group => new StreamingDevice(
                names.FirstOrDefault(name => name.MacAddress == group.Key.ToString())?.Name ?? group.First().DeviceType.ToString(),
                group.Key,
                group.FirstOrDefault(d => d.Side == Side.Left)?.DeviceHandle ?? StreamingDevice.NoHandle,
                group.FirstOrDefault(d => d.Side == Side.Right)?.DeviceHandle ?? StreamingDevice.NoHandle,
                selectedAddress != null && group.Key.Equals(new PhysicalAddress(selectedAddress)),
                false))
            .ToList());
    }
}
