/*
 * Audiogram adds per-point measurement tags to a Spectrum and defines value equality, hashing and
 * deep copying over them. Equals first defers to Spectrum, then demands the same runtime type and
 * tag arrays that match element by element, in order. GetHashCode folds every tag's hash into the
 * base hash. Copy gives the new audiogram its own frequency, value and tag arrays, so changing the
 * copy leaves the source untouched.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    #region Audiogram
    /// <summary>
    /// Represents an audiogram type based on the Spectrum frequencies and values.    
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class Audiogram
        : Spectrum
    {
        /// <summary>
        /// Measurement metadata, providing for example source of information, ear and perception type (masked or free field).
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public MeasurementPointTag[] MeasurementPointTags { get; set; }

        #region Overrides
        public override bool Equals(object obj)
        {
            // Frequencies and values are judged by Spectrum first; the tags are looked at only
            // when those agree.
            if (!base.Equals(obj))
            {
                return false;
            }

            // The runtime types must match exactly, so an Audiogram never equals a plain Spectrum
            // or an object of a derived type, even with identical data.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            Audiogram other = (Audiogram)obj;
            if (MeasurementPointTags == null)
            {
                // Null tags equal only null tags; an empty array is not the same as null.
                return other.MeasurementPointTags == null;
            }

            if (other.MeasurementPointTags == null)
            {
                return false;
            }

            if (other.MeasurementPointTags.Length != MeasurementPointTags.Length)
            {
                return false;
            }

            // Order matters: tags {A, B} and {B, A} are unequal. Each pair goes through
            // MeasurementPointTag.Equals, which compares frequencies with DoubleComparer(3).
            for (int i = 0; i < MeasurementPointTags.Length; i++)
            {
                if (MeasurementPointTags[i].Equals(other.MeasurementPointTags[i]) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This hashes the tag array contents, so two equal audiograms with different tag arrays
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();

            if (MeasurementPointTags != null)
            {
                foreach (MeasurementPointTag tag in MeasurementPointTags)
                {
                    // Null entries add 0. For example, a base hash of 5 and one tag hashing to 3
                    // gives 5 * 17 + 3 = 88; unchecked lets large results wrap instead of
                    // throwing.
                    result = unchecked(result * 17 + (tag == null ? 0 : tag.GetHashCode()));
                }
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Make a deep copy of the object
        /// </summary>
        public Audiogram Copy()
        {
            Audiogram d = new Audiogram();
            if (Frequencies != null)
            {
                d.Frequencies = new double[Frequencies.Length];
                // These are new arrays, not shared references, so later edits to the copy's
                // frequencies or values stay local.
                Array.Copy(Frequencies, d.Frequencies, Frequencies.Length);
            }
            if (Values != null)
            {
                d.Values = new double[Values.Length];
                Array.Copy(Values, d.Values, Values.Length);
            }
            if (MeasurementPointTags != null)
            {
                if (MeasurementPointTags.Rank == 1)
                {
                    d.MeasurementPointTags = new MeasurementPointTag[MeasurementPointTags.Length];
                    for (int x = 0; x < MeasurementPointTags.Length; x++)
                    {
                        // Null entries are left null in the copy; the others are cloned with
                        // MeasurementPointTag.Copy.
                        if (MeasurementPointTags[x] != null)
                            d.MeasurementPointTags.SetValue(MeasurementPointTags[x].Copy(), x);
                    }
                }
                else
                {
                    throw new NotImplementedException("DeepCopy implementation does not support more than one array dimension here!");
                }
            }
            return d;
        }
    }
    #endregion Audiogram
}
