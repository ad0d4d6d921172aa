/*
 * Lists the ids of closed FTDI devices, opens one by id into a handle, closes by handle and counts
 * devices.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public interface ISafeFtd2xxNativeMethods : IDisposable
{
    string[] GetAllIdsOfClosedDevices();
    bool OpenDeviceById(string deviceId, out nint handle);
    bool CloseDevice(nint handle);
    bool GetNumberOfFtdDevices(out int numberOfDevices);
}
