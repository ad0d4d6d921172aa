/*
 * Exposes streaming equalizer band gains as a stream and a snapshot, with a setter, a refresh and
 * a support check.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;

public interface IStreamingEqualizerManager
{
    IObservable<BandGains> BandsStream { get; }
    BandGains CurrentBands { get; }
    Task<bool> SetBandsAsync(BandGains bandGains);
    Task Refresh();
    bool IsSupported();
}
