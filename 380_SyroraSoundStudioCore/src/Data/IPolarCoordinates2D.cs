namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// A point given by its distance from the listener (metres) and its angle (degrees, 0 = in front, clockwise).
    /// </summary>
    public interface IPolarCoordinates2D
    {
        double Distance { get; }

        double Angle { get; }
    }
}
