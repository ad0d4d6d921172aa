/*
 * Reads and writes hearing-fitness counter records in SQLite. Each public method runs its SQL
 * through m_connectionProvider.RunCommandAsync and passes the same m_semaphore to every call.
 * Queries are built with the fluent CounterQueryCommandBuilder (columns, filters, ordering, limit,
 * then Build), and rows are turned into objects with ReadCounter or ReadSessionable. Insert and
 * update return the stored instance, or null when SQLite rejects the command, and then signal
 * m_changed. PutAsync reads the id first and uses that result to choose between an insert and an
 * update.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Counter;

internal sealed partial class CounterRepository : ICounterRepository
{
    /// <summary>
    /// The connection provider and the semaphore are passed together to every RunCommandAsync call.
    /// The alias provider goes to both the query builder and the row readers.
    /// </summary>
    private readonly ISqliteConnectionProvider m_connectionProvider;
    private readonly IAliasProvider m_aliasProvider;
    private readonly IStorageSemaphore m_semaphore;

    public CounterRepository(ISqliteConnectionProvider connectionProvider, IAliasProvider aliasProvider, IStorageSemaphore semaphore)
    {
        m_connectionProvider = connectionProvider;
        m_aliasProvider = aliasProvider;
        m_semaphore = semaphore;
    }

    /// <summary>
    /// Looks up one counter by id with all columns. Limit(1) and a single Read mean at most one row
    /// is materialised, and an empty result returns null.
    /// </summary>
    public Task<Contracts.Counter.Counter?> GetAsync(Guid id)
    {
        return m_connectionProvider.RunCommandAsync(command =>
        {
            var builder = new CounterQueryCommandBuilder(command, m_aliasProvider);
            using var reader = builder.IncludeAll()
                                      .WithId(id)
                                      .Limit(1)
                                      .Build()
                                      .ExecuteReader();
            if (reader.Read())
            {
                return reader.ReadCounter(m_aliasProvider);
            }

            return null;
        }, m_semaphore);
    }

    public Task<IEnumerable<Contracts.Counter.Counter>> GetAsync()
    {
        // The explicit type argument makes the lambda's List<Counter> return type up to
        // IEnumerable<Counter>, which the method signature requires.
        return m_connectionProvider.RunCommandAsync<IEnumerable<Contracts.Counter.Counter>>(command =>
        {
            var builder = new CounterQueryCommandBuilder(command, m_aliasProvider);
            var result = new List<Contracts.Counter.Counter>();
            // No filter and no limit, so every row in the counter table set is read.
            using var reader = builder.IncludeAll()
                                      .Build()
                                      .ExecuteReader();

            while (reader.Read())
            {
                var counter = reader.ReadCounter(m_aliasProvider);
                // A null from ReadCounter ends the scan, so rows after it are not returned even if
                // the reader has more.
                if (counter == null)
                {
                    break;
                }

                result.Add(counter);
            }

            return result;
        }, m_semaphore);
    }

    /// <summary>
    /// Inserts the value as given and returns that same instance. A SqliteException, such as a
    /// constraint violation, produces a null result instead of a faulted task. NotifyChanged then
    /// runs as a thread-pool continuation once the command finishes, and the returned task's result
    /// is whatever NotifyChanged returns.
    /// </summary>
    public Task<Contracts.Counter.Counter?> InsertAsync(Contracts.Counter.Counter value)
    {
        return m_connectionProvider.RunCommandAsync(command =>
        {
            var builder = new CounterInsertCommandBuilder(command);
            try
            {
                builder.Build(value)
                       .ExecuteNonQuery();
            }
            catch (Microsoft.Data.Sqlite.SqliteException)
            {
                return null;
            }

            return value;
        }, m_semaphore).ContinueWith(NotifyChanged, TaskScheduler.Default);
    }

    /// <summary>
    /// Upserts by id. If GetAsync finds no row, InsertAsync does the write and its own
    /// notification. Otherwise the row is rewritten through CounterUpdateCommandBuilder.
    /// </summary>
    public async Task<Contracts.Counter.Counter?> PutAsync(Contracts.Counter.Counter value)
    {
        var existing = await GetAsync(value.Id);
        if (existing == null)
        {
            return await InsertAsync(value);
        }

        var result = await m_connectionProvider.RunCommandAsync(command =>
        {
            var builder = new CounterUpdateCommandBuilder(command);
            try
            {
                builder.Build(value)
                       .ExecuteNonQuery();
            }
            catch (Microsoft.Data.Sqlite.SqliteException)
            {
                return null;
            }

            return value;
        }, m_semaphore);
        // This signal also fires when the update returned null because of a SqliteException.
        m_changed.OnNext(System.Reactive.Unit.Default);
        return result;
    }

    /// <summary>
    /// Deletes by id without catching SqliteException. In the continuation, GetResult rethrows any
    /// failure of the delete, so the returned task faults and m_changed is signalled only after a
    /// successful delete.
    /// </summary>
    public Task DeleteAsync(Guid id)
    {
        return m_connectionProvider.RunCommandAsync(command =>
        {
            var builder = new CounterDeleteCommandBuilder(command);
            builder.Build(id)
                   .ExecuteNonQuery();
        }, m_semaphore).ContinueWith(delete => { delete.GetAwaiter().GetResult(); m_changed.OnNext(System.Reactive.Unit.Default); }, TaskScheduler.Default);
    }

    /// <summary>
    /// Finds one counter for the serial number and sampling type at the end of the order that
    /// OrderBySessionCounter(true) selects; GetFirstSessionableAfter uses the opposite flag.
    /// </summary>
    public Task<Contracts.Counter.Counter?> GetLastCounterFor(string serialNumber, SamplingType samplingType,
                                                              CancellationToken token = new CancellationToken())
    {
        return m_connectionProvider.RunCommandAsync(command =>
        {
            var builder = new CounterQueryCommandBuilder(command, m_aliasProvider);
            var result = builder.IncludeAll()
                                .WithSamplingType(samplingType)
                                .WithSerialNumber(serialNumber)
                                .OrderBySessionCounter(true)
                                .Limit(1)
                                .Build();

            // The token is checked once, after the command is built and before it executes; a
            // cancellation after this point does not stop the read.
            token.ThrowIfCancellationRequested();
            using var reader = result.ExecuteReader();
            if (!reader.Read())
            {
                return null;
            }

            return reader.ReadCounter(m_aliasProvider);
        }, m_semaphore);
    }

    /// <summary>
    /// Returns only the sessionable part of a single Past sample for the serial number.
    /// WithSessionIncrementalIds gets no ids here, and the final-session-end comparison and the
    /// ordering both use the false flag.
    /// </summary>
    public Task<ISessionable?> GetFirstSessionableAfter(string serialNumber, DateTimeOffset dateTimeOffset,
                                                        CancellationToken token = new CancellationToken())
    {
        return m_connectionProvider.RunCommandAsync(command =>
        {
            var builder = new CounterQueryCommandBuilder(command, m_aliasProvider);
            var result = builder.IncludeSessionable()
                                .WithSamplingType(SamplingType.Past)
                                .WithSerialNumber(serialNumber)
                                .WithSessionIncrementalIds()
                                .WithFinalSessionEndComparison(dateTimeOffset, false)
                                .OrderBySessionCounter(false)
                                .Limit(1)
                                .Build();
            token.ThrowIfCancellationRequested();
            using var reader = result.ExecuteReader();
            if (!reader.Read())
            {
                return null;
            }

            return reader.ReadSessionable(m_aliasProvider);
        }, m_semaphore);
    }

    /// <summary>
    /// Same query as GetFirstSessionableAfter with both flags set to true, so the comparison and
    /// the ordering are reversed and the row on the other side of dateTimeOffset is chosen.
    /// </summary>
    public Task<ISessionable?> GetLastSessionableBefore(string serialNumber, DateTimeOffset dateTimeOffset,
                                                        CancellationToken token = new CancellationToken())
    {
        return m_connectionProvider.RunCommandAsync(command =>
        {
            var builder = new CounterQueryCommandBuilder(command, m_aliasProvider);
            var result = builder.IncludeSessionable()
                                .WithSamplingType(SamplingType.Past)
                                .WithSerialNumber(serialNumber)
                                .WithSessionIncrementalIds()
                                .WithFinalSessionEndComparison(dateTimeOffset, true)
                                .OrderBySessionCounter(true)
                                .Limit(1)
                                .Build();
            token.ThrowIfCancellationRequested();
            using var reader = result.ExecuteReader();
            if (!reader.Read())
            {
                return null;
            }

            return reader.ReadSessionable(m_aliasProvider);
        }, m_semaphore);
    }

    /// <summary>
    /// This overload bounds by session incremental id instead of by time, so
    /// WithSessionIncrementalIdComparison takes the place of both WithSessionIncrementalIds and the
    /// time comparison.
    /// </summary>
    public Task<ISessionable?> GetLastSessionableBefore(string serialNumber, long id,
                                                        CancellationToken token = new CancellationToken())
    {
        return m_connectionProvider.RunCommandAsync(command =>
        {
            var builder = new CounterQueryCommandBuilder(command, m_aliasProvider);
            var result = builder.IncludeSessionable()
                                .WithSamplingType(SamplingType.Past)
                                .WithSerialNumber(serialNumber)
                                .WithSessionIncrementalIdComparison(id, true)
                                .OrderBySessionCounter(true)
                                .Limit(1)
                                .Build();
            token.ThrowIfCancellationRequested();
            using var reader = result.ExecuteReader();
            if (!reader.Read())
            {
                return null;
            }

            return reader.ReadSessionable(m_aliasProvider);
        }, m_semaphore);
    }

    /// <summary>
    /// Returns full counters for the serial number and sampling type whose session incremental id
    /// is among ids, ordered by the false session-counter flag. The sampling type defaults to
    /// Daily. Because ids is params, the ids come after the token, e.g. (sn, SamplingType.Daily,
    /// token, 3, 4, 5).
    /// </summary>
    public Task<IEnumerable<Contracts.Counter.Counter>> GetCountersBySessionIncrementalIdAscending(string serialNumber,
        SamplingType samplingType = SamplingType.Daily,
        CancellationToken token = new CancellationToken(),
        params long[] ids)
    {
        return m_connectionProvider.RunCommandAsync<IEnumerable<Contracts.Counter.Counter>>(command =>
        {
            var builder = new CounterQueryCommandBuilder(command, m_aliasProvider);
            var result = builder.IncludeAll()
                                .WithSamplingType(samplingType)
                                .WithSerialNumber(serialNumber)
                                .WithSessionIncrementalIds(ids)
                                .OrderBySessionCounter(false)
                                .Build();
            token.ThrowIfCancellationRequested();
            using var reader = result.ExecuteReader();
            var builtCounters = new List<Contracts.Counter.Counter>();
            while (reader.Read())
            {
                var counter = reader.ReadCounter(m_aliasProvider);
                // As in GetAsync(), the first null stops the scan.
                if (counter == null)
                {
                    break;
                }

                builtCounters.Add(counter);
            }

            return builtCounters;
        }, m_semaphore);
    }

    /// <summary>
    /// Sessionable-only variant of the method above, fixed to Past samples. It reads each row with
    /// ReadSessionable and stops at the first null.
    /// </summary>
    public Task<IEnumerable<ISessionable>> GetSessionableBySessionIncrementalIdAscending(string serialNumber,
        CancellationToken token = new CancellationToken(),
        params long[] ids)
    {
        return m_connectionProvider.RunCommandAsync<IEnumerable<ISessionable>>(command =>
        {
            var builder = new CounterQueryCommandBuilder(command, m_aliasProvider);
            var result = builder.IncludeSessionable()
                                .WithSamplingType(SamplingType.Past)
                                .WithSerialNumber(serialNumber)
                                .WithSessionIncrementalIds(ids)
                                .OrderBySessionCounter(false)
                                .Build();
            token.ThrowIfCancellationRequested();
            using var reader = result.ExecuteReader();
            var builtCounters = new List<ISessionable>();
            while (reader.Read())
            {
                var sessionable = reader.ReadSessionable(m_aliasProvider);
                if (sessionable == null)
                {
                    break;
                }

                builtCounters.Add(sessionable);
            }

            return builtCounters;
        }, m_semaphore);
    }
}
