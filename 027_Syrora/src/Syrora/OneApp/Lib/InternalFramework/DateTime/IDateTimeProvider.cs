/*
 * Clock abstraction for local, UTC and offset times, implemented over the system clock by
 * DateTimeProvider.
 */
namespace Syrora.OneApp.Lib.InternalFramework.DateTime;

public interface IDateTimeProvider
{
    System.DateTime GetCurrent();

    System.DateTime GetCurrentUtc();

    System.DateTime GetToday();

    DateTimeOffset GetOffsetCurrent();

    DateTimeOffset GetOffsetCurrentUtc();
}
