namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// The supported types of spectra modifications.
    /// </summary>
    public enum SpectrumResponseType
    {
        /// <summary>
        /// Spectrum.
        /// </summary>
        Spectrum,

        /// <summary>
        /// PSD.
        /// </summary>
        PSD,

        /// <summary>
        /// Gain.
        /// </summary>
        Gain,
    }

    /// <summary>
    /// The supported types of spectra modifications.
    /// </summary>
    public enum SpectrumResponseScale
    {
        /// <summary>
        /// Discrete.
        /// </summary>
        Discrete,

        /// <summary>
        /// Octave1.
        /// </summary>
        Octave1,

        /// <summary>
        /// Octave3.
        /// </summary>
        Octave3,

        /// <summary>
        /// Octave12.
        /// </summary>
        Octave12,

        /// <summary>
        /// Octave24.
        /// </summary>
        Octave24,

        /// <summary>
        /// Linear.
        /// </summary>
        Linear,

    }
}
