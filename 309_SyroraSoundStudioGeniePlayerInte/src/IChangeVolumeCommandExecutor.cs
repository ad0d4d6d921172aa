/*
 * Acts on a volume parsed from a Genie message.
 */
namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    public interface IChangeVolumeCommandExecutor
    {
        void ExecuteVolumeChanged(int volume);
    }
}
