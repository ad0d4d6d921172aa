namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Specifies a measurement type
    /// </summary>
    public enum MeasurementType
    {
        /// <summary>
        /// Automatic measurement
        /// </summary>
        Automatic,

        /// <summary>
        /// Manual measurement
        /// </summary>
        Manual,
        Full = 2,
        Continue = 3,
        // 179 VerifitSetupViewModel fetches the levels by these and hands them to IVerifitStateManager.SetAvailableInputLevels(automatic, manual)
        FrequencySpectrumLevel = Automatic,
        SoundPressureLevel = Manual
    }
}
