/*
 * Declares an interface whose implementations supply the current date and time as one read-only
 * value.
 */
namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine;

public interface IDateTimeProvider
{
    public DateTime Now { get; }
}
