/*
 * A service with its UUID and its characteristics, which may be null.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Entities;

public interface ICBService
{
    string Uuid { get; }
    string Description { get; }
    IEnumerable<ICBCharacterteristic>? Characteristics { get; }
}
