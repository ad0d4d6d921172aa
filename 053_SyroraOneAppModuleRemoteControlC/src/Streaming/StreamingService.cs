/*
 * Forwards streaming device selection to a device manager and stores user-chosen device names
 * keyed by MAC address. Every name lives in one repository record under a fixed Guid, so a save
 * reads that record, renames or appends one entry, then writes the whole list back.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;
using StreamingDevice = Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.StreamingDevice;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

internal sealed class StreamingService : IStreamingService
{
    private readonly IStreamingDevicesManager _streamingDevicesManager;
    private readonly IRepository<StreamingDeviceStoreable> _repository;

    public StreamingService(IStreamingDevicesManager streamingDevicesManager, IRepository<StreamingDeviceStoreable> repository)
    {
        _streamingDevicesManager = streamingDevicesManager;
        _repository = repository;
        // This fixed Guid keys the single record holding all saved names, so every save targets
        // the same entry.
        StreamingDeviceId = new Guid("c2194b01-3861-4ea2-a6a9-8939fb73f623");
    }

    private Guid StreamingDeviceId { get; }

    public Task SelectStreamingDeviceAsync(StreamingDevice device)
    {
        // The MAC address is passed as raw bytes along with both handles.
        return _streamingDevicesManager.SelectStreamingDeviceAsync(device.LeftHiHandle, device.RightHiHandle,
            device.MacAddress.GetAddressBytes());
    }

    public async Task SaveDeviceNameAsync(string name, string macAddress)
    {
        var streamingDeviceStoreable = await _repository.GetAsync(StreamingDeviceId);
        // With no stored record yet, saving starts from an empty list.
        var streamingDevices = streamingDeviceStoreable?.StreamingDevices ?? new List<StreamingDeviceDto>();

        var dto = new StreamingDeviceDto(name, macAddress);

        // A device already stored under the same MAC keeps its entry and only has its name
        // replaced.
        var existingStreamingDevice = streamingDevices.Find(z => z.MacAddress == dto.MacAddress);

        if (existingStreamingDevice != null)
        {
            existingStreamingDevice.Name = name;
        }
        else
        {
            streamingDevices.Add(dto);
        }

        // The full list is written back as one record.
        await _repository.PutAsync(new StreamingDeviceStoreable(StreamingDeviceId, streamingDevices));
    }
}
