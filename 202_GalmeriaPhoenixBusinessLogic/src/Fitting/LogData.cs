using System.Collections.ObjectModel;

namespace Galmeria.Phoenix.BusinessLogic.Fitting
{
    /// <summary>
    /// Contains information read from device
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(ReadOnlyDictionary<string, double>))]
    [System.Runtime.Serialization.KnownType(typeof(ReadOnlyDictionary<string, int>))]
    [System.Runtime.Serialization.KnownType(typeof(ReadOnlyDictionary<string, string>))]
    public class LoggedUsageData
    {
        /// <summary>
        /// Gets or sets the double values.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.IReadOnlyDictionary<string, double> DoubleValues { get; set; }

        /// <summary>
        /// Gets or sets the integer values.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.IReadOnlyDictionary<string, int> IntValues { get; set; }

        /// <summary>
        /// Gets or sets the string values.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.IReadOnlyDictionary<string, string> StringValues { get; set; }
    }


    /// <summary>
    /// Contains information read from device
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [System.Runtime.Serialization.KnownType(typeof(ReadOnlyDictionary<string, double>))]
    [System.Runtime.Serialization.KnownType(typeof(ReadOnlyDictionary<string, int>))]
    [System.Runtime.Serialization.KnownType(typeof(ReadOnlyDictionary<string, string>))]
    public class LoggedVCData
    {
        /// <summary>
        /// Gets or sets the double values.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.IReadOnlyDictionary<string, double> DoubleValues { get; set; }

        /// <summary>
        /// Gets or sets the integer values.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.IReadOnlyDictionary<string, int> IntValues { get; set; }

        /// <summary>
        /// Gets or sets the string values.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.IReadOnlyDictionary<string, string> StringValues { get; set; }
    }
}
