/*
 * Backs the streaming devices sheet: it shows the device list the tracker publishes, keeps a
 * loading flag until the first list arrives, and tracks whether both instruments are activated.
 * Selecting a device asks the manager to switch the stream and changes nothing locally, so the
 * selected mark moves only when the tracker publishes a new state. The edit, single-device info
 * and learn-more commands each open another page on the shared bottom sheet flow, and the edit
 * page gets the tapped device as its parameter. Both subscriptions are tied to the base view
 * model's Subscriptions.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using IStreamingDevicesManager = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices.IStreamingDevicesManager;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

/// <summary>
/// The streaming devices sheet: the devices bonded to the hearing aids (one entry per device, with its handle on
/// each aid), the one the aids stream from, and choosing another.
/// </summary>
public sealed class StreamingDevicesViewModel : OneAppViewModel
{
    private readonly IStreamingDevicesManager _streamingDevicesManager;

    public StreamingDevicesViewModel(IStreamingDevicesManager streamingDevicesManager, IStreamingDevicesTracker streamingDevicesTracker,
        ISessionStateTracker sessionStateTracker, BottomSheetFlow flow)
    {
        _streamingDevicesManager = streamingDevicesManager;
        SelectStreamingDeviceCommand = ReactiveCommand.CreateFromTask<StreamingDevice>(SelectAsync);
        // Same command instance as SelectStreamingDeviceCommand, so both bindings run SelectAsync.
        SelectDeviceCommand = SelectStreamingDeviceCommand;
        // Opens the manage page with the tapped device passed as its input parameter.
        EditDeviceCommand = ReactiveCommand.CreateFromTask<StreamingDevice>(flow.OpenAsync<ManageDeviceViewModel, StreamingDevice>);
        SingleDeviceInfoCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<SingleDeviceInfoViewModel>);
        LearnMoreCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<StreamingDevicesInstructionViewModel>);

        streamingDevicesTracker.StreamingDevicesChangedObservable
            .Subscribe(state =>
            {
                StreamingDevices = state.Devices;
                // Cleared on the first published state, even an empty one, so the spinner shows
                // only until the tracker's first list.
                IsLoading = false;
            })
            .DisposeWith(Subscriptions);
        // A null session reads as not activated because of the == true comparison.
        sessionStateTracker
            .Subscribe(session => BothInstrumentsActivated = session?.BothInstrumentsActivated() == true)
            .DisposeWith(Subscriptions);
    }

    /// <summary>
    /// Starts empty so bindings see a list, not null, before the first state arrives.
    /// </summary>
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

    private Task SelectAsync(StreamingDevice device)
    {
        // A null parameter or a tap on the device already selected sends nothing to the
        // instruments.
        if (device == null || device.IsSelected)
        {
            return Task.CompletedTask;
        }

        // Either handle may be NoHandle (-1) when only one aid knows the device.
        return _streamingDevicesManager.SelectStreamingDeviceAsync(device.LeftHiHandle, device.RightHiHandle, device.MacAddress.GetAddressBytes());
    }
}
