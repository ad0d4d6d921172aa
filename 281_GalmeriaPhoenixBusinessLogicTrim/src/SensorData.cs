/*
 * Declares serializable session payloads, each pairing a SessionId with an array of trimmer,
 * matrix trimmer, delta or metadata records; all but the delta contract also carry query strings.
 * The DataContract and DataMember attributes mark which properties the DataContractSerializer
 * writes.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager
{
    [DataContract]
    class TrimmerSensorData
    {
        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public string[] Queries { get; set; }

        [DataMember]
        public Trimmer[] Trimmers { get; set; }
    }

    [DataContract]
    class MatrixTrimmerSensorData
    {
        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public string[] Queries { get; set; }

        [DataMember]
        public MatrixTrimmer[] Trimmers { get; set; }
    }

    [DataContract]
    class MatrixTrimmerDeltaSensorData
    {
        [DataMember]
        public string SessionId { get; set; }

        /// <summary>
        /// Deltas carry no Queries array, so the session id is the only other member serialized
        /// with them.
        /// </summary>
        [DataMember]
        public MatrixTrimmerDelta[] MatrixDeltas { get; set; }
    }

    [DataContract]
    class TrimmerMetaDataSensorData
    {
        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public string[] Queries { get; set; }

        [DataMember]
        public Galmeria.Phoenix.BusinessLogic.TrimmerManager.TrimmerMetaData[] MetaData { get; set; }
    }
}
