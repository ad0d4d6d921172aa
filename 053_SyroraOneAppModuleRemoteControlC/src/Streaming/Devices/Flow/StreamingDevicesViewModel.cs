using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using HalStreamingDevice = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices.StreamingDevice;
using IStreamingDevicesManager = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices.IStreamingDevicesManager;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

/// <summary>
/// The streaming devices sheet: the devices bonded to the hearing aids (one entry per device, with its handle on
/// each aid), the one the aids stream from, and choosing another.
/// </summary>
public sealed class StreamingDevicesViewModel : OneAppViewModel
{
    private readonly IStreamingDevicesManager _streamingDevicesManager;

    public StreamingDevicesViewModel(IStreamingDevicesManager streamingDevicesManager, ISessionStateTracker sessionStateTracker,
        BottomSheetFlow flow)
    {
        _streamingDevicesManager = streamingDevicesManager;
        SelectStreamingDeviceCommand = ReactiveCommand.CreateFromTask<StreamingDevice>(SelectAsync);
        SelectDeviceCommand = SelectStreamingDeviceCommand;
        EditDeviceCommand = ReactiveCommand.CreateFromTask<StreamingDevice>(flow.OpenAsync<ManageDeviceViewModel, StreamingDevice>);
        SingleDeviceInfoCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<SingleDeviceInfoViewModel>);
        LearnMoreCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<StreamingDevicesInstructionViewModel>);

        streamingDevicesManager.KnownDevicesStream
            .StartWith(streamingDevicesManager.CurrentStreamingDevices)
            .CombineLatest(streamingDevicesManager.SelectedDeviceStream.StartWith((HiData<byte[]>)null), Merge)
            .Subscribe(devices =>
            {
                StreamingDevices = devices;
                IsLoading = false;
            })
            .DisposeWith(Subscriptions);
        sessionStateTracker
            .Subscribe(session => BothInstrumentsActivated = session?.BothInstrumentsActivated() == true)
            .DisposeWith(Subscriptions);
    }

    [Reactive]
    public IReadOnlyList<StreamingDevice> StreamingDevices { get; private set; } = new List<StreamingDevice>();

    [Reactive]
    public bool IsLoading { get; private set; } = true;

    [Reactive]
    public bool BothInstrumentsActivated { get; private set; }

    public ICommand SelectStreamingDeviceCommand { get; }

    public ICommand SelectDeviceCommand { get; }

    public ICommand EditDeviceCommand { get; }

    public ICommand SingleDeviceInfoCommand { get; }

    public ICommand LearnMoreCommand { get; }

    private static IReadOnlyList<StreamingDevice> Merge(HiData<IReadOnlyList<HalStreamingDevice>> known, HiData<byte[]> selected)
    {
        var all = (known?.Left ?? Array.Empty<HalStreamingDevice>()).Concat(known?.Right ?? Array.Empty<HalStreamingDevice>());
        var selectedAddress = selected?.Left ?? selected?.Right;
        return all
            .GroupBy(device => device.Address)
            .Select(group => new StreamingDevice(
                group.First().DeviceType.ToString(),
                group.Key,
                group.FirstOrDefault(d => d.Side == Side.Left)?.DeviceHandle ?? StreamingDevice.NoHandle,
                group.FirstOrDefault(d => d.Side == Side.Right)?.DeviceHandle ?? StreamingDevice.NoHandle,
                selectedAddress != null && group.Key.Equals(new PhysicalAddress(selectedAddress)),
                false))
            .ToList();
    }

    private Task SelectAsync(StreamingDevice device)
    {
        if (device == null || device.IsSelected)
        {
            return Task.CompletedTask;
        }

        return _streamingDevicesManager.SelectStreamingDeviceAsync(device.LeftHiHandle, device.RightHiHandle, device.MacAddress.GetAddressBytes());
    }
}
