/*
 * Finds a frequency range from response, curve and stimulus type plus a rationale name, and
 * applies it to a spectrum.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    public interface IFrequencyRangeProvider
    {
        FrequencyRange GetFrequencyRange(ResponseType responseType, CurveType curveType, StimuliType stimuliType, string rationaleName);
        Spectrum ApplyFrequencyRange(Spectrum spectrum, FrequencyRange frequencyRange);
    }
}
