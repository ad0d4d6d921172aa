using System;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.CoreDumpManager
{
    /// <summary>
    /// Service contract for listing, fetching and translating core dumps held in a hearing
    /// instrument. Methods that take sessionId and port act on an attached instrument, while
    /// ConvertToJson, TranslateHiidData and TranslateCoreDump work only on the data passed in.
    /// </summary>
    public interface ICoreDumpManager
    {
        /// <summary>
        /// Returns information about available core dumps
        /// </summary>
        Task<CoreDumpInfo> GetCoreDumpInfoAsync(string sessionId, string port);

        /// <summary>
        /// Returns an array of CoreDumps, where the required ids are marked in the coreDumpIds parameter
        /// </summary>
        Task<CoreDump[]> GetCoreDumpDataAsync(string sessionId, string port, params int[] coreDumpIds);

        /// <summary>
        /// Converts a HiidData object into a HIID as a Json
        /// </summary>
        /// <param name="hiidData">The HIID to convert to Json. This is the deserialized data stored in the binary. </param>
        /// <param name="indented">Json will be indented to help readability if true</param>
        string ConvertToJson(HiidData hiidData, bool indented = false);

        /// <summary>
        /// Returns the HIID as a Json for the attached hearing instrument (requires a session to the HI)
        /// </summary>
        string GetHiidDataAsJson(string sessionId, string port);

        /// <summary>
        /// Converts a binary blob, which is HIID data, to an object, then serializes it as Json. And returns the data.
        /// </summary>
        /// <param name="indented">Json will be indented to help readability if true</param>
        string TranslateHiidData(Version hiidVersion, int esPlatformTargetUid, byte[] hiidData, bool indented = false);

        /// <summary>
        /// Does a translation of the raw core dump data
        /// </summary>
        /// <param name="valueFormat">SIMPLE given a HIID like { "Foo": 0x42424242 } will give you the translation { "Foo": 1111638594 }
        /// ENRICHED will giva a HIID like { "Foo": { "value": 0x42424242, "name": "Sensing Element (Front Generic)" } }
        /// ENRICHED_QUERYABLE will giva a HIID like { "data": { "Foo": { "value": 0x42424242, "name": "Sensing Element (Front Generic)" } }, "queryableData": { "Input.Foo": { "value": 0x42424242, "name": "Sensing Element (Front Generic)" } }    
        /// </param>
        /// <param name="indented">Json will be indented to help readability if true</param>
        (string hiidData, string coreDump) TranslateCoreDump(
            string hiidJson, int esPlatformTargetUid, byte[] coreDumpData, ValueFormat valueFormat = ValueFormat.Simple, bool indented = false);

        /// <summary>
        /// Returns the ES_PLATFORM_TARGET_UID for the attached hearing instrument (requires a session to the HI)
        /// </summary>
        int GetEsPlatformTargetUid(string sessionId, string port);
    }

    /// <summary>
    /// Specifics about a core dump stored in the HI
    /// </summary>
    [DataContract]
    public class CoreDumpInfo
    {
        /// <summary>
        /// Id of the most recent core dump. A core dump id starts at 0 and increments for every new core-dump. If Id is 2**31-1 (0x7FFFFFFF) the HI will hit te Fatal State, until the core dump is cleared.  
        /// </summary>
        [DataMember]
        public int LatestCoreDumpId { get; set; }

        /// <summary>
        /// Bit mask of CoreDump ids avaiable - LSB is the earliest core dump available. (not that the size of the type depends on the size of the data structure) 
        /// </summary>
        [DataMember]
        public int AvailableCoreDumps { get; set; }


        /// <summary>
        /// Array - containing the id of each core dump. 
        /// </summary>
        [DataMember]
        public int[] CoreDumpIds { get; set; }
    }

    /// <summary>
    /// Wire contract: DataContractSerializer writes these members by name, so renaming one breaks
    /// clients already built against it. Declaration order also fixes the underlying values
    /// Simple=0, Enriched=1, EnrichedQueryable=2, so reordering changes what a numeric value means.
    /// </summary>
    [DataContract]
    public enum ValueFormat
    {        
        /// <summary>
        /// Without EnumMember a value is not part of the data contract, and serializing it fails at
        /// run time.
        /// </summary>
        [EnumMember]    
        Simple,
        /// <summary>
        /// Each value becomes an object holding the raw value and its name instead of a bare
        /// number.
        /// </summary>
        [EnumMember]            
        Enriched,
        /// <summary>
        /// Keeps the Enriched tree under "data" and adds a flat "queryableData" map whose keys are
        /// dotted paths, as in "Input.Foo".
        /// </summary>
        [EnumMember]            
        EnrichedQueryable,
        Text = 3,
        Integer = 4,
        Float = 5
    }

    /// <summary>
    /// Specifics about a core dump 
    /// </summary>
    [DataContract]
    public class CoreDump
    {
        /// <summary>
        /// The id of the core dump 
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// A byte array containing the core dump data
        /// </summary>
        [DataMember]
        public byte[] Data { get; set; }
    }
}
