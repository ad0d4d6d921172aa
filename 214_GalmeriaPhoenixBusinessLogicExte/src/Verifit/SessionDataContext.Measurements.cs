/*
 * Both queries read the session's temporary binaural "HistoricalMeasurements" entry.
 * HasMeasurement only checks it for a result on one side. RemovePercentiles strips the 30th and
 * 99th LTASS percentile curves from each result whose input level is listed for its side, then
 * writes the entry back under the same key.
 */
using System.Linq;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// The session context's measurement queries its interface and callers use (ClfsManager's apply/discard check,
    /// DeviceCallback's full-measurement clean-up), over the stored "HistoricalMeasurements" entry.
    /// </summary>
    internal partial class SessionDataContext
    {
        public bool HasMeasurement(StrictSide side)
        {
            var historicalMeasurements =
                (HistoricalMeasurements) SessionData.TemporaryData?.GetBinauralValue("HistoricalMeasurements");
            // A missing entry, a null result list or no non-null result for the side all give
            // false.
            return historicalMeasurements?.MeasurementResults?.Any(c => c != null && c.Side == side) == true;
        }

        public void RemovePercentiles(Sideable<LevelId[]> inputLevels)
        {
            var historicalMeasurements =
                (HistoricalMeasurements) SessionData.TemporaryData?.GetBinauralValue("HistoricalMeasurements");
            if (historicalMeasurements?.MeasurementResults == null || inputLevels == null)
            {
                return;
            }

            foreach (var result in historicalMeasurements.MeasurementResults.Where(c => c != null))
            {
                var levels = result.Side == StrictSide.Left ? inputLevels.Left : inputLevels.Right;
                // A level matches when its ToString text equals the result's InputLevelKey.
                if (levels != null && levels.Any(l => l.ToString() == result.InputLevelKey))
                {
                    result.RemoveMeasurement(VerifitSpectrumType.LtassPercentile30);
                    result.RemoveMeasurement(VerifitSpectrumType.LtassPercentile99);
                }
            }

            // The entry is written back even when no result matched; TemporaryData is not null
            // here because the entry was read from it.
            SessionData.TemporaryData.SetBinauralValue(historicalMeasurements, "HistoricalMeasurements");
        }
    }
}
