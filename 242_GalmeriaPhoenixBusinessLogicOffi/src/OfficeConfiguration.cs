namespace Galmeria.Phoenix.BusinessLogic.Office
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Who connects to the office: the application run's id, the module id (manufacturer and sub-module) and the user.
    /// </summary>
    public partial class OfficeConfiguration
    {
        public OfficeConfiguration()
        {
        }

        public OfficeConfiguration(string applicationGuid, int moduleId, string userName)
        {
            this.ApplicationGuid = applicationGuid;
            this.ModuleId = moduleId;
            this.UserName = userName;
        }

        [DataMember]
        public string ApplicationGuid { get; set; }

        [DataMember]
        public int ModuleId { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }

    public partial class StandaloneDatabaseConfiguration
    {
        public StandaloneDatabaseConfiguration()
        {
        }

        public StandaloneDatabaseConfiguration(string sqliteDatabasePath, MigrationOptions migrationOptions)
        {
            this.SqliteDatabasePath = sqliteDatabasePath;
            this.MigrationOptions = migrationOptions;
        }

        [DataMember]
        public MigrationOptions MigrationOptions { get; set; }
    }

    /// <summary>Whether the standalone database is verified and migrated at the start, and where the migration logs.</summary>
    [DataContract]
    public class MigrationOptions
    {
        public MigrationOptions(bool isMigrationEnabled, string logPath)
        {
            this.IsMigrationEnabled = isMigrationEnabled;
            this.LogPath = logPath;
        }

        [DataMember]
        public bool IsMigrationEnabled { get; set; }

        [DataMember]
        public string LogPath { get; set; }
    }
}
