/*
 * REMData holds a spectrum with its modification date; RECDData and REUGData add nothing and only
 * tell the two kinds apart by type.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// REMData
    /// </summary>
    [DataContract]
    public class REMData
    {
        [DataMember]
        public Spectrum Data { get; set; }

        [DataMember]
        public DateTime ModificationDate { get; set; }
    }

    /// <summary>
    /// RECD
    /// </summary>
    [DataContract]
    public class RECDData : REMData
    {
    }

    /// <summary>
    /// REUG
    /// </summary>
    [DataContract]
    public class REUGData : REMData
    {
    }
}
