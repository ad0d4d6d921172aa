/*
 * Length counts the type byte plus the value, as the wire length byte.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

[Open]
public record LtvItem(AuracastLtvTypes Key, byte[] Value)
{
    public byte Length => (byte)(Value.Length + 1);
};
