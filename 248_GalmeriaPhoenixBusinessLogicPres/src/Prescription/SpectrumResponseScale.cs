namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    /// <summary>
    /// Indicates the scale in which a reponse is measured.
    /// </summary>
    public enum SpectrumResponseScale
    {
        /// <summary>
        /// The value order matters if values are stored as integers.
        /// </summary>
        Discrete,
        Octave1,
        Octave3,
        Octave12,
        Octave24,
        Linear
    }
}
