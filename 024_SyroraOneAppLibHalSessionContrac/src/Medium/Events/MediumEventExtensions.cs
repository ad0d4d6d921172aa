/*
 * Reads typed flags out of a MediumEvent's string properties.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.Medium.Events;

public static class MediumEventExtensions
{
    private const string SupportsLeAudioKey = "SupportsLeAudio";
    
    public static bool MediumSupportsLeAudio(this MediumEvent mediumEvent)
    {
        // If the key is missing, the out value stays null.
        mediumEvent.MediumProperties.TryGetValue(SupportsLeAudioKey, out var supportsLeAudioValue);
        // bool.TryParse fails on null or non-boolean text, so those cases give false.
        return bool.TryParse(supportsLeAudioValue, out var supportsLeAudio) && supportsLeAudio;
    }
}
