namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    /// <summary>
    /// The types of spectrum that can be modelled.
    /// </summary>
    public enum SpectrumResponseType
    {
        /// <summary>
        /// The kind of quantity a spectrum holds.
        /// </summary>
        Spectrum,
        PSD,
        Gain,
        // Names callers use
        Linear,
    }
}
