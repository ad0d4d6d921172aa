/*
 * Exposes a single read-only name for usage logging.
 */
namespace Galmeria.Phoenix.CommonUI.Support.DataLogging
{
    public interface IDataLoggingUsageLogging
    {
        string Name { get; }
    }
}
