namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume
{
    /// <summary>
    /// Represents hearing instruments volume values.
    /// </summary>
    public sealed record VolumeData(
        int Minimum,
        int Maximum,
        int Value,
        bool IsMuted)
    {
        /// <summary>
        /// Empty volume data that is used for side initialization.
        /// </summary>
        public static VolumeData Empty =>
            new(0, 0, 0, false);
    }
}
