using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HearingInstrumentContracts
{
    /// <summary>
    /// Model of HiidData device programming data.
    /// </summary>
    [DataContract]
    [KnownType(typeof(bool))]
    [KnownType(typeof(DateTime))]
    [KnownType(typeof(double))]
    [KnownType(typeof(int))]
    [KnownType(typeof(double[][]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string))]
    [KnownType(typeof(uint))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(string[]))]
    [KnownType(typeof(Version))]
    [KnownType(typeof(Dictionary<string, object>))]
    [KnownType(typeof(System.Collections.ObjectModel.ReadOnlyDictionary<string, object>))]
    public class HiidData
    {
        /// <summary>
        /// Gets or sets the version of the HiidData.
        /// </summary>
        [DataMember]
        public Version Version { get; set; }

        /// <summary>
        /// Gets or sets the HiidData properties.
        /// </summary>
        [DataMember]
        public IReadOnlyDictionary<string, object> Properties { get; set; }

        /// <summary>
        /// Returns a deep copy of the HiidData.
        /// </summary>
        /// <returns>A deep copy of the HiidData.</returns>
        public Dictionary<string, object> DeepCopyHiid()
        {
            // Each value goes through CopyHiidValue, so one unsupported value type makes the whole
            // copy throw ArgumentException. Properties must not be null here.
            return this.Properties.ToDictionary(k => k.Key, p => CopyHiidValue(p.Value));
        }

        /// <summary>
        /// Returns a deep copy of the given value.
        /// </summary>
        /// <param name="hiidValue">The value to copy.</param>
        /// <returns>The copy of the value.</returns>
        public static object CopyHiidValue(object hiidValue)
        {
            // Value types and immutable strings are returned as they are, since boxing them again
            // gives the caller nothing that could change the original.
            if (hiidValue is bool b)
            {
                return b;
            }

            if (hiidValue is string str)
            {
                return str;
            }

            if (hiidValue is int i)
            {
                return i;
            }

            if (hiidValue is uint ui)
            {
                return ui;
            }

            if (hiidValue is double d)
            {
                return d;
            }

            if (hiidValue is DateTime dt)
            {
                return dt;
            }

            // Version is cloned rather than shared, so the copy holds its own Version object.
            if (hiidValue is Version v)
            {
                return v.Clone();
            }

            if (hiidValue is string[] sArray)
            {
                return sArray.ToArray();
            }

            if (hiidValue is int[] iArray)
            {
                return iArray.ToArray();
            }

            if (hiidValue is double[] dArray)
            {
                return dArray.ToArray();
            }

            // Jagged arrays are copied row by row; copying only the outer array would leave both
            // copies sharing the same inner rows.
            if (hiidValue is int[][] iArr)
            {
                return iArr.Select(row => row.ToArray()).ToArray();
            }

            if (hiidValue is double[][] dArr)
            {
                return dArr.Select(row => row.ToArray()).ToArray();
            }

            // Nested key/value arrays are copied recursively, so any value inside them must also
            // be a supported type.
            if (hiidValue is KeyValuePair<string, object>[] kvpArray)
            {
                return kvpArray.Select(innerKeyValuePair => new KeyValuePair<string, object>(innerKeyValuePair.Key, CopyHiidValue(innerKeyValuePair.Value))).ToArray();
            }

            // The null check sits after every type test because none of the patterns match null; a
            // null value is kept as null.
            if (hiidValue is null)
            {
                return null;
            }

            // Any other type, including Dictionary or ReadOnlyDictionary values, is rejected here
            // rather than shared by reference.
            throw new ArgumentException($"Value type '{hiidValue.GetType()}' is not supported");
        }

        /// <summary>
        /// Return a new HiidData with requested entries removed.
        /// </summary>
        /// <param name="hiidData">Hiid data input to the function. Note that hiidData is NOT changed by this function.</param>
        /// <param name="propertyNames">List of properties to removed from hiidData.</param>
        /// <returns>A new HiidData obj with all or none of the properties removed.</returns>
        public static HiidData RemoveHiidProperties(HiidData hiidData, params string[] propertyNames)
        {
            // A copy is made only when at least one requested name exists. When none match, or
            // hiidData is null, the same instance is returned instead of a new one.
            if (hiidData != null && hiidData.Properties.Any(p => propertyNames.Contains(p.Key)))
            {
                // Copy the input
                var propertiesAfterRemove = hiidData.DeepCopyHiid();

                // Remove the requested properties
                foreach (var propertyName in propertyNames)
                {
                    // Names missing from the copy are ignored, because Dictionary.Remove then just
                    // returns false.
                    propertiesAfterRemove.Remove(propertyName);
                }

                // Version is shared with the input rather than cloned; only Properties is newly
                // built.
                return new HiidData() { Version = hiidData.Version, Properties = propertiesAfterRemove };
            }

            // Something did not work out so just return hiidData as is.
            return hiidData;
        }
    }
}
