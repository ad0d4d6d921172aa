/*
 * Moves a standalone database marked 5.0 onto the 4.1 line by only rewriting the version row of
 * MetaInformation to "4.1"; no schema statements run. DbUpgradeManager then continues from 4.1
 * through the later steps. The class has no access modifier and is therefore internal.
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
    class VersionUpgraderV5_0ToV4_1 : IVersionUpgrader
    {
        private const string TargetVersion = "4.1";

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

                // The single update still runs in its own transaction, committed here, so logging
                // and rollback behave as in the other upgraders.
                using (DbTransaction transaction = this.Transaction = connection.BeginTransaction())
                {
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
                // A failed update returns false, and the version row keeps its old value because
                // the uncommitted transaction was disposed.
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

        private void UpdateVersion()
        {
            var command = Connection.CreateCommand();
            command.CommandText = "UPDATE MetaInformation\n" +             "SET MetaValue=@MetaValue\n" +             "WHERE MetaKey = @MetaKey";
            // Enlists the update in the transaction started by Upgrade, so Transaction must
            // already be set.
            command.Transaction = Transaction;

            var parameter = command.CreateParameter();
            parameter.ParameterName = "@MetaValue";
            // Parameter values are passed separately from the SQL text, so the version string is
            // never spliced into the statement.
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
