using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HalDataTypes
{
    /// <summary>
    /// Representation of an instrument that is connected over a wired physical (or virtual) connection, e.g. USB, IrDA, Bluetooth or just serial.
    /// The interpretation of the data depends on the firmware version.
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
    [KnownType(typeof(object[]))]
    [KnownType(typeof(Version))]
    [KnownType(typeof(Dictionary<string, object>))]
    [KnownType(typeof(ReadOnlyDictionary<string, object>))]
    public class DetectedInstrument : DetectedInstrumentBase
    {
        /// <summary>
        /// The interpretation of the data depends on the firmware version.
        /// <para>Version to HipcVersion conversion is via: HipcVersion.Convert</para>
        /// </summary>
        [DataMember]
        public Version Version { get; set; }

        /// <summary>
        /// Indicates whether recoverable settings are associated with the detected instrument.
        /// </summary>
        [DataMember]
        public bool RecoverableSettingsFound { get; set; }

        /// <summary>
        /// Detected information as read from the instrument.
        /// </summary>
        [DataMember]
        public IReadOnlyDictionary<string, object> DetectInformation { get; set; }
    }
}
