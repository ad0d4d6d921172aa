/*
 * Picks an ICPDeviceFactory for a given enumerated device.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface ICPDeviceFactoryProvider
{
    ICPDeviceFactory Create(IEnumeratedDeviceWrapper enumeratedDeviceWrapper);
}
