using System.ComponentModel;

namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Interface representing a movement on a 2D plane with
    /// HCP's internal coordinate system.
    /// </summary>
    public interface IMovement : INotifyPropertyChanged
    {
        /// <summary>
        /// Speed of movement.
        /// </summary>
        int Speed { get; }

        /// <summary>
        /// Gets whether the movement can reposition on the given point.
        /// </summary>
        bool CanReposition { get; }

        /// <summary>
        /// Calculates the new location, given the starting
        /// point and any input parameters.
        /// </summary>
        /// <param name="startingPoint">Starting point.</param>
        /// <param name="currentTime">Current time.</param>
        /// <param name="totalTime">Length of the sound data.</param>
        /// <returns>A HCP coordinate pair.</returns>
        /// <remarks>
        /// The output coordinate pair may exceed HCP native
        /// coordinate bounds (i.e. angle may be larger than
        /// HCP angle limit).
        /// </remarks>
        PolarHCPCoordinates2D CalculateLocation(PolarHCPCoordinates2D startingPoint, double currentTime, double totalTime);
    }
}
