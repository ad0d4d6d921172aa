using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    #region VerifitMeasurementResult
    /// <summary>
    /// Verifit measurement result
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class VerifitMeasurementResult
    {
        /// <summary>
        /// Backing field for Measurements. AddUpdateMeasurement and RemoveMeasurement replace it
        /// directly.
        /// </summary>
        private VerifitSpectrum[] measurements;

        /// <summary>
        /// Input level key
        /// </summary>
        [DataMember]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public string InputLevelKey { get; set; }

        /// <summary>
        /// Slot
        /// </summary>
        [DataMember]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public int Slot { get; set; }

        /// <summary>
        /// Side
        /// </summary>
        [DataMember]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public StrictSide Side { get; set; }

        /// <summary>
        /// Measurements
        /// </summary>
        [DataMember]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public VerifitSpectrum[] Measurements
        {
            get { return measurements; }
            set { measurements = value; }
        }

        /// <summary>
        /// Make a deep copy of the object
        /// </summary>
        public VerifitMeasurementResult Copy()
        {
            VerifitMeasurementResult copy = new VerifitMeasurementResult();
            copy.InputLevelKey = InputLevelKey;
            copy.Slot = Slot;
            copy.Side = Side;
            if (Measurements != null)
            {
                copy.Measurements = new VerifitSpectrum[Measurements.Length];
                for (int i = 0; i < Measurements.Length; i++)
                {
                    // A null entry throws here. Unlike the other copies, this one does not keep
                    // null slots.
                    copy.Measurements[i] = Measurements[i].Copy();
                }
            }
            return copy;
        }

        /// <summary>
        /// Adds or updates a measurement, i.e. adds the measurement, if there is no previous measurement of the same type.
        /// If a measurement of the same type exists, update will be performed.
        /// </summary>
        /// <param name="measurement">the measurement to add or replace to existing set</param>
        public void AddUpdateMeasurement(VerifitSpectrum measurement)
        {
            // At most one measurement per SpectrumType is kept. A match is replaced in place and a
            // new type is appended at the end.
            int index = 0;
            if (measurements == null)
            {
                // The first measurement goes into a new one-element array at index 0.
                measurements = new VerifitSpectrum[1];
            }
            else
            {
                index = Array.FindIndex(measurements,
                    delegate(VerifitSpectrum m)
                    {
                        // A null element in the array throws inside this predicate.
                        return m.SpectrumType == measurement.SpectrumType;
                    });
                if (index == -1)
                {
                    index = measurements.Length;
                    // Array.Resize allocates a new array, so references taken to the old array no
                    // longer see the change. For example, length 2 grows to 3 and the new item
                    // goes at index 2.
                    Array.Resize(ref measurements, index + 1);
                }
            }
            measurements[index] = measurement;
        }

        /// <summary>
        /// Returns the measurement identified by passed type from the set of measurements available
        /// </summary>
        /// <param name="type">Type of the measurement</param>
        /// <returns>Measurement or null, if not found.</returns>
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public VerifitSpectrum this[VerifitSpectrumType type]
        {
            get
            {
                if (measurements == null)
                {
                    return null;
                }
                // Returns the first measurement of the given type, or null if none is found.
                return Array.Find(measurements,
                    delegate(VerifitSpectrum m)
                    {
                        return m.SpectrumType == type;
                    });
            }
        }

        /// <summary>
        /// Remove one of the measurements
        /// </summary>
        /// <param name="type">Type of the measurement to be removed</param>
        public void RemoveMeasurement(VerifitSpectrumType type)
        {
            if (measurements == null)
            {
                return;
            }
            // FindAll builds a new array without the removed type. If no element matches, the
            // array content is unchanged but the instance is new. Removing the last item leaves an
            // empty array, not null.
            measurements = Array.FindAll(measurements,
                delegate(VerifitSpectrum m)
                {
                    return m.SpectrumType != type;
                });
        }
    }
    #endregion VerifitMeasurementResult
}
