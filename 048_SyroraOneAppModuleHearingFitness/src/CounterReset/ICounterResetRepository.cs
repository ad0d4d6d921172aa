/*
 * Storage contract for CounterReset records by device serial number, with async lookups of the
 * first reset and of the reset at a given date.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;

public interface ICounterResetRepository : IRepository<CounterReset>
{
    Task<CounterReset> GetFirstResetFor(string serialNumber);
    Task<CounterReset> GetResetFor(string serialNumber, DateTimeOffset resetDate);
}
