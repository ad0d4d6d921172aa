using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Class to add extension methods to IReadOnlyNotifiableObservableCollection of InstrumentData.
    /// </summary>
    public static class DetectedInstrumentsExtensions
    {
        /// <summary>
        /// Checks if a side is selected.
        /// </summary>
        /// <param name="instruments">The collection to test. Must not be null.</param>
        /// <param name="side">Side to check.</param>
        /// <returns>True, if the side is selected. False otherwise.</returns>
        public static bool IsSideSelected(this IReadOnlyNotifiableObservableCollection<InstrumentData> instruments, StrictSide side)
        {
            // Validation happens before the query, so a null collection fails at once instead of
            // on later enumeration.
            ValidateInput(instruments);

            return instruments.Any(x => x.SelectedSide == side);
        }

        /// <summary>
        /// Returns the selected instrument for a the given side.
        /// </summary>
        /// <param name="instruments">The collection to test. Must not be null.</param>
        /// <param name="side">Side to check. Not null.</param>
        /// <returns>The instrument which is selected. If no instrument is selected it will return null.</returns>
        public static InstrumentData GetSelectedInstrument(
            this IReadOnlyNotifiableObservableCollection<InstrumentData> instruments,
            StrictSide side)
        {
            ValidateInput(instruments);

            // SingleOrDefault throws if two instruments claim the same side. At most one
            // instrument per side is assumed.
            return instruments.SingleOrDefault(x => x.SelectedSide == side);
        }

        /// <summary>
        /// Returns all detected instruments with a selected side.
        /// </summary>
        /// <param name="instruments">The collection to test. Must not be null.</param>
        /// <returns>The instruments which are selected. If no instrument is selected it will return an
        /// empty collection.</returns>
        public static IEnumerable<IInstrumentData> GetSelectedInstruments(
            this IReadOnlyNotifiableObservableCollection<InstrumentData> instruments)
        {
            ValidateInput(instruments);

            // Enumeration is deferred, so the result reflects the collection at the time it is
            // iterated, not at the time of the call.
            return instruments.Where(instrument => instrument.SelectedSide != null);
        }

        /// <summary>
        /// Returns the instrument being on a specific port (if any).
        /// </summary>
        /// <param name="instruments">The collection to test. Must not be null.</param>
        /// <param name="port">Port to check. Not null.</param>
        /// <returns>The instrument which is on the specific port. If its not detected on that port it will return null.</returns>
        public static InstrumentData GetInstrumentOnPort(
            this IReadOnlyNotifiableObservableCollection<InstrumentData> instruments,
            string port)
        {
            ValidateInput(instruments);

            // Throws if two instruments report the same communication channel. A channel is
            // assumed to identify one instrument.
            return instruments.SingleOrDefault(x => x.CommunicationChannel == port);
        }

        private static void ValidateInput(IReadOnlyNotifiableObservableCollection<InstrumentData> instruments)
        {
            if (instruments is null)
            {
                throw new ArgumentNullException(nameof(instruments), $"Detected instruments cannot be null.");
            }
        }
    }
}
