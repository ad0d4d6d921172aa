using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    /// <summary>
    /// A class that holds the trimmer specification as it is stored in the configuration files.
    /// </summary>
    [DataContract]
    public class TrimmerSpecRepository
    {
        /// <summary>
        /// Gets or sets the list of basic trimmers.
        /// </summary>
        [DataMember]
        public TrimmerSpec[] Trimmers { get; set; }
        /// <summary>
        /// Gets or sets the list of matrix trimmers.
        /// </summary>
        [DataMember]
        public MatrixTrimmerConfig[] MatrixConfig { get; set; }
        /// <summary>
        /// Gets or sets the list of string trimmers.
        /// </summary>
        [DataMember]
        public StringTrimmerConfig[] StringConfig { get; set; }
        /// <summary>
        /// Gets or sets the list of range trimmers.
        /// </summary>
        [DataMember]
        public RangeTrimmerConfig[] RangeConfig { get; set; }
    }
}
