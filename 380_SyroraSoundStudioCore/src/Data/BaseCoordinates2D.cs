namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// A point in the plane around the listener; each derived type shows it in its own coordinate system.
    /// The common form is the normal cartesian one: X to the right of the listener, Y in front, in metres.
    /// </summary>
    public abstract class BaseCoordinates2D
    {
        internal abstract double NormalX { get; }

        internal abstract double NormalY { get; }
    }
}
