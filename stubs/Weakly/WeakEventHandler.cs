// Stand-in for the Weakly library: only the members SoundStudio calls.
using System;
using System.ComponentModel;

namespace Weakly
{
    /// <summary>
    /// Subscribes handlers that do not keep their target alive.
    /// </summary>
    public static class WeakEventHandler
    {
        public static IDisposable RegisterPropertyChangedWeak<TTarget>(
            this INotifyPropertyChanged source, TTarget target, Action<TTarget, object, PropertyChangedEventArgs> handler)
            where TTarget : class
        {
            var subscription = new PropertyChangedSubscription<TTarget>(source, target, handler);
            source.PropertyChanged += subscription.OnPropertyChanged;
            return subscription;
        }

        private sealed class PropertyChangedSubscription<TTarget> : IDisposable where TTarget : class
        {
            private readonly INotifyPropertyChanged source;
            private readonly WeakReference<TTarget> target;
            private readonly Action<TTarget, object, PropertyChangedEventArgs> handler;

            public PropertyChangedSubscription(INotifyPropertyChanged source, TTarget target, Action<TTarget, object, PropertyChangedEventArgs> handler)
            {
                this.source = source;
                this.target = new WeakReference<TTarget>(target);
                this.handler = handler;
            }

            public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                TTarget alive;
                if (target.TryGetTarget(out alive))
                {
                    handler(alive, sender, e);
                }
                else
                {
                    Dispose();
                }
            }

            public void Dispose()
            {
                source.PropertyChanged -= OnPropertyChanged;
            }
        }
    }
}
