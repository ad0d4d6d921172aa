namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// The unit an angle is given in.
    /// </summary>
    public enum AngleUnit
    {
        Degrees,
        Radians
    }
}
