/*
 * Turns IMC2 data-ready events into per-side REM progress values written into a RemActivityState.
 * Each event's measurement points are split into output, input and two percentile spectra, with
 * sentinel and all-zero curves replaced by defaults. The message's SII pair is read through the
 * JSON extractor and range-checked. The latest spectra per side and the latest SII pair are cached
 * in fields, so a later call without measurement points can replay the last curve.
 * ClearProgressData resets those caches, and CreateEmptyRemData builds the state whose non-null
 * sides SetProgressToSide fills.
 */
using Himsa.IMC2.DataDefinitions;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

/// <summary>
/// Registered as a singleton, so the cached curves below are shared by every caller until
/// ClearProgressData runs.
/// </summary>
[Export(new[] { typeof(IRemProgressDataConverter) }, IsSingleton = true)]
public class RemProgressDataConverter : IRemProgressDataConverter
{
    private readonly IIMC2JsonExtractor imc2JsonExtractor;
    // Last converted spectra per side. They start as empty Spectrum objects, so a replay before
    // any data writes empty curves rather than null.
    private Sideable<Spectrum> lastInput = new() { Left = new Spectrum(), Right = new Spectrum() };
    private Sideable<Spectrum> lastOutput = new() { Left = new Spectrum(), Right = new Spectrum() };
    private Sideable<Spectrum> lastPercentile30 = new() { Left = new Spectrum(), Right = new Spectrum() };
    private Sideable<Spectrum> lastPercentile99 = new() { Left = new Spectrum(), Right = new Spectrum() };
    private Sideable<SiiData?> lastSiiData = new() { Left = new SiiData(), Right = new SiiData() };

    [ImportingConstructor]
    public RemProgressDataConverter(IIMC2JsonExtractor imc2JsonExtractor)
    {
        this.imc2JsonExtractor = imc2JsonExtractor;
    }

    // With setLastCurve false, only the event's own side receives fresh values. With setLastCurve
    // true, cached curves are written for activitySide, or for both sides when it is BOTH_SIDES.
    public void SetProgressData(IMC2DataReadyEventArgs eventArgs, RemActivityState remActivityState,
        int requestedInputLevel,
        TSide activitySide, bool setLastCurve = false)
    {
        var measurementPoints = eventArgs.MeasurementPoints;
        if (measurementPoints is null)
        {
            // With no points and no replay request, the state is left untouched.
            if (!setLastCurve) return;

            // Only the SII values are fresh on this path; the spectra come from the cache filled
            // by earlier events.
            var siiData = imc2JsonExtractor.ExtractSiiData(eventArgs.Message);
            siiData = GetValidSiiData(siiData);
            switch (activitySide)
            {
                case TSide.LEFT:
                    SetProgressToSide(activitySide, remActivityState, requestedInputLevel, lastOutput.Left,
                        lastInput.Left, lastPercentile30.Left, lastPercentile99.Left, siiData);
                    break;
                case TSide.RIGHT:
                    SetProgressToSide(activitySide, remActivityState, requestedInputLevel, lastOutput.Right,
                        lastInput.Right, lastPercentile30.Right, lastPercentile99.Right, siiData);
                    break;
                case TSide.BOTH_SIDES:
                    SetProgressToSide(TSide.LEFT, remActivityState, requestedInputLevel, lastOutput.Left,
                        lastInput.Left, lastPercentile30.Left, lastPercentile99.Left, siiData);
                    SetProgressToSide(TSide.RIGHT, remActivityState, requestedInputLevel, lastOutput.Right,
                        lastInput.Right, lastPercentile30.Right, lastPercentile99.Right, siiData);
                    break;
            }

            return;
        }

        var outputSpectrum = GetValidOutputSpectrum(measurementPoints);
        var inputSpectrum = GetValidInputSpectrum(measurementPoints);
        var dataOutput30Percentile = GetValidPercentile30Spectrum(measurementPoints);
        var dataOutput99Percentile = GetValidPercentile99Spectrum(measurementPoints);
        var sii = imc2JsonExtractor.ExtractSiiData(eventArgs.Message);
        sii = GetValidSiiData(sii);

        // Caching follows the side reported by the event, not activitySide; an event reporting
        // BOTH_SIDES caches nothing.
        switch (eventArgs.Side)
        {
            case TSide.LEFT:
                lastOutput.Left = outputSpectrum;
                lastInput.Left = inputSpectrum;
                lastPercentile30.Left = dataOutput30Percentile;
                lastPercentile99.Left = dataOutput99Percentile;
                // The SII cache holds the whole left/right pair from the latest message and is
                // replaced on each event of either side.
                lastSiiData = sii;
                break;
            case TSide.RIGHT:
                lastOutput.Right = outputSpectrum;
                lastInput.Right = inputSpectrum;
                lastPercentile30.Right = dataOutput30Percentile;
                lastPercentile99.Right = dataOutput99Percentile;
                lastSiiData = sii;
                break;
            case TSide.BOTH_SIDES:
                break;
        }

        // With a BOTH_SIDES activity, each event refreshes one side's cache and then both sides
        // are written, so the other side keeps showing its last curve.
        if (setLastCurve && activitySide == TSide.BOTH_SIDES)
        {
            SetProgressToSide(TSide.LEFT, remActivityState, requestedInputLevel, lastOutput.Left, lastInput.Left,
                lastPercentile30.Left, lastPercentile99.Left, lastSiiData);
            SetProgressToSide(TSide.RIGHT, remActivityState, requestedInputLevel, lastOutput.Right, lastInput.Right,
                lastPercentile30.Right, lastPercentile99.Right, lastSiiData);
        }
        else
        {
            // SetProgressToSide writes nothing when the event side is BOTH_SIDES, since it only
            // resolves LEFT or RIGHT.
            SetProgressToSide(eventArgs.Side, remActivityState, requestedInputLevel, outputSpectrum, inputSpectrum,
                dataOutput30Percentile, dataOutput99Percentile, sii);
        }
    }

    // After this, a replay without measurement points writes empty spectra and empty SII values.
    public void ClearProgressData()
    {
        lastOutput = new Sideable<Spectrum> { Left = new Spectrum(), Right = new Spectrum() };
        lastInput = new Sideable<Spectrum> { Left = new Spectrum(), Right = new Spectrum() };
        lastPercentile30 = new Sideable<Spectrum> { Left = new Spectrum(), Right = new Spectrum() };
        lastPercentile99 = new Sideable<Spectrum> { Left = new Spectrum(), Right = new Spectrum() };
        lastSiiData = new Sideable<SiiData?> { Left = new SiiData(), Right = new SiiData() };
    }

    // A null side yields no RemData on either side, so later progress writes are skipped. A side
    // outside the three handled values leaves ActivityProgressData as the new RemActivityState
    // sets it.
    public RemActivityState CreateEmptyRemData(TSide? side)
    {
        var remActivityState = new RemActivityState();

        if (side == null) remActivityState.ActivityProgressData = new Sideable<RemData> { Left = null, Right = null };
        else if (side == TSide.BOTH_SIDES)
            remActivityState.ActivityProgressData = new Sideable<RemData>
            {
                Left = new RemData(),
                Right = new RemData()
            };
        else if (side == TSide.LEFT)
            remActivityState.ActivityProgressData =
                new Sideable<RemData> { Left = new RemData(), Right = null };
        else if (side == TSide.RIGHT)
            remActivityState.ActivityProgressData =
                new Sideable<RemData> { Left = null, Right = new RemData() };
        return remActivityState;
    }

    // Picks the RemData and SII entry for LEFT or RIGHT. For any other side, or for a side whose
    // RemData is null, nothing is written.
    private void SetProgressToSide(TSide side, RemActivityState remActivityState, int requestedInputLevel,
        Spectrum outputSpectrum, Spectrum inputSpectrum, Spectrum percentile30, Spectrum percentile99,
        Sideable<SiiData?> sideableSiiData)
    {
        RemData? remData = null;
        SiiData? siiData = null;
        if (side == TSide.LEFT)
        {
            remData = remActivityState.ActivityProgressData.Left;
            siiData = sideableSiiData.Left;
        }
        else if (side == TSide.RIGHT)
        {
            remData = remActivityState.ActivityProgressData.Right;
            siiData = sideableSiiData.Right;
        }

        if (remData is not null)
        {
            remData.InputLevel = requestedInputLevel;
            remData.OutputSpectrum = outputSpectrum;
            remData.InputSpectrum = inputSpectrum;
            remData.Percentile30 = percentile30;
            remData.Percentile99 = percentile99;
            remData.UnaidedSii = siiData!.Unaided;
            remData.AidedSii = siiData.Aided;
        }
    }


    // Builds a Spectrum from one selected value of each point. Example: 250 Hz at -32767, 500 Hz
    // at 0 and 1000 Hz at 0 drop the first point and leave only zeros. They become the two points
    // 100 Hz and 10000 Hz at defaultEmptyValue. An empty input also takes the default, since All
    // is true for an empty sequence.
    private static Spectrum GetValidSpectrum(IEnumerable<MeasurementPoint> measurementPoints,
        Func<MeasurementPoint, SinglePoint> selector, decimal defaultEmptyValue = 0m)
    {
        // The filter compares the value truncated to int, so -32767.4 is dropped as well.
        var points = measurementPoints.Select(selector).Where(p => (int)p.Value != -32767);
        var min = new[]
        {
            new SinglePoint { Frequency = 100, Value = defaultEmptyValue },
            new SinglePoint { Frequency = 10000, Value = defaultEmptyValue }
        };

        points = points.All(p => 0m == p.Value) ? min : points;

        return new Spectrum
        {
            Frequencies = points.Select(p => (double)p.Frequency).ToArray(),
            Values = points.Select(p => (double)p.Value).ToArray()
        };
    }

    private static Spectrum GetValidOutputSpectrum(IEnumerable<MeasurementPoint> measurementPoints)
    {
        return GetValidSpectrum(measurementPoints, p => new SinglePoint { Frequency = p.Frequency, Value = p.Output });
    }

    private static Spectrum GetValidInputSpectrum(IEnumerable<MeasurementPoint> measurementPoints)
    {
        return GetValidSpectrum(measurementPoints, p => new SinglePoint { Frequency = p.Frequency, Value = p.Input });
    }

    private static Spectrum GetValidPercentile30Spectrum(IEnumerable<MeasurementPoint> measurementPoints)
    {
        // Percentile curves fall back to -1000 rather than 0 when they are empty or all zero.
        return GetValidSpectrum(measurementPoints,
            p => new SinglePoint { Frequency = p.Frequency, Value = p.Percentile1 }, -1000);
    }

    private static Spectrum GetValidPercentile99Spectrum(IEnumerable<MeasurementPoint> measurementPoints)
    {
        return GetValidSpectrum(measurementPoints,
            p => new SinglePoint { Frequency = p.Frequency, Value = p.Percentile2 }, -1000);
    }

    // Null stays null, and each side is checked on its own.
    private Sideable<SiiData?>? GetValidSiiData(Sideable<SiiData?>? siiData)
    {
        return siiData == null ? null : new Sideable<SiiData?>
        {
            Left = GetValidSiiData(siiData.Left),
            Right = GetValidSiiData(siiData.Right)
        };
    }

    // Values outside 0 to 100 become null and others pass unchanged. For example, Unaided 45 and
    // Aided 120 give Unaided 45 and Aided null; a null value stays null.
    private SiiData? GetValidSiiData(SiiData? siiData)
    {
        int? GetValidValue(int? sii)
        {
            return sii.HasValue && !IsValid(sii!.Value) ? null : sii;
        }

        static bool IsValid(int sii) => sii is >= 0 and <= 100;

        return siiData == null
            ? null
            : new SiiData { Unaided = GetValidValue(siiData.Unaided), Aided = GetValidValue(siiData.Aided) };
    }

    private struct SinglePoint
    {
        public int Frequency;
        public decimal Value;
    }
}
