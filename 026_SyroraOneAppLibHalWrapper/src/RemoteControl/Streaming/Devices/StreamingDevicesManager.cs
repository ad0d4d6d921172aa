/*
 * Keeps two replayed reactive views of streaming devices for the left and right sides: the known
 * device lists and the selected device address. Refresh runs a get-devices command and then a
 * get-last-device command, pushing each result into a subject. Select and remove commands push
 * updates only when the command succeeds. Both streams connect during construction, so the latest
 * value is held for subscribers that arrive later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices;

internal sealed class StreamingDevicesManager : IStreamingDevicesManager, IRefreshStreamingDevicesManager
{
    /// <summary>
    /// Each subject only feeds the pipelines built in the constructor. Nothing outside this class
    /// pushes into them.
    /// </summary>
    private readonly Subject<HiData<IReadOnlyList<StreamingDevice>>> _refreshListTrigger = new();
    private readonly Subject<SelectedDeviceUpdateEvent> _refreshSelectedTrigger = new();
    private readonly Subject<RemovedDeviceEvent> _removeSelectedTrigger = new();
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IHiCommandExecutor _commandExecutor;

    public StreamingDevicesManager(
        IHiEventNotifier hiEventNotifier, 
        ISessionStateTracker sessionStateTracker,
        IHiCommandExecutor commandExecutor,
        IAppLogger<StreamingDevicesManager> logger)
    {
        _sessionStateTracker = sessionStateTracker;
        _commandExecutor = commandExecutor;
        
        // A refresh becomes a function that ignores the current state and returns the freshly read
        // lists in its place.
        var refreshList = _refreshListTrigger
            .Select(devices => new Func<HiData<IReadOnlyList<StreamingDevice>>, HiData<IReadOnlyList<StreamingDevice>>>(_ => devices));

        // A removal becomes a function of the current state, so it always edits whatever the lists
        // are at the moment it arrives.
        var delete = _removeSelectedTrigger
            .Select(removedDevice => new Func<HiData<IReadOnlyList<StreamingDevice>>, HiData<IReadOnlyList<StreamingDevice>>>(
                current => GetUpdatedCurrentDevicesList(current, removedDevice)));

        // Known devices are folded from two kinds of update functions: a refresh replaces the
        // whole state, a delete edits the current one. The seed gives both sides empty lists.
        // Replay(1) with AutoConnect(0) subscribes at once (as the streaming state manager does),
        // so the lists read when an aid activates are kept for CurrentStreamingDevices and late
        // subscribers (the streaming devices sheet opens later).
        KnownDevicesStream = refreshList
            .Merge(delete)
            .Scan(new HiData<IReadOnlyList<StreamingDevice>>(new List<StreamingDevice>(), new List<StreamingDevice>()),
                (state, update) => update(state))
            .Do(devices =>
            {
                // This side effect runs for each folded value, which keeps the property in step
                // with the stream. AutoConnect(0) starts this even when nothing subscribes.
                CurrentStreamingDevices = devices;
            })
            .Do(devices => logger.Debug("Current devices list changed to: {@devices}", [devices]))
            .Replay(1)
            .AutoConnect(0);

        // Selection changes reported by the device notifier are merged with local triggers, so
        // both paths update the same state.
        var selectedDeviceUpdates = hiEventNotifier
            .OfType<StreamingDeviceEvent>()
            .Select(x => new SelectedDeviceUpdateEvent(x.Side, x.MacAddress));

        // The fold starts with null for both sides. DistinctUntilChanged compares the byte arrays
        // by reference, so the same bytes in a new array still count as a change.
        SelectedDeviceStream = _refreshSelectedTrigger
            .Merge(selectedDeviceUpdates)
            .Scan(new HiData<byte[]>(null, null), UpdateDeviceState)
            .DistinctUntilChanged()
            .Do(device => logger.Debug("Selected device changed to: {@device}", [device]))
            .Replay(1)
            .AutoConnect(0);
    }

    public IObservable<HiData<byte[]>> SelectedDeviceStream { get; }
    public IObservable<HiData<IReadOnlyList<StreamingDevice>>> KnownDevicesStream { get; }

    /// <summary>
    /// Holds empty lists for both sides until the first folded value replaces them.
    /// </summary>
    public HiData<IReadOnlyList<StreamingDevice>> CurrentStreamingDevices { get; private set; } = new(
        Enumerable.Empty<StreamingDevice>().ToList(),
        new List<StreamingDevice>());
    
    /// <summary>
    /// Copies the chosen side and drops every entry matching both the handle and the MAC of the
    /// first entry with that handle. Example: Left holds handles 3 and 5, and handle 3 is removed
    /// on Left; Left becomes [5] and Right is untouched. If no entry has the handle, the side is
    /// returned as an unchanged copy.
    /// </summary>
    private HiData<IReadOnlyList<StreamingDevice>> GetUpdatedCurrentDevicesList(HiData<IReadOnlyList<StreamingDevice>> current, RemovedDeviceEvent removedDevice)
    {
        var updatedSideList = removedDevice.Side == Side.Left
            ? current.Left.ToList()
            : current.Right.ToList();

        var deviceToRemove = updatedSideList.FirstOrDefault(d => d.DeviceHandle == removedDevice.DeviceHandle);
        if (deviceToRemove != null)
        {
            updatedSideList.RemoveAll(d => d.DeviceHandle == deviceToRemove.DeviceHandle && d.MacAddress == deviceToRemove.MacAddress);
        }
        
        return removedDevice.Side == Side.Left
            ? current with { Left = updatedSideList }
            : current with { Right = updatedSideList };
    }

    /// <summary>
    /// On success, the same MAC is offered for both sides. TriggerDeviceStateUpdate then applies it
    /// only to sides whose connection is activated.
    /// </summary>
    public async Task SelectStreamingDeviceAsync(int leftHandle, int rightHandle, byte[] macAddress)
    {
        var parameter = new SelectStreamingDeviceCommandParameter(leftHandle, rightHandle, macAddress);

        var result = await _commandExecutor.ExecuteAsync<ISelectStreamingDeviceCommand, SelectStreamingDeviceCommandParameter>(parameter);

        if (result.ResultType == ResultType.Success)
        {
            TriggerDeviceStateUpdate(macAddress, macAddress);
        }
    }

    /// <summary>
    /// The list is read before the selection, so both reads finish in that order before the method
    /// completes.
    /// </summary>
    public async Task Refresh()
    {
        await RefreshList();
        await RefreshSelected();
    }

    /// <summary>
    /// ResultType is not checked here. A null result yields empty arrays, which replace the known
    /// lists.
    /// </summary>
    private async Task RefreshList()
    {
        var getStreamingDevicesCommandResult = 
            await _commandExecutor.ExecuteAsync<IGetStreamingDevicesCommand, Unit, HiData<IReadOnlyList<StreamingDevice>>>(Unit.Default);

        _refreshListTrigger.OnNext(new HiData<IReadOnlyList<StreamingDevice>>(
            getStreamingDevicesCommandResult.Result?.Left ?? Array.Empty<StreamingDevice>(),
            getStreamingDevicesCommandResult.Result?.Right ?? Array.Empty<StreamingDevice>()));
    }

    /// <summary>
    /// On a failed read, the current selection is left as it was.
    /// </summary>
    private async Task RefreshSelected()
    {
        var getLastStreamingDeviceCommandResult = 
            await _commandExecutor.ExecuteAsync<IGetLastStreamingDeviceCommand, Unit, HiData<byte[]>>(Unit.Default);

        if (getLastStreamingDeviceCommandResult.ResultType != ResultType.Success)
        {
            return;
        }
    
        TriggerDeviceStateUpdate(getLastStreamingDeviceCommandResult.Result?.Left, getLastStreamingDeviceCommandResult.Result?.Right);
    }
    
    /// <summary>
    /// A null MAC, or a side whose connection status is not activated, produces no event for that
    /// side.
    /// </summary>
    private void TriggerDeviceStateUpdate(byte[] left, byte[] right)
    {
        if (left != null &&
            _sessionStateTracker.CurrentState.LeftConnectionStatus.Is<ActivatedStatus>())
        {
            _refreshSelectedTrigger.OnNext(new SelectedDeviceUpdateEvent(Side.Left, left));
        }

        if (right != null &&
            _sessionStateTracker.CurrentState.RightConnectionStatus.Is<ActivatedStatus>())
        {
            _refreshSelectedTrigger.OnNext(new SelectedDeviceUpdateEvent(Side.Right, right));
        }
    }

    /// <summary>
    /// Only the side named in the event changes. Example: state (A, B) with a Right event carrying
    /// C becomes (A, C).
    /// </summary>
    private static HiData<byte[]> UpdateDeviceState(HiData<byte[]> currentState, SelectedDeviceUpdateEvent updateEvent)
    {
        return updateEvent.Side != Side.Left ? currentState with { Right = updateEvent.MacAddress } : currentState with { Left = updateEvent.MacAddress };
    }

    /// <summary>
    /// The left removal is awaited before the right one. A null handle skips that side.
    /// </summary>
    public async Task RemoveBondedStreamingDevice(int? leftHandle, int? rightHandle)
    {
       if (leftHandle is not null)
       {
           await RemoveDeviceAsync(Side.Left, leftHandle.Value);
       }
       if (rightHandle is not null)
       {
           await RemoveDeviceAsync(Side.Right, rightHandle.Value);
       }
    }
    
    /// <summary>
    /// The known lists are edited only after the command reports success.
    /// </summary>
    private async Task RemoveDeviceAsync(Side side, int deviceHandle)
    {
        var result = await _commandExecutor.ExecuteAsync<IRemoveBondedDeviceCommand, RemoveBondedDeviceCommandParameter>(
            new RemoveBondedDeviceCommandParameter(side, deviceHandle));

        if(result.ResultType == ResultType.Success)
        {
            _removeSelectedTrigger.OnNext(new RemovedDeviceEvent(side, deviceHandle));
        }
    }

    private sealed record SelectedDeviceUpdateEvent(Side Side, byte[] MacAddress);
    private sealed record RemovedDeviceEvent(Side Side, int DeviceHandle);
}
