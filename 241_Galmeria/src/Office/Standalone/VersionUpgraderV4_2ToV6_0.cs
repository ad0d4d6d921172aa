/*
 * Upgrades a standalone database from 4.2 to 6.0, the last step in the chain. It adds an
 * AudibleContrastThreshold column of type double to Audiogram and sets the version row of
 * MetaInformation to "6.0". Upgrade keeps the connection and transaction in properties for the two
 * helpers and commits after both succeed. It returns false with an error log entry when a
 * DbException occurs.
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
    public class VersionUpgraderV4_2ToV6_0 : IVersionUpgrader
    {
        private const string TargetVersion = "6.0";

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

                // An exception before Commit leaves the transaction uncommitted, and disposing it
                // rolls back, so the column is never added without the version change.
                using (DbTransaction transaction = this.Transaction = connection.BeginTransaction())
                {
                    this.AlterTable();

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
                // The false result makes DbUpgradeManager throw a StandAloneDaoException that
                // names this step's versions.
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

        private void AlterTable()
        {
            new Batch
                {
                    // The column is added without NOT NULL or a default, so existing Audiogram
                    // rows hold null in it.
                    Commands =
                        {
                            new BatchCommand("ALTER TABLE [Audiogram] ADD [AudibleContrastThreshold] double")
                        }
                }.Execute(Transaction);
        }

        private void UpdateVersion()
        {
            var command = Connection.CreateCommand();
            command.CommandText = "UPDATE MetaInformation\n" +                             "SET MetaValue=@MetaValue\n" +
                                "WHERE MetaKey = @MetaKey";
            command.Transaction = Transaction;

            var parameter = command.CreateParameter();
            parameter.ParameterName = "@MetaValue";
            parameter.Value = TargetVersion;
            command.Parameters.Add(parameter);

            parameter = command.CreateParameter();
            parameter.ParameterName = "@MetaKey";
            parameter.Value = "version";
            command.Parameters.Add(parameter);
            // Zero matched rows are not treated as an error.
            command.ExecuteNonQuery();
        }
    }
}
