/*
 * Reads the system clock behind IDateTimeProvider: local and UTC now as DateTime or
 * DateTimeOffset, and today's local date at midnight, so callers can be handed another clock.
 */
namespace Syrora.OneApp.Lib.InternalFramework.DateTime;

public sealed class DateTimeProvider : IDateTimeProvider
{
    public System.DateTime GetCurrent()
    {
        return System.DateTime.Now;
    }

    public System.DateTime GetCurrentUtc()
    {
        return System.DateTime.UtcNow;
    }

    public System.DateTime GetToday()
    {
        return System.DateTime.Today;
    }

    public DateTimeOffset GetOffsetCurrent()
    {
        return DateTimeOffset.Now;
    }

    public DateTimeOffset GetOffsetCurrentUtc()
    {
        return DateTimeOffset.UtcNow;
    }
}
