/*
 * Upgrades a standalone database from schema version 4.0 to 4.1 within one transaction. Upgrade
 * first stores the connection and a new transaction in properties. AddTable then creates the
 * InSituRECDMeasurement table with its keys, and UpdateVersion writes "4.1" to the version row of
 * MetaInformation. Only after both does Upgrade commit. A DbException becomes a false result plus
 * an error log entry.
 */
#region Usings

#region System usings

using System.Globalization;
using System.Data.Common;

#endregion

#region Other

using Galmeria.Phoenix.ApplicationService.LoggingService;

#endregion

#endregion

namespace Galmeria.Office.Standalone
{
    public class VersionUpgraderV4_0ToV4_1 : IVersionUpgrader
    {
        private const string TargetVersion = "4.1";

        /// <summary>
        /// Set by Upgrade before the helpers run, because AddTable and UpdateVersion read the
        /// connection and transaction only from these properties.
        /// </summary>
        private DbConnection Connection { get; set; }

        private DbTransaction Transaction { get; set; }

        public bool Upgrade(DbConnection connection, ILoggable log)
        {
            bool success = true;
            try
            {
                if (log != null)
                {
                    log.Log().Info(string.Format(
                        CultureInfo.InvariantCulture,
                        "Upgrading {0} to version {1}",
                        connection.DataSource,
                        TargetVersion));
                }

                this.Connection = connection;

                // BeginTransaction needs an open connection. If a command fails before Commit, the
                // using block disposes the uncommitted transaction, which rolls it back, so the
                // new table and the version number are applied together or not at all.
                using (DbTransaction transaction = this.Transaction = connection.BeginTransaction())
                {
                    this.AddTable();
                    this.UpdateVersion();

                    this.Transaction.Commit();

                    if (log != null)
                    {
                        log.Log().Info(string.Format(
                            CultureInfo.InvariantCulture,
                            "Upgrade of {0} succeeded",
                            connection.DataSource));
                    }
                }
            }
            catch (DbException e)
            {
                // Only DbException is caught; any other exception leaves Upgrade and reaches the
                // caller of DoUpgrade.
                success = false;
                if (log != null)
                {
                    log.Log().Error(string.Format(
                        CultureInfo.InvariantCulture,
                        "Upgrade of {0} failed",
                        connection.DataSource + " " + e.Message));
                }
            }
            return success;
        }

        private void AddTable()
        {
            new Batch
                {
                    // The table is created before the constraints that refer to it, and the
                    // foreign key needs the Client table to exist already.
                    Commands =
                        {
                            new BatchCommand("CREATE TABLE [InSituRECDMeasurement] ( [InSituRECDMeasurementId] int NOT NULL IDENTITY (1,1), [Data] ntext NULL, [DateCreated] datetime NOT NULL, [DataFormatVersion] int NULL DEFAULT NULL, [ClientId] int NULL, [Description] nvarchar(64) NULL )"),
                            new BatchCommand("ALTER TABLE [InSituRECDMeasurement] ADD CONSTRAINT [PK__InSituRECDMeasurement] PRIMARY KEY ([InSituRECDMeasurementId])"),
                            new BatchCommand("ALTER TABLE [InSituRECDMeasurement] ADD CONSTRAINT [FK__InSituRECDMeasurement__Client] FOREIGN KEY ([ClientId]) REFERENCES [Client]([ClientId]) ON DELETE NO ACTION ON UPDATE NO ACTION")
                        }
                }.Execute(Transaction);
        }

        private void UpdateVersion()
        {
            var command = Connection.CreateCommand();
            command.CommandText = "UPDATE MetaInformation\n" +             "SET MetaValue=@MetaValue\n" +             "WHERE MetaKey = @MetaKey";
            // Enlists the command in the open transaction so the version change commits or rolls
            // back together with the new table.
            command.Transaction = Transaction;

            var parameter = command.CreateParameter();
            parameter.ParameterName = "@MetaValue";
            parameter.Value = TargetVersion;
            command.Parameters.Add(parameter);

            parameter = command.CreateParameter();
            parameter.ParameterName = "@MetaKey";
            parameter.Value = "version";
            command.Parameters.Add(parameter);
            // The affected row count is ignored; if no row has MetaKey "version", nothing is
            // written and no error is raised.
            command.ExecuteNonQuery();
        }
    }
}
