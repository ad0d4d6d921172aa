/*
 * Player states, matched by exact name in both incoming and outgoing messages.
 */
namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    public enum SoundEngineState
    {
        Stopped,
        Playing,
        Paused,
        NotLoaded,
    }
}
