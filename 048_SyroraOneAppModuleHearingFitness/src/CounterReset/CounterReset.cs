/*
 * Storable record, through IStoreable, of one counter reset for a serial number. It keeps the
 * reset time and the ids of the last daily, monthly and fitting counters before the reset.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;

public class CounterReset : IStoreable
{
  public CounterReset(
    Guid id,
    string serialNumber,
    DateTimeOffset resetDate,
    Guid? lastDailyCounterIdBeforeReset,
    Guid? lastMonthlyCounterIdBeforeReset,
    Guid? lastFittingCounterIdBeforeReset
  )
  {
    Id = id;
    SerialNumber = serialNumber;
    ResetDate = resetDate;
    LastDailyCounterIdBeforeReset = lastDailyCounterIdBeforeReset;
    LastMonthlyCounterIdBeforeReset = lastMonthlyCounterIdBeforeReset;
    LastFittingCounterIdBeforeReset = lastFittingCounterIdBeforeReset;
  }

  public Guid Id { get; }
  public string SerialNumber { get; }
  public DateTimeOffset ResetDate { get; }
  /// <summary>
  /// These three ids are nullable, so a reset with no earlier counter of a given kind can hold null
  /// for that kind.
  /// </summary>
  public Guid? LastDailyCounterIdBeforeReset { get; }
  public Guid? LastMonthlyCounterIdBeforeReset { get; }
  public Guid? LastFittingCounterIdBeforeReset { get; }
}
