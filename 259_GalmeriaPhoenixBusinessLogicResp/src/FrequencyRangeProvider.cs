/*
 * Trims a spectrum to a configured frequency band and adds points at the band limits when no
 * existing frequency matches them. GetFrequencyRange looks up the band in the configuration taken
 * at construction. ApplyFrequencyRange scans the frequency array from both ends at once. From the
 * left it takes the first index at or above the lower limit, and from the right the last index at
 * or below the upper limit. It then copies that slice into a new spectrum, with an extra leading
 * or trailing slot for each limit that had no match. If the range is null or either limit lies
 * outside the spectrum, the input spectrum is returned unchanged.
 */
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine;

/// <summary>
/// Selects a part of a Spectrum based on a FrequencyRange. If the FrequencyRange is conceptually closed, double values will be inserted.
/// </summary>
[Export(typeof(IFrequencyRangeProvider), IsSingleton = true)]
public class FrequencyRangeProvider : IFrequencyRangeProvider
{
    /// <summary>
    /// Read once from the factory in the constructor, so every later lookup uses this same
    /// configuration object.
    /// </summary>
    private readonly IResponseEngineConfiguration configuration;

    [ImportingConstructor]
    internal FrequencyRangeProvider(ResponseEngineConfigurationFactory configurationFactory) => configuration = configurationFactory.Configuration;

    /// <summary>
    /// The result can be null; ApplyFrequencyRange treats a null range as "keep the whole
    /// spectrum".
    /// </summary>
    public FrequencyRange? GetFrequencyRange(ResponseType responseType, CurveType curveType, StimuliType stimuliType, string rationaleName)
        => configuration.GetFrequencyRange(responseType, curveType, stimuliType, rationaleName);

    public Spectrum ApplyFrequencyRange(Spectrum spectrum, FrequencyRange frequencyRange)
    {
        // The whole method indexes Frequencies and Values in step, so mismatched lengths are
        // rejected before any work is done.
        if (spectrum.Frequencies.Length != spectrum.Values.Length) { throw new ArgumentException("Frequencies and Values lengths do not match"); }

        int numberOfElements = spectrum.Frequencies.Length;

        int lowerIndex = 0;
        int upperIndex = 0;
        bool indexOfLowerValueFound = false;
        bool indexOfUpperValueFound = false;

        // Both start true and are cleared only when a limit compares equal to an existing
        // frequency, meaning no extra point is needed.
        bool insertLowerValue = true;
        bool insertUpperValue = true;
        var comparer = new DoubleComparer(1);

        if (frequencyRange is not null)
        {
            // Only the case where both limits are zero is rejected; a range with just one zero
            // limit is processed normally.
            if (frequencyRange.LowerLimit == 0 && frequencyRange.UpperLimit == 0) { throw new ArgumentException("FrequencyRange limits not set!"); }
            // loop from both ends creating the two indices
            for (int i = 0; i < numberOfElements; i++)
            {
                // The comparison goes through DoubleComparer(1), not exact ==. Example:
                // frequencies [250,500,1000,2000,4000] and lower limit 400 compare greater than
                // 250 and less than 500, so lowerIndex=1 and a lower point is inserted.
                int compareResult = comparer.Compare(frequencyRange.LowerLimit, spectrum.Frequencies[i]);
                if (compareResult <= 0 && !indexOfLowerValueFound)
                {
                    lowerIndex = i;
                    indexOfLowerValueFound = true;
                    if (compareResult == 0) { insertLowerValue = false; }

                }

                // This mirrors the lower scan from the right end. With upper limit 2000, index 4
                // (4000) is skipped and index 3 compares equal, so upperIndex=3 and no upper point
                // is inserted.
                compareResult = comparer.Compare(frequencyRange.UpperLimit, spectrum.Frequencies[numberOfElements - 1 - i]);
                if (compareResult >= 0 && !indexOfUpperValueFound)
                {
                    upperIndex = numberOfElements - 1 - i;
                    indexOfUpperValueFound = true;
                    if (compareResult == 0) { insertUpperValue = false; }
                }

                if (indexOfLowerValueFound && indexOfUpperValueFound) { break; }
            }
        }

        // This is false when the range is null, or when a limit lies beyond every frequency, for
        // example a lower limit above the highest frequency.
        if (indexOfLowerValueFound && indexOfUpperValueFound)
        {
            int lowerValueAdded = insertLowerValue ? 1 : 0;
            int upperValueAdded = insertUpperValue ? 1 : 0;
            // From the example: 3-1+1+1+0 = 4 slots, giving [400,500,1000,2000].
            int lengthOfSpectrum = upperIndex - lowerIndex + 1 + lowerValueAdded + upperValueAdded;
            Spectrum spectrumWhereElementsAreRemoved = new Spectrum()
            {
                Frequencies = new double[lengthOfSpectrum],
                Values = new double[lengthOfSpectrum]
            };

            // If both limits fall between the same two frequencies, lowerIndex exceeds upperIndex.
            // This loop then copies nothing and the result holds only the two inserted limits. For
            // 600..800, lowerIndex=2, upperIndex=1, the length is 2, and the result is [600,800].
            for (int i = 0; i <= upperIndex - lowerIndex; i++)
            {
                spectrumWhereElementsAreRemoved.Frequencies[i + lowerValueAdded] = spectrum.Frequencies[i + lowerIndex];
                spectrumWhereElementsAreRemoved.Values[i + lowerValueAdded] = spectrum.Values[i + lowerIndex];
            }

            if (insertLowerValue)
            {
                spectrumWhereElementsAreRemoved.Frequencies[0] = frequencyRange.LowerLimit;
                // The value at an inserted limit is read from the original spectrum with GetValue,
                // not copied from a neighbouring point.
                spectrumWhereElementsAreRemoved.Values[0] = spectrum.GetValue(frequencyRange.LowerLimit);
            }
            if (insertUpperValue)
            {
                spectrumWhereElementsAreRemoved.Frequencies[spectrumWhereElementsAreRemoved.Frequencies.Length - 1] = frequencyRange.UpperLimit;
                spectrumWhereElementsAreRemoved.Values[spectrumWhereElementsAreRemoved.Values.Length - 1] = spectrum.GetValue(frequencyRange.UpperLimit);
            }
            return spectrumWhereElementsAreRemoved;
        }

        return spectrum;
    }
}
