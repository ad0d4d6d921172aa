/*
 * Reads and writes microphone equaliser band gains as integer arrays asynchronously; a read may
 * yield null.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equaliser.Microphone;

public interface IMicrophoneBandGainsManager
{
    Task<bool> SetBandGainsAsync(int[] bandGains);
    Task<int[]?> GetBandGainsAsync();
    bool IsSupported();
}
