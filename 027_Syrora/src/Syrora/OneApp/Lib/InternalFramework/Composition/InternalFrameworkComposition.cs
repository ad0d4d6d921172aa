/*
 * Registers the framework's queues, clock and JSON wrapper with a DryIoc registrator, so Configure
 * has to run before any of them is resolved.
 */
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Json;
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using DryIoc;

namespace Syrora.OneApp.Lib.InternalFramework.Composition;

public static class InternalFrameworkComposition
{
    public static void Configure(IRegistrator registrator)
    {
        registrator.Register<IAsyncQueue, AsyncQueue>();
        // Singleton reuse means every INavigationQueue resolve shares one AsyncQueue, an instance
        // apart from those resolved through IAsyncQueue.
        registrator.Register<INavigationQueue, AsyncQueue>(Reuse.Singleton);
        registrator.Register<IDateTimeProvider, DateTimeProvider>();

        registrator.RegisterMany<JsonWrapper>();
    }
}
