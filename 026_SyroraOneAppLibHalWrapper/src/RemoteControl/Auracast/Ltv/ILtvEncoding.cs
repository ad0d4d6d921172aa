/*
 * Converts an AuracastSource to and from its byte[] form through Encode and Decode.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public interface ILtvEncoding
{
    AuracastSource Decode(byte[] encoded);

    byte[] Encode(AuracastSource source);
}
