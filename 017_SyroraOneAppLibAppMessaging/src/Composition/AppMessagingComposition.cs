using DryIoc;

namespace Syrora.OneApp.Lib.AppMessaging.Composition;

using Syrora.OneApp.Lib.AppMessaging.Contracts;

public static class AppMessagingComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // RegisterMany exposes one singleton under all its interfaces, so start-service and
        // messaging-center share one list.
        registrator.RegisterMany<AppMessagingCenter>(Reuse.Singleton);
        // Registered without reuse, so each resolve builds its own controller and subscription.
        registrator.Register<IUninterruptibleProcessController, UninterruptibleProcessController>();
        // One list of the running uninterruptible processes (firmware update, remote visit) for the whole app.
        registrator.Register<IUninterruptibleProcesses, UninterruptibleProcesses>(Reuse.Singleton);
    }
}
