/*
 * Creates the IDevicesEnumeratorWrapper used to list attached devices.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IDeviceEnumeratorFactory
{
    IDevicesEnumeratorWrapper Create();
}
