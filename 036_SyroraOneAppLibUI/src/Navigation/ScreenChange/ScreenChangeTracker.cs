/*
 * Shares one Rx subject as both the publisher of screen-type changes and the observable that
 * subscribers read.
 */
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Lib.UI.Navigation.ScreenChange;

internal sealed class ScreenChangeTracker : IScreenChangeTracker, IScreenChangeNotifier
{
    /// <summary>
    /// A plain Subject keeps no history, so subscribers only receive changes made after they
    /// subscribe.
    /// </summary>
    private readonly ISubject<Type> _screenChangeNotifier = new Subject<Type>();

    public IDisposable Subscribe(IObserver<Type> observer)
    {
        return _screenChangeNotifier.Subscribe(observer);
    }

    public void NotifyScreenChange(Type screenType)
    {
        _screenChangeNotifier.OnNext(screenType);
    }
}
