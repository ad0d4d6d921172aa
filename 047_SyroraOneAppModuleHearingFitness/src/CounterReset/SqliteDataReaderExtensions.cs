/*
 * Maps the current row of a SqliteDataReader to a CounterReset, reading each hf_counterreset
 * column under the name the alias provider returns for it.
 */
using System.Data;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Module.HearingFitness.Storage.CounterReset
{
    internal static class SqliteDataReaderExtensions
    {
        public static Contracts.CounterReset.CounterReset? ReadCounterReset(
            this SqliteDataReader reader,
            IAliasProvider aliasProvider
        )
        {
            // Any exception thrown while reading or constructing is caught and turned into null,
            // so a caller cannot tell a missing column from malformed data.
            try
            {
                var id = reader.GetGuid(
                    aliasProvider.AliasColumnName("hf_counterreset", "id")
                );
                var serialNumber = reader.GetString(
                    aliasProvider.AliasColumnName("hf_counterreset", "serial_number")
                );
                var resetDate = reader.GetDateTimeOffset(
                    aliasProvider.AliasColumnName("hf_counterreset", "reset_date")
                );
                // The three last_* columns are read as nullable Guids because the schema lets
                // these foreign keys be NULL when no counter is linked.
                var lastDailyCounterId = reader.GetNullableGuid(
                    aliasProvider.AliasColumnName("hf_counterreset", "last_daily")
                );
                var lastMonthlyCounterId = reader.GetNullableGuid(
                    aliasProvider.AliasColumnName("hf_counterreset", "last_monthly")
                );
                var lastFittingCounterId = reader.GetNullableGuid(
                    aliasProvider.AliasColumnName("hf_counterreset", "last_fitting")
                );

                return new Contracts.CounterReset.CounterReset(
                    id,
                    serialNumber,
                    resetDate,
                    lastDailyCounterId,
                    lastMonthlyCounterId,
                    lastFittingCounterId
                );
            }
            catch
            {
                // Null marks an unreadable row, and the exception itself is discarded.
                return null;
            }
        }
    }
}
