/*
 * Gives access to the two executors that received Genie commands are dispatched to.
 */
namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    public interface ISoundStudioCommandExecutorAccess
    {
        IChangeVolumeCommandExecutor VolumeChangedExecutor { get; }

        IChangePlayerStateCommandExecutor PlayerStateChangedExecutor { get; }
    }
}
