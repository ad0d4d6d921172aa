/*
 * Computes a smoothing value from a time and a duration.
 */
namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    public interface IVolumeSmoothingProvider
    {
        double CalculateSmoothing(double time, double duration);
    }
}
