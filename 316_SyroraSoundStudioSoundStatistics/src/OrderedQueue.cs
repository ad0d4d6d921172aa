/*
 * Follows a stream of observable sequences and keeps the latest value of each live one, most
 * recently announced first. Each new sequence gets a holder that subscribes to it, and announcing
 * a sequence that is already held moves its holder to the front instead of adding a second one.
 * When a sequence completes, its holder is removed and unsubscribed. Enumeration copies the
 * current values under the lock, so callers iterate a snapshot.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

#endregion

namespace Syrora.SoundStudio.SoundStatistics
{
    internal class OrderedQueue<T> : IEnumerable<T>, IDisposable
    {
        private readonly IDisposable mainSubscription;
        private readonly List<ValueHolder> items = new List<ValueHolder>();

        public OrderedQueue(IObservable<IObservable<T>> source)
        {
            this.mainSubscription = source.Subscribe(this.OnNewSequence);
        }

        private class ValueHolder : IDisposable
        {
            private IDisposable sequenceEnded;
            private readonly OrderedQueue<T> parent;

            public ValueHolder(IObservable<T> sequence, OrderedQueue<T> parent)
            {
                this.parent = parent;
                this.SourceSequence = sequence;
                // Scheduler.Immediate delivers values and completion on the thread that produced
                // them.
                sequenceEnded = sequence
                    .ObserveOn(Scheduler.Immediate)
                    .Subscribe(this.OnValueUpdated, this.OnSequenceComplete);
            }

            public IObservable<T> SourceSequence { get; }

            /// <summary>
            /// Stays default(T) until the sequence emits, so a freshly added sequence enumerates as
            /// the default.
            /// </summary>
            public T Value { get; private set; }

            public void Dispose()
            {
                sequenceEnded.Dispose();
            }

            private void OnValueUpdated(T value)
            {
                Value = value;
            }

            private void OnSequenceComplete()
            {
                this.parent.FreeSequence(this);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (items)
            {
                return items.Select(h => h.Value).ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            // The main subscription is ended first so that no new holder is added while the
            // existing ones are disposed.
            this.mainSubscription.Dispose();
            lock (items)
            {
                foreach (var sequence in items)
                {
                    sequence.Dispose();
                }
            }
        }

        private void OnNewSequence(IObservable<T> sequence)
        {
            lock (items)
            {
                // Matching uses reference equality of the sequence objects.
                var holder = items.FirstOrDefault(s => s.SourceSequence == sequence);
                if (holder == null)
                {
                    holder = new ValueHolder(sequence, this);
                }
                else
                {
                    items.Remove(holder);
                }
                items.Insert(0, holder);
            }
        }

        void FreeSequence(ValueHolder holder)
        {
            lock (items)
            {
                // Remove reports false for a holder that is already removed, so each holder is
                // disposed here at most once.
                if (items.Remove(holder))
                {
                    holder.Dispose();
                }
            }
        }
    }
}
