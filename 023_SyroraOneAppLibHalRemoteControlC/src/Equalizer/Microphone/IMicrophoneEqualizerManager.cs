/*
 * Exposes microphone equalizer band gains as a stream and a snapshot, with a setter that returns a
 * bool.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;

public interface IMicrophoneEqualizerManager
{
    IObservable<BandGains> BandsStream { get; }
    BandGains CurrentBands { get; }
    Task<bool> SetBandsAsync(BandGains bandGains);
    bool IsSupported();
}
