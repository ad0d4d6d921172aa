namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Microphone;

public interface IRefreshMicrophoneEqualizerManager
{
    /// <summary>
    /// Refresh the current equalizer.
    /// Update callback:
    /// - BandValuesGains2 &lt;= GetBandGains2
    /// </summary>
    Task Refresh();
}
