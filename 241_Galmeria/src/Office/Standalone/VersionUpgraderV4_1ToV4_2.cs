/*
 * Upgrades a standalone database from 4.1 to 4.2. It widens the Name and SerialNumber columns of
 * RemoteControl to NVARCHAR(64) and then writes "4.2" into the version row of MetaInformation.
 * Both changes run inside one transaction that Upgrade commits. A DbException is logged and
 * reported as false.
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
    public class VersionUpgraderV4_1ToV4_2 : IVersionUpgrader
    {
        private const string TargetVersion = "4.2";

        private DbConnection Connection { get; set; }

        private DbTransaction Transaction { get; set; }

        /// <summary>
        /// log may be null, in which case nothing is logged; when present, every message names the
        /// connection's DataSource.
        /// </summary>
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

                // The local variable and the Transaction property hold the same object. The
                // helpers use the property, and the using block disposes the variable, rolling
                // back anything not yet committed.
                using (DbTransaction transaction = this.Transaction = connection.BeginTransaction())
                {
                    this.AlterTable();

                    // Runs after the column changes within the same transaction, so the stored
                    // version reads 4.2 only once both ALTER statements are committed.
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
                    Commands =
                        {
                            new BatchCommand("ALTER TABLE [RemoteControl] ALTER COLUMN [Name] NVARCHAR(64)"),
                            new BatchCommand("ALTER TABLE [RemoteControl] ALTER COLUMN [SerialNumber] NVARCHAR(64)")
                        }
                }.Execute(Transaction);
        }

        private void UpdateVersion()
        {
            var command = Connection.CreateCommand();
            command.CommandText = "UPDATE MetaInformation\n" +                             "SET MetaValue=@MetaValue\n" +
                                "WHERE MetaKey = @MetaKey";
            // Binds the command to the transaction so the version update is committed together
            // with the column changes.
            command.Transaction = Transaction;

            var parameter = command.CreateParameter();
            parameter.ParameterName = "@MetaValue";
            parameter.Value = TargetVersion;
            command.Parameters.Add(parameter);

            parameter = command.CreateParameter();
            parameter.ParameterName = "@MetaKey";
            parameter.Value = "version";
            command.Parameters.Add(parameter);
            command.ExecuteNonQuery();
        }
    }
}
