/*
 * Identifies a characteristic by its UUID and by the UUID of its owning service.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface ICharacteristicWrapper : IDisposable
{
    string Uuid { get; }
    string ServiceUuid { get; }
}
