/*
 * A collection of disposables that disposes every item, in enumeration order, when it is disposed
 * itself.
 */
using System;
using System.Collections.ObjectModel;

namespace Galmeria.Phoenix.CommonUI.Support.Collection
{
    public class DisposableCollection<T> : Collection<T>, IDisposable where T : IDisposable
    {
        public DisposableCollection()
        {
        }

        public DisposableCollection(params T[] items) : base(items)
        {
        }

        /// <summary>
        /// Items stay in the collection afterwards, so calling Dispose again disposes each one a
        /// second time.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in this)
            {
                item.Dispose();
            }
        }
    }
}
