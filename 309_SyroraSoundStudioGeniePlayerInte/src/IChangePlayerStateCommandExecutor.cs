/*
 * Acts on a player state parsed from a Genie message.
 */
namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    public interface IChangePlayerStateCommandExecutor
    {
        void ExecutePlayerStateChanged(SoundEngineState newState);
    }
}
