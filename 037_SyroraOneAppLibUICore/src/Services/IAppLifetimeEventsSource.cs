/*
 * Contract for app lifetime signals, with helpers that split the background stream into
 * enter-background and enter-foreground events.
 */
using System.Reactive;
using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.UI.Core.Services;

public interface IAppLifetimeEventsSource
{
    bool CurrentlyInBackground { get; }
    IObservable<bool> IsInBackground { get; }
    IObservable<Unit> Terminated { get; }
    IObservable<bool> FocusGained { get; }
    
}

public static class AppLifetimeEventsSourceExtensions {
    /// <summary>
    /// Passes only true values through without removing duplicates, so each repeated true reaches
    /// subscribers.
    /// </summary>
    public static IObservable<bool> WhenEnterBackground(this IAppLifetimeEventsSource source) {
        return source
            .IsInBackground
            .Where(x => x);
    }

    public static IObservable<bool> WhenEnterForeground(this IAppLifetimeEventsSource source) {
        return source
            .IsInBackground
            .Where(x => !x);
    }
}
