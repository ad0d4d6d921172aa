/*
 * Wraps a source with TakeUntil so that Interrupt completes every subscription made through it so
 * far; the subject replays nothing, so later subscribers receive values until the next Interrupt.
 * After Dispose, Interrupt throws ObjectDisposedException.
 */
#region

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;

#endregion

namespace Syrora.SoundStudio.SoundStatistics
{
    internal class InterruptibleObservable<T> : IObservable<T>, IDisposable
    {
        private IObservable<T> source;

        private Subject<Unit> interrupt = new Subject<Unit>();

        public InterruptibleObservable(IObservable<T> source)
        {
            this.source = source.TakeUntil(interrupt);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return source.Subscribe(observer);
        }

        public void Interrupt()
        {
            interrupt.OnNext(Unit.Default);
        }

        public void Dispose()
        {
            interrupt.Dispose();
        }


    }
}
