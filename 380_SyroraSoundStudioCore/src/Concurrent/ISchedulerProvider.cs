using System.Reactive.Concurrency;

namespace Syrora.SoundStudio.Concurrent
{
    /// <summary>
    /// The schedulers background work runs on; tests give their own.
    /// </summary>
    public interface ISchedulerProvider
    {
        IScheduler Default { get; }
    }
}
