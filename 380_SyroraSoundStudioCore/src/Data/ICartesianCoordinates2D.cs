namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// A point given by its X and Y values.
    /// </summary>
    public interface ICartesianCoordinates2D
    {
        double X { get; }

        double Y { get; }
    }
}
