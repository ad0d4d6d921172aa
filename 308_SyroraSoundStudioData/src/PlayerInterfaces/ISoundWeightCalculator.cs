using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.Data.PlayerInterfaces
{
    /// <summary>
    /// Both overloads return one weight per output channel, 112 in total.
    /// </summary>
    public interface ISoundWeightCalculator
    {
        /// <summary>
        /// Calculates the = weights for a sound at a given position.
        /// </summary>
        /// <returns>Array of 112 weights.</returns>
        float[] CalculateWeights(IObservableSceneSound model, double volumeScale);

        /// <summary>
        /// Calculates the weights for a sound at a given position.
        /// </summary>
        /// <returns>Array of 112 weights.</returns>
        float[] CalculateWeights(PolarHCPCoordinates2D position, bool isBackground, double volume);
    }
}
