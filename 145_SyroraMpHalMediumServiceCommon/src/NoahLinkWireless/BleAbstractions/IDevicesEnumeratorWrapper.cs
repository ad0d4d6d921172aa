/*
 * Lists enumerated devices asynchronously, and Clear empties the list it holds.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IDevicesEnumeratorWrapper : IDisposable
{
    void Clear();
    Task<IEnumerable<IEnumeratedDeviceWrapper>> EnumerateDevicesAsync();
}
