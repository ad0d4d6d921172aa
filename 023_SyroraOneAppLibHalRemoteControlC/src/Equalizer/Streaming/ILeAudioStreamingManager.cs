/*
 * Reports only whether LE Audio streaming is supported.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;

public interface ILeAudioStreamingManager
{
    bool IsSupported();
}
