/*
 * Asynchronously builds an ICPDeviceWrapper from a bonding manager and a medium connection.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface ICPDeviceFactory
{
    Task<ICPDeviceWrapper> CreateAsync(IBondingManager bondingManager, MediumConnection mediumConnection);
}
