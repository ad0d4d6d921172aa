using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.BusinessLogic.Hiid;

namespace Galmeria.Phoenix.BusinessLogic.Hiid
{
    /// <summary>
    /// Represents a set of Hearing Instrument DataTypes (HIID) accompanied bya version number.
    /// An HIID is a collection of (name,value)-pairs that represent data variables with "well-known" names.
    /// A well-known name is a string which is known to represent a certain type of data.
    /// <para>
    /// Individual HIIDs may receive updates over time, but the properties that are part of the HIID should not be changed over time.
    /// Updates to the HIID that do not change the semantic meaning of the data are usually reflected by
    /// changes to the Version. This allows applications to do simple version comparisons between different versions
    /// of the same HIID to get an understanding which version of the HIID was updated.
    /// </para>
    /// <para>
    /// Each HIID is composed of different groups of values. These groups are categories that each group a set of different
    /// well-known names together.
    /// This table can be used to get an idea of the different groups:
    /// <list type="table">
    /// <item>
    /// <term>Hearing Instrument related type of groups</term>
    /// <description>The different settings and properties that are contained for the hearing instrument.
    /// These groups are composed of system parameters, parameter containers, products and other HI-specific
    /// types such as technology values etc.</description>
    /// </item>
    /// <item>
    /// <term>Client related type of groups</term>
    /// <description>These groups contain types that allow clients and the Remote Data merger module to exchange
    /// relevant information about the format of the Detail data, NOAH v4 parameters etc. </description>
    /// </item>
    /// <item>
    /// <term>Measurement, Calibration, and Acquisition types of groups
    /// These are used for transmitting data in a historic context  from client applications to remote (persistent) storage.
    /// </term>
    /// <description>This contains collections such as REFIT Measurements, Tone and Noise calibration data etc.</description>
    /// </item>
    /// </list>
    /// This manner of using non-explicit names for properties allows for a very great degree of flexibility in both
    /// the client and service applications, in that they only need to understand the names they are interested in,
    /// and other applications may provide more properties without impacting the application at hand. In continuation,
    /// it is perfectly fine to only have a subset of the many possible properties that an HIID can have. Furthermore
    /// through explicit support for nested structures within the properties, this approach will match more cumbersome
    /// explicit serialization with all names explicitly specified.
    /// </para>
    /// <para>
    /// Sub-collections are sometimes identified with a subname otherwise nested in the main collection of properties.
    /// For instance, name AuxDetailContainer_Frequencies has AuxDetailContainer as subname and Frequencies as the contained property.
    /// In the context of NOAH 4 parameters, which are of the form "P_<Name>_S_<Name>(_1_<Name>(_2_<Name)_3)" the subname is formed
    /// to be the last noah parameter name (S_<Name>(_1_<Name>(_2_<Name)_3)). The respective parameter is to be found by following its
    /// full name down in the target container (a NOAH parameter,  parameter list or partition hierarchy).
    /// </para>
    /// <para>Currently transmitted collections of HIIDs:</para>
    /// <list type="table">
    /// <item>
    /// <term>"ParameterAdapterTargetHiid"</term>
    /// <description>HIID with a NOAH 4 parameter of the current settings_read context</description>
    /// </item>
    /// <item>
    /// <term>"ParameterAdapterDefaultHiid"</term>
    /// <description>HIID with a NOAH 4 parameter of the default settings_read context</description>
    /// </item>
    /// </list>
    /// <para>Similar collections are  available for (large) subsets of NOAH 4 parameters such as:
    /// "MSBasicData", "ToneCal", "Config", "Fitting", "Utilities", "FineTuning", and "DataLog".
    /// These can be retrieved with the client interface method GetParameterAdapterValues.
    /// </para>
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(bool))]
    [System.Runtime.Serialization.KnownType(typeof(DateTime))]
    [System.Runtime.Serialization.KnownType(typeof(double))]
    [System.Runtime.Serialization.KnownType(typeof(int))]
    [System.Runtime.Serialization.KnownType(typeof(double[][]))]
    [System.Runtime.Serialization.KnownType(typeof(int[][]))]
    [System.Runtime.Serialization.KnownType(typeof(string))]
    [System.Runtime.Serialization.KnownType(typeof(uint))]
    [System.Runtime.Serialization.KnownType(typeof(double[]))]
    [System.Runtime.Serialization.KnownType(typeof(int[]))]
    [System.Runtime.Serialization.KnownType(typeof(string[]))]
    [System.Runtime.Serialization.KnownType(typeof(Version))]
    [System.Runtime.Serialization.KnownType(typeof(Dictionary<string, object>))]
    [System.Runtime.Serialization.KnownType(typeof(System.Collections.ObjectModel.ReadOnlyDictionary<string, object>))]
    [System.Runtime.Serialization.KnownType(typeof(KeyValuePair<string, object>[]))]
    public class HiidData
    {
        /// <summary>
        /// The version of the set of well-known names
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Version Version { get; set; }

        /// <summary>
        /// The properties of the set
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.IReadOnlyDictionary<string, object> Properties { get; set; }

        /// <summary>
        /// Copies current Hiid in a deep manner, thereby ensuring that the copy shares nothing with the current instance.
        /// </summary>
        /// <returns>A deep copy of the current instance.</returns>
        public Dictionary<string, object> DeepCopyHiid()
        {
            // Throws if Properties is null, and throws ArgumentException if any value has a type
            // that CopyHiidValue does not list.
            return Properties.ToDictionary(p => p.Key, p => CopyHiidValue(p.Value));
        }

        /// <summary>
        /// Deep copies a provided hiidValue, ensuring the returned value shares no mutable objects.
        /// </summary>
        /// <exception cref="ArgumentException">If passed utilizes a non-supported value type.</exception>
        public static object CopyHiidValue(object hiidValue)
        {
            // Every type accepted here should also be a KnownType on HiidData, or it will fail to
            // serialize even though it copies.
            switch (hiidValue)
            {
                // Value types and strings are returned as they are, because a boxed value cannot
                // be changed and a string is immutable.
                case bool boolValue: return boolValue;
                case string stringValue: return stringValue;
                case int intValue: return intValue;
                case uint uintValue: return uintValue;
                case double doubleValue: return doubleValue;
                case DateTime dateTimeValue: return dateTimeValue;
                // Version is a class, so it is cloned to keep the copy from sharing the instance.
                case Version versionValue: return (Version)(versionValue.Clone());
                case string[] stringArrayValue: return stringArrayValue.ToArray();
                case int[] intArrayValue: return (int[])(intArrayValue.ToArray());
                case double[] doubleArrayValue: return (double[])(doubleArrayValue.ToArray());
                // Jagged arrays are copied row by row; copying only the outer array would leave
                // the inner rows shared.
                case int[][] intArrayArrayValue: return intArrayArrayValue.Select(row => row.ToArray()).ToArray();
                case double[][] doubleArrayArrayValue: return doubleArrayArrayValue.Select(row => row.ToArray()).ToArray();
                // Nested key/value arrays are copied recursively, so nesting of any depth is
                // copied, and an unsupported value at any level throws.
                case KeyValuePair<string, object>[] hiidValueArray: return
                        hiidValueArray.Select(innerKeyValuePair => new KeyValuePair<string, object>(innerKeyValuePair.Key, CopyHiidValue(innerKeyValuePair.Value))).ToArray();
                // The null case must stay above default, which calls GetType on the value and
                // would fail on null.
                case null: return null;
                default: throw new ArgumentException($"Value type '{hiidValue.GetType()}' is not supported");
            }
        }
    }
}
