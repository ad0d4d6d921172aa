/*
 * Adds name-based and null-aware read helpers to SqliteDataReader. The name overloads find the
 * column ordinal with GetOrdinal and then call the reader's ordinal-based getters. The nullable
 * variants first check IsDBNull by name and return null for a database NULL; otherwise they return
 * the ordinary typed value.
 */
using Microsoft.Data.Sqlite;
using System.Data;

namespace Syrora.OneApp.Module.HearingFitness.Storage
{
    public static class SqliteDataReaderExtensions
    {
        public static DateTimeOffset GetDateTimeOffset(this SqliteDataReader reader, string name)
        {
            var ordinal = reader.GetOrdinal(name);
            return reader.GetDateTimeOffset(ordinal);
        }

        /// <summary>
        /// Null here stands only for a stored NULL. A column name that does not exist still fails
        /// during the lookup rather than returning null.
        /// </summary>
        public static DateTimeOffset? GetNullableDateTimeOffset(this SqliteDataReader reader, string name) =>
            reader.IsDBNull(name) ? null : reader.GetDateTimeOffset(name);

        public static TimeSpan GetTimeSpan(this SqliteDataReader reader, string name)
        {
            var ordinal = reader.GetOrdinal(name);
            return reader.GetTimeSpan(ordinal);
        }

        public static TimeSpan? GetNullableTimeSpan(this SqliteDataReader reader, string name) =>
            reader.IsDBNull(name) ? null : reader.GetTimeSpan(name);

        public static int? GetNullableInt32(this SqliteDataReader reader, string name) =>
            reader.IsDBNull(name) ? null : reader.GetInt32(name);

        public static long? GetNullableInt64(this SqliteDataReader reader, string name) =>
            reader.IsDBNull(name) ? null : reader.GetInt64(name);

        public static Guid? GetNullableGuid(this SqliteDataReader reader, string name) =>
            reader.IsDBNull(name) ? null : reader.GetGuid(name);
    }
}
