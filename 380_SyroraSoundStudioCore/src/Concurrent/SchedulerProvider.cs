/*
 * Hands out the Rx task-pool scheduler as the default, through one shared container instance.
 */
using System.Reactive.Concurrency;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Concurrent
{
    [Component(Lifecycle.Singleton)]
    internal sealed class SchedulerProvider : ISchedulerProvider
    {
        public IScheduler Default => TaskPoolScheduler.Default;
    }
}
