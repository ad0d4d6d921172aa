using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.Utility
{
    /// <summary>
    /// The three strings are lists kept as single strings; this class never splits them or checks
    /// that their entries line up.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ReadOnlyDictionary<string, double>))]
    [KnownType(typeof(ReadOnlyDictionary<string, int>))]
    [KnownType(typeof(ReadOnlyDictionary<string, string>))]    
    public class BondingList
    {
        [DataMember]
        public string BondingIndexList
        {
            get;
            set;
        }        

        [DataMember]
        public string DeviceTypeList
        {
            get;
            set;
        }

        [DataMember]
        public string AddressList 
        {
            get;
            set;
        }
    }

    [DataContract]
    public class BondingPreservationInformation
    {
        /// <summary>
        /// True if backend succeeded in getting the information
        /// </summary>
        [DataMember]
        public bool ReadStatusOk { get; set; }

        /// <summary>
        /// Is bonding preservation supported by platform
        /// </summary>
        [DataMember]
        public bool IsSupported { get; set; }

        /// <summary>
        /// Has read any data (Will be false if no Bonds exist)
        /// </summary>
        [DataMember]
        public bool HasData { get; set; }

        /// <summary>
        /// 0 = not supported, 1 is initial version of format, 2 add support for "Security" byte in each bonded device
        /// </summary>
        [DataMember]
        public int FormatVersion { get; set; }

        /// <summary>
        /// Data is encoded Base64 of Bonding Preservation Data
        /// </summary>
        [DataMember]
        public string Data { get; set; }
    }
}
