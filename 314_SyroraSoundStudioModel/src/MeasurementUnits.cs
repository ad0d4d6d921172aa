namespace Syrora.SoundStudio.Model
{
    /// <summary>
    /// Defines which measurement units (for distances etc.) to be used by the application.
    /// </summary>
    public enum MeasurementUnits
    {
        /// <summary>
        /// Use meters.
        /// </summary>
        Meters = 0,

        /// <summary>
        /// Use feet.
        /// </summary>
        Feet
    }
}
