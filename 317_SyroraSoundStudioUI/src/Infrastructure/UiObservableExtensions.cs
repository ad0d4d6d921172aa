using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;

namespace Syrora.SoundStudio.UI
{
    /// <summary>
    /// Observable helpers of the views and view models.
    /// </summary>
    public static class UiObservableExtensions
    {
        /// <summary>Handles the values on the UI thread.</summary>
        public static IDisposable SubscribeOnUi<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.ObserveOn(RxApp.MainThreadScheduler).Subscribe(onNext);
        }

        /// <summary>The property changes of an object as an observable.</summary>
        public static IObservable<PropertyChangedEventArgs> ObservePropertyChange(this INotifyPropertyChanged source)
        {
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                h => source.PropertyChanged += h,
                h => source.PropertyChanged -= h).Select(e => e.EventArgs);
        }

        /// <summary>Disposes the item together with the composite.</summary>
        public static T AddToComposite<T>(this T item, CompositeDisposable composite) where T : IDisposable
        {
            composite.Add(item);
            return item;
        }
    }
}
