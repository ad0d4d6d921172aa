using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Models.Requests
{
    /// <summary>
    /// StringEnumConverter writes the member name, for example HI rather than 1. No member has the
    /// value 0, so a default ProductCategory holds a number outside the named values.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProductCategoryEnum
    {
        /// <summary>
        /// Enum HI for value: HI
        /// </summary>
        [EnumMember(Value = "HI")]
        HI = 1,

        /// <summary>
        /// Enum TVA3 for value: TVA3
        /// </summary>
        [EnumMember(Value = "TVA3")]
        TVA3 = 2,
        /// <summary>
        /// Enum AC for value: AC
        /// </summary>
        [EnumMember(Value = "AC")]
        AC = 3,

        /// <summary>
        /// Enum PlusC for value: PlusC
        /// </summary>
        [EnumMember(Value = "PlusC")]
        PlusC = 4
    }
 
    /// <summary>
    /// LogCoreDumpDataRequest
    /// </summary>
    [DataContract]
    public class LogCoreDumpDataRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogCoreDumpDataRequest" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        [Obsolete("Should only be used by json serializer")]
        protected LogCoreDumpDataRequest() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="LogCoreDumpDataRequest" /> class.
        /// </summary>
        /// <param name="userIdentity">userIdentity.</param>
        /// <param name="userIdentityProvider">userIdentityProvider.</param>
        /// <param name="hiid">hiid (required).</param>
        /// <param name="productCategory"></param>
        /// <param name="collectionTimestamp">Time for collection of the fitting (required).</param>
        /// <param name="hiidVersion">HIID version. Example: 2021.2.U1 (required).</param>
        /// <param name="esPlatformTargetUid">esPlatformTargetUid (required).</param>
        /// <param name="items">Dump log entries. (required).</param>
        public LogCoreDumpDataRequest(string userIdentity, string userIdentityProvider, HearingInstrumentIdentificationData hiid, ProductCategoryEnum productCategory, string collectionTimestamp, string hiidVersion, string esPlatformTargetUid, List<DumpDataItem> items)
        {
 
            // to ensure "hiid" is required (not null)
            if (hiid == null)
            {
                // The check for hiid runs before ProductCategory is set, so a null hiid throws
                // without touching any property.
                throw new InvalidDataException("HIID is a required property for DumpData and cannot be null");
            }
 
            // ProductCategory is a value type and always has a value; with EmitDefaultValue=false,
            // the data contract serializer omits it only when it equals 0, which no named member
            // does.
            this.ProductCategory = productCategory;

            // to ensure "CollectionTimestamp" is required (not null)
            if (collectionTimestamp == null)
            {
                throw new InvalidDataException("CollectionTimestamp is a required property for DumpData and cannot be null");
            }

            // to ensure "hiidVersion" is required (not null)
            if (hiidVersion == null)
            {
                throw new InvalidDataException("HIIDVersion is a required property for DumpData and cannot be null");
            }
 
            // A null target id is replaced with the text "-1", so this property is never null
            // after this constructor, and it is always emitted even though EmitDefaultValue is
            // false.
            this.EsPlatformTargetUid = esPlatformTargetUid ?? "-1";
            // userIdentity, userIdentityProvider and items have no null check; a null items list
            // stays null and is omitted when serializing.
            this.UserIdentity = userIdentity;
            this.UserIdentityProvider = userIdentityProvider;
            this.Hiid = hiid;
            this.CollectionTimestamp = collectionTimestamp;
            this.HiidVersion = hiidVersion;
            this.Items = items;
        }

        /// <summary>
        /// Gets or Sets ProductCategory
        /// </summary>
        [DataMember(Name="ProductCategory", EmitDefaultValue=false)]
        public ProductCategoryEnum ProductCategory { get; set; }

        /// <summary>
        /// Gets or Sets UserIdentity
        /// </summary>
        [DataMember(Name="UserIdentity", EmitDefaultValue=false)]
        public string UserIdentity { get; set; }

        /// <summary>
        /// Gets or Sets UserIdentityProvider
        /// </summary>
        [DataMember(Name="UserIdentityProvider", EmitDefaultValue=false)]
        public string UserIdentityProvider { get; set; }

        /// <summary>
        /// HIID
        /// </summary>
        /// <value>HIID</value>
        [DataMember(Name="HIID", EmitDefaultValue=false)]
        public HearingInstrumentIdentificationData Hiid { get; set; }

        /// <summary>
        /// Time for collection of the fitting
        /// </summary>
        /// <value>Time for collection of the fitting</value>
        [DataMember(Name="CollectionTimestamp", EmitDefaultValue=false)]
        public string CollectionTimestamp { get; set; }

        /// <summary>
        /// HIID version. Example: 2021.2.U1
        /// </summary>
        /// <value>HIID version. Example: 2021.2.U1</value>
        [DataMember(Name="HIIDVersion", EmitDefaultValue=false)]
        public string HiidVersion { get; set; }

        /// <summary>
        /// Gets or Sets EsPlatformTargetUid
        /// </summary>
        [DataMember(Name="ESPlatformTargetUID", EmitDefaultValue=false)]
        public string EsPlatformTargetUid { get; set; }

        /// <summary>
        /// Dump log entries.
        /// </summary>
        /// <value>Dump log entries.</value>
        [DataMember(Name="Items", EmitDefaultValue=false)]
        public List<DumpDataItem> Items { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class DumpData {\n");
            sb.Append("  UserIdentity: ").Append(UserIdentity).Append("\n");
            sb.Append("  UserIdentityProvider: ").Append(UserIdentityProvider).Append("\n");
            // Hiid has no ToString override in its class, so this appends its type name rather
            // than its fields.
            sb.Append("  HIID: ").Append(Hiid).Append("\n");
            sb.Append("  ProductCategory: ").Append(ProductCategory).Append("\n");
            sb.Append("  CollectionTimestamp: ").Append(CollectionTimestamp).Append("\n");
            sb.Append("  HIIDVersion: ").Append(HiidVersion).Append("\n");
            sb.Append("  ESPlatformTargetUID: ").Append(EsPlatformTargetUid).Append("\n");
            // Items is a List, so this appends the list's type name, not its entries.
            sb.Append("  Items: ").Append(Items).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
    }
}
