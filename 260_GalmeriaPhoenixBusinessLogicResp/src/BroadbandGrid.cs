namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Frequency grid on which broadband responses are given.
    /// </summary>
    public enum BroadbandGrid
    {
        None,
        Default,
        Limited,
        ISO_Extended,
        ZeroTenKilo,
        OctaveBand124,
        OctaveBand13,
        PowerSpectralDensity,
        thirdOctaveFilterCenterFrequencyScaling,
        TwentyFourthCorrectedFilterCenterFrequencyScaling
    }
}
