/*
 * Supplies the local system clock as a shared singleton `IDateTimeProvider`.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[Export(typeof(IDateTimeProvider), IsSingleton = true)]
public class DateTimeProvider : IDateTimeProvider
{
    public DateTime Now => DateTime.Now;
}
