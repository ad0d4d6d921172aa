using System.Collections;
using Galmeria.Phoenix.Composition;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using PortKey = (string mediumSessionId, string port);

    /// <summary>
    /// This class does not keep track of target manager/medium session IDs and does not dispose them!
    /// </summary>
    [Export(typeof(IMeasurementRecordStorage))]
    public class MeasurementRecordStorage : IMeasurementRecordStorage
    {
        /// <summary>
        /// Concurrent dictionary so single calls are thread-safe, but it is held as IDictionary,
        /// and Add then has the throwing semantics of that interface.
        /// </summary>
        private readonly IDictionary<PortKey, FeedbackMeasurementRecord> measurementRecords = new ConcurrentDictionary<PortKey, FeedbackMeasurementRecord>();



    /// <summary>
    /// Gets the session measurment for the specified combination of mediumSessionId / port.
    /// </summary>
    /// <param name="mediumSessionId">The medium identifier in a hypixer session.</param>
    /// <param name="port">The port.</param>
    /// <param name="measurementRecord">Out param MeasurementRecord</param>
    public bool TryGetMeasurement(string mediumSessionId, string port, out FeedbackMeasurementRecord measurementRecord)
        {
            // The key is the pair of session and port; the same port under another session is a
            // separate entry.
            return measurementRecords.TryGetValue((mediumSessionId, port), out measurementRecord);
        }

        /// <summary>
        /// Gets the session measurment for the specified combination of mediumSessionId / port.
        /// </summary>
        /// <param name="mediumSessionId">The medium identifier in a hypixer session.</param>
        /// <param name="port">The port.</param>
        /// <returns>Session measurement record, containing measurement and possibly filter coefficients.</returns>
        public FeedbackMeasurementRecord GetMeasurement(string mediumSessionId, string port)
        {
            bool found = measurementRecords.TryGetValue((mediumSessionId, port), out FeedbackMeasurementRecord result);
            if (found)
            {
                return result;
            }

            // Unlike TryGetMeasurement, a missing pair is an error here, and the message names
            // both key parts.
            throw new KeyNotFoundException($"{nameof(MeasurementRecordStorage)}: The given key ({mediumSessionId}, {port}) was not present in the dictionary.");
        }

        /// <summary>
        /// Adds session measurment for the specified combination of mediumSessionId / port.
        /// </summary>
        /// <param name="mediumSessionId">The medium identifier in a hypixer session.</param>
        /// <param name="port">The port.</param>
        /// <param name="measurementRecord">The complete measurement result, containin broadband and fir coefficient</param>
        public void AddMeasurement(string mediumSessionId, string port, FeedbackMeasurementRecord measurementRecord)
        {
            // Throws ArgumentException if the pair is already stored; use UpdateMeasurement to
            // replace a record.
            measurementRecords.Add((mediumSessionId, port), measurementRecord);
        }

        /// <summary>
        /// Updated session measurment for the specified combination of mediumSessionId / port.
        /// </summary>
        /// <param name="mediumSessionId">The medium identifier in a hypixer session.</param>
        /// <param name="port">The port.</param>
        /// <param name="measurementRecord">The complete measurement result, containin broadband and fir coefficient</param>
        /// <exception cref="KeyNotFoundException">The given key ({mediumSessionId}, {port}) was not present in the dictionary.</exception>
        public void UpdateMeasurement(string mediumSessionId, string port, FeedbackMeasurementRecord measurementRecord)
        {
            // The check and the write below are two steps, so a record removed in between by
            // another thread is added back by the write.
            if (!measurementRecords.ContainsKey((mediumSessionId, port)))
            {
                throw new KeyNotFoundException($"{nameof(UpdateMeasurement)}: No measurement entry found for {mediumSessionId} and {port}.");
            }

            // Replaces the whole record; nothing from the previous record is kept.
            measurementRecords[(mediumSessionId, port)] = measurementRecord;
        }

        /// <summary>
        /// Removes the specified mediumSessionId/port combination
        /// </summary>
        /// <param name="mediumSessionId">The medium identifier in a hypixer session.</param>
        /// <param name="port">The port.</param>
        /// <returns>true if the element is successfully found and removed; otherwise, false. This method returns false if item is not found in the ICollection&lt;T&gt;.</returns>
        public bool RemoveMeasurement(string mediumSessionId, string port)
        {
            //This class does not keep track of MediumSessionIDs and does not dispose them!
            return measurementRecords.Remove((mediumSessionId, port));
        }

        /// <summary>
        /// Clears all measurement records
        /// </summary>
        public void ClearMeasurements()
        {
            // Drops every record for all sessions and ports at once.
            measurementRecords.Clear();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<FeedbackMeasurementRecord> GetEnumerator()
        {
            // Yields only the records, not their keys, so the session and port of each record
            // cannot be recovered from the enumeration.
            return measurementRecords.Values.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An System.Collections.IEnumerator object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
