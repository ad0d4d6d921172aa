// Stand-in for the Weakly library: only the members SoundStudio calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Weakly
{
    /// <summary>
    /// A collection that holds its items weakly; collected items drop out of it.
    /// </summary>
    public class WeakCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<WeakReference<T>> items = new List<WeakReference<T>>();

        public void Add(T item)
        {
            lock (items)
            {
                items.Add(new WeakReference<T>(item));
            }
        }

        public bool Remove(T item)
        {
            lock (items)
            {
                return items.RemoveAll(r => { T alive; return r.TryGetTarget(out alive) && ReferenceEquals(alive, item); }) > 0;
            }
        }

        public void ForEach(Action<T> action)
        {
            foreach (var item in this)
            {
                action(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> alive;
            lock (items)
            {
                items.RemoveAll(r => { T target; return !r.TryGetTarget(out target); });
                alive = items.Select(r => { T target; r.TryGetTarget(out target); return target; }).Where(t => t != null).ToList();
            }

            return alive.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
