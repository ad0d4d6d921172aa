/*
 * Implements the counter-reset repository on SQLite by pairing each operation with one of the
 * command builders. Each method passes a delegate to the connection provider's RunCommandAsync
 * along with the storage semaphore. The delegate lets a builder fill the command it receives,
 * executes it, and maps rows through ReadCounterReset using the same alias provider that produced
 * the column syntax. Reads return null when no row matches, an insert that throws SqliteException
 * gives null, and a put is a delete followed by an insert.
 */
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using System.Collections.Generic;
using System.Data.Common;

namespace Syrora.OneApp.Module.HearingFitness.Storage.CounterReset
{
    public sealed class CounterResetRepository : ICounterResetRepository
    {
        private readonly ISqliteConnectionProvider _connectionProvider;
        private readonly IAliasProvider _aliasProvider;
        /// <summary>
        /// Passed along with every command to RunCommandAsync and shared by all operations of this
        /// repository.
        /// </summary>
        private readonly IStorageSemaphore _semaphore;

        public CounterResetRepository(
            ISqliteConnectionProvider connectionProvider,
            IAliasProvider aliasProvider,
            IStorageSemaphore semaphore)
        {
            _connectionProvider = connectionProvider;
            _aliasProvider = aliasProvider;
            _semaphore = semaphore;
        }

        /// <summary>
        /// Filters on the id and limits the result to one row. Returns null when the reader has no
        /// row.
        /// </summary>
        public Task<Contracts.CounterReset.CounterReset> GetAsync(Guid id) =>
            _connectionProvider.RunCommandAsync(
                command => {
                    var commandBuilder = new CounterResetQueryCommandBuilder(command, _aliasProvider);

                    using (var reader = commandBuilder
                               .WithId(id)
                               .Limit(1)
                               .Build()
                               .ExecuteReader())
                    {
                        return reader.Read() ? reader.ReadCounterReset(_aliasProvider) : null!;
                    }
                },
                _semaphore);

        /// <summary>
        /// Selects all rows with no filter or ordering, so the list comes back in whatever order
        /// SQLite returns. If ReadCounterReset gives null for a row, reading stops there and the
        /// rows already read are kept.
        /// </summary>
        public Task<IEnumerable<Contracts.CounterReset.CounterReset>> GetAsync() =>
            _connectionProvider.RunCommandAsync<IEnumerable<Contracts.CounterReset.CounterReset>>(
                command => {
                    var commandBuilder = new CounterResetQueryCommandBuilder(command, _aliasProvider);

                    var resultSet = new List<Contracts.CounterReset.CounterReset>();
                    using (var reader = commandBuilder.Build().ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (reader.ReadCounterReset(_aliasProvider) is not { } current)
                            {
                                break;
                            }

                            resultSet.Add(current);
                        }

                        return resultSet;
                    }
                },
                _semaphore);

        /// <summary>
        /// On success this returns the value it was given. If executing the insert throws
        /// SqliteException, it returns null; other exception types are not caught here.
        /// </summary>
        public Task<Contracts.CounterReset.CounterReset> InsertAsync(Contracts.CounterReset.CounterReset value) =>
            _connectionProvider.RunCommandAsync(
                command => {
                    var commandBuilder = new CounterResetInsertCommandBuilder(command);
                    try
                    {
                        commandBuilder.Build(value).ExecuteNonQuery();
                    }
                    catch (SqliteException _)
                    {
                        return default;
                    }
                    
                    return value;
                },
                _semaphore);

        /// <summary>
        /// Replaces a row by id. The delete runs first so the insert does not meet an existing row
        /// with the same id. The result comes from InsertAsync, so null means the insert failed.
        /// </summary>
        public async Task<Contracts.CounterReset.CounterReset> PutAsync(Contracts.CounterReset.CounterReset value)
        {
            await DeleteAsync(value.Id);
            return await InsertAsync(value);
        }

        /// <summary>
        /// Deleting an id that has no row affects zero rows and does not raise an error.
        /// </summary>
        public Task DeleteAsync(Guid id) =>
            _connectionProvider.RunCommandAsync(
                command =>
                {
                    var commandBuilder = new CounterResetDeleteCommandBuilder(command);
                    commandBuilder.Build(id).ExecuteNonQuery();
                }, 
                _semaphore);

        /// <summary>
        /// Sorting by reset_date in ascending order with LIMIT 1 returns the earliest reset stored
        /// for the serial number, or null if there is none.
        /// </summary>
        public Task<Contracts.CounterReset.CounterReset> GetFirstResetFor(string serialNumber) =>
            _connectionProvider.RunCommandAsync(
                command =>
                {
                    var commandBuilder = new CounterResetQueryCommandBuilder(command, _aliasProvider);

                    using (var reader = commandBuilder
                               .WithSerialNumber(serialNumber)
                               .OrderByResetDate()
                               .Limit(1)
                               .Build()
                               .ExecuteReader())
                    {
                        return reader.Read() ? reader.ReadCounterReset(_aliasProvider) : null!;
                    }
                },
                _semaphore);

        /// <summary>
        /// Both the serial number and the reset date must equal the stored values. Returns the
        /// first matching row, or null.
        /// </summary>
        public Task<Contracts.CounterReset.CounterReset> GetResetFor(string serialNumber, DateTimeOffset resetDate) =>
            _connectionProvider.RunCommandAsync(
                command =>
                {
                    var commandBuilder = new CounterResetQueryCommandBuilder(command, _aliasProvider);

                    using (var reader = commandBuilder
                               .WithSerialNumber(serialNumber)
                               .WithResetDate(resetDate)
                               .Limit(1)
                               .Build()
                               .ExecuteReader())
                    {
                        return reader.Read() ? reader.ReadCounterReset(_aliasProvider) : null!;
                    }
                },
                _semaphore);
    }
}
