/*
 * A discovered BLE service: its UUID and its characteristics.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IServiceWrapper
{
    IEnumerable<ICharacteristicWrapper> Characteristics { get; }    
    string Uuid { get; }
}
