/*
 * A snapshot of a characteristic: its UUIDs, a raw Value that may be null, that value as UTF-8
 * text with a logger, and a notification state that may be unknown.
 */
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.Entities;

public interface ICBCharacterteristic
{
    string Uuid { get; }
    string ServiceUuid { get; }
    byte[]? Value { get; }
    string GetValueAsUTF8String(ILogger logger);
    bool? IsNotifying { get; }
    string Description { get; }
}
