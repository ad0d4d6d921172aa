/*
 * Wraps a subject whose stream the given pipeline shapes once, in the constructor. Each pushed
 * message goes through that pipeline, and onNext gets whatever the pipeline emits.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Syrora.SoundStudio.Observables
{
    /// <summary>
    /// Pushes messages through an observable pipeline (e.g. a throttle) to one handler.
    /// </summary>
    public sealed class ObservableManager<T> : IDisposable
    {
        private readonly Subject<T> messages = new Subject<T>();
        private readonly IDisposable subscription;

        public ObservableManager(Action<T> onNext, Func<IObservable<T>, IObservable<T>> pipeline)
        {
            subscription = pipeline(messages.AsObservable()).Subscribe(onNext);
        }

        public void PushMessage(T message)
        {
            messages.OnNext(message);
        }

        public void Dispose()
        {
            // Detaches the handler before the subject itself is disposed.
            subscription.Dispose();
            messages.Dispose();
        }
    }
}
