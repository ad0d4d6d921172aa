/*
 * Hands out ILogger instances, looked up either by a name or by a type argument.
 */
namespace Syrora.MpHal.LoggingInterface
{
    public interface ILoggerProvider
    {
        ILogger GetLogger(string name);

        ILogger GetLogger<T>();
    }
}
