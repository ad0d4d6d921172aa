/*
 * Tracks which side-and-level pairs a measurement session requests and the output saved for each
 * pair. TryUpdate replaces the plan with one empty slot per requested pair, but only once every
 * existing slot holds an output or the plan is empty. Save fills a slot, IsCompleted checks one,
 * and GetCompleatedMeasurements returns the filled ones. Keys go through
 * MeasurementEntryEqualityComperer, so lookups match by value.
 */
using System.Collections.Generic;
using System.Linq;
using Gallavia.Speechmap;
// using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class MeasurementSession
    {
        private readonly Dictionary<MeasurementEntry, MeasurementOutput> measurementEntryToSpeechmapOutput =
            new Dictionary<MeasurementEntry, MeasurementOutput>(new MeasurementEntryEqualityComperer());

        private bool AllComplete => measurementEntryToSpeechmapOutput
            .All(x => x.Value != null) || measurementEntryToSpeechmapOutput.Count == 0;

        public void TryUpdate(MeasurementComposition composition)
        {
            // Example: if the left side at one level is still unmeasured, a new composition is
            // ignored and the old plan is kept.
            if (!AllComplete)
            {
                return;
            }

            measurementEntryToSpeechmapOutput.Clear();

            var requestedLevels = composition.InputLevels;
            foreach (var requestedSide in requestedLevels.StrictSides())
            {
                foreach (var requestedLevel in requestedLevels.Value(requestedSide))
                {
                    measurementEntryToSpeechmapOutput.Add(new MeasurementEntry(requestedSide, requestedLevel), null);
                }
            }
        }

        public bool IsCompleted(StrictSide side, LevelId inputLevel)
        {
            // A pair that is not in the plan gives a default pair with a null Value, so it reports
            // as not completed.
            return GetMeasurementEntry(side, inputLevel).Value != null;
        }

        public bool IsCompleted(StrictSide[] sides, LevelId inputLevel)
        {
            var result = true;
            foreach (var side in sides)
            {
                // Every side must be complete; an empty array yields true.
                result &= IsCompleted(side, inputLevel);
            }

            return result;
        }

        public void Save(StrictSide side, LevelId level, MeasurementOutput measurementOutput)
        {
            var measurementEntry = new MeasurementEntry(side, level);
            // Pairs outside the plan are added too. Saving a null output leaves that slot pending
            // and blocks the next TryUpdate.
            if (measurementEntryToSpeechmapOutput.ContainsKey(measurementEntry))
            {
                measurementEntryToSpeechmapOutput[measurementEntry] = measurementOutput;
            }
            else
            {
                measurementEntryToSpeechmapOutput.Add(measurementEntry, measurementOutput);
            }
        }

        public MeasurementOutput[] GetCompleatedMeasurements()
        {
            return measurementEntryToSpeechmapOutput.Where(x => x.Value != null).Select(x => x.Value).ToArray();
        }

        public void Clear()
        {
            measurementEntryToSpeechmapOutput.Clear();
        }

        private KeyValuePair<MeasurementEntry, MeasurementOutput> GetMeasurementEntry(StrictSide side,
            LevelId inputLevel)
        {
            var measurementToBeCompleted = new MeasurementEntry(side, inputLevel);
            return measurementEntryToSpeechmapOutput.FirstOrDefault(x => x.Key.Equals(measurementToBeCompleted));
        }
    }
}
