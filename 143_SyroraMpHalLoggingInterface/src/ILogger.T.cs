namespace Syrora.MpHal.LoggingInterface
{
    /// <summary>
    /// Logger whose name is taken from the type T it logs for.
    /// </summary>
    public interface ILogger<T> : ILogger
    {
    }
}
