/*
 * Binds one device and one characteristic into an IDataTransferStrategy.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IDataTransferStrategyFactory
{
    IDataTransferStrategy Create(IBleDeviceWrapper device, ICharacteristicWrapper characteristic);
}
