/*
 * Turns the background-state stream into a message source: while the app is in the background,
 * observers get the one shared message instance, and on return to the foreground they get null.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.UI.Core.Services;

namespace Syrora.OneApp.Lib.UI.AppLifetime;

public sealed class AppSentToBackgroundMessageSource(IAppLifetimeEventsSource appLifetimeEventsSource)
    : IAppMessageSource<AppSentToBackgroundMessage>
{
    private readonly AppSentToBackgroundMessage _message = new AppSentToBackgroundMessage();

    public IDisposable Subscribe(IObserver<AppSentToBackgroundMessage?> observer)
    {
        // DistinctUntilChanged drops repeats, so the input true, true, false yields the message
        // once and then null once.
        return appLifetimeEventsSource.IsInBackground.
            Select(x => x ? _message : null).
            DistinctUntilChanged().
            Subscribe(observer);
    }
}
