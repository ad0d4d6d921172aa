using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.IO;
using System.Text;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Models.Requests
{
    /// <summary>
    /// Contains a data item to be appended to a Core Dump formed by its CoreDumpId and CoreDumpBlob parameters.
    /// </summary>
    [DataContract]
    public class DumpDataItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DumpDataItem" /> class.
        /// This constructor is used for deserialization.
        /// </summary>
        [JsonConstructorAttribute]
        protected DumpDataItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DumpDataItem" /> class.
        /// </summary>
        /// <param name="coreDumpId">The CoreDumpId associated with the data being passed to the API. (required).</param>
        /// <param name="coreDumpBlob">A Base64 encoded JSON string representing one logging instance of the internal state of Hydra2.0. (required).</param>
        public DumpDataItem(long? coreDumpId, string coreDumpBlob)
        {
            if (coreDumpId == null)
            {
                throw new InvalidDataException("CoreDumpId is a required property for DumpDataItem and cannot be null");
            }

            this.CoreDumpId = coreDumpId;
            // to ensure "CoreDumpBlob" is required (not null)
            if (coreDumpBlob == null)
            {
                throw new InvalidDataException("CoreDumpBlob is a required property for DumpDataItem and cannot be null");
            }
            else
            {
                this.CoreDumpBlob = coreDumpBlob;
            }
        }

        /// <summary>
        /// The CoreDumpId associated with the data being passed to the API.
        /// </summary>
        /// <value>The CoreDumpId associated with the data being passed to the API.</value>
        [DataMember(Name = "CoreDumpId", EmitDefaultValue = false)]
        public long? CoreDumpId { get; set; }
        
        /// <summary>
        /// A Base64 encoded JSON string representing one logging instance of the internal state of Hydra2.0.
        /// </summary>
        /// <value>A Base64 encoded JSON string representing one logging instance of the internal state of Hydra2.0.</value>
        [DataMember(Name = "CoreDumpBlob", EmitDefaultValue = false)]
        public string CoreDumpBlob { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class DumpDataItem {\n");
            sb.Append("  CoreDumpId: ").Append(this.CoreDumpId).Append("\n");
            sb.Append("  CoreDumpBlob: ").Append(this.CoreDumpBlob).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
    }
}
