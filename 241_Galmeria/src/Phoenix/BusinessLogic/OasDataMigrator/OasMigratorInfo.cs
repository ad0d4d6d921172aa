/*
 * Serializable progress snapshot for one migrator run, holding client counts, a percentage and an
 * optional report; every property is a data contract member.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

[DataContract]
public class OasMigratorInfo
{
    [DataMember]
    public string MigratorId { get; set; }
    [DataMember]
    public int ClientsTotalToMigrate { get; set; }
    [DataMember]
    public int ClientsLeftToMigrate { get; set; }
    [DataMember]
    public int ClientsMigrationFailed { get; set; }
    [DataMember]
    public int ClientsSuccessfullyMigrated { get; set; }
    [DataMember]
    public int PercentMigrated { get; set; }
    [DataMember]
    public OasMigratorReport OasMigratorReport { get; set; }

    /// <summary>
    /// Copies all seven properties, but the report is shared by reference, so changes to it show in
    /// both the original and the clone.
    /// </summary>
    public OasMigratorInfo Clone()
    {
        return new OasMigratorInfo
        {
            MigratorId = this.MigratorId,
            ClientsTotalToMigrate = this.ClientsTotalToMigrate,
            ClientsLeftToMigrate = this.ClientsLeftToMigrate,
            ClientsMigrationFailed = this.ClientsMigrationFailed,
            ClientsSuccessfullyMigrated = this.ClientsSuccessfullyMigrated,
            PercentMigrated = this.PercentMigrated,
            OasMigratorReport = this.OasMigratorReport
        };
    }
}
