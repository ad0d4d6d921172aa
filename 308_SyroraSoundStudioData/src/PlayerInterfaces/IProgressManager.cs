/*
 * Receives playback progress updates and a notice when playback finishes.
 */
namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    public interface IProgressManager
    {
        void PlaybackFinished();
        void UpdateProgress(double current, double length, bool isPlaying);
    }
}
