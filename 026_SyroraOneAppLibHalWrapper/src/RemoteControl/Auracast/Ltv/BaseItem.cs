/*
 * Immutable record pairing a metadata type byte with its name and raw value.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public sealed record BaseItem(byte Type, string Name, byte[] Value);
