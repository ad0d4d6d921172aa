using System.ComponentModel;

namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// Defines a movement that is a line (i.e. linear simple transform
    /// between two points).
    /// </summary>
    public interface ILineMovement : IMovement, INotifyPropertyChanged
    {
        /// <summary>
        /// Target point of the line; the start comes from the sound's own coordinates.
        /// </summary>
        PolarHCPCoordinates2D EndCoordinates { get; set; }
    }
}
