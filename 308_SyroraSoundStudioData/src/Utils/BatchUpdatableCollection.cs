using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using Syrora.SoundStudio.Registration;
using ReactiveUI;

namespace Syrora.SoundStudio.Data.Utils
{
	/// <summary>
	/// A collection that will not trigger collection events when updating its entries, but that will rather trigger a Replace event
	/// with a an increasing index each time an update occurs. It is up to the callers to listen both to the index and the item when
	/// the event happens. Also, the collection must be initialized with ALL the items at once. Obviously, no insert can be supported
	/// either.
	/// </summary>
	/// <typeparam name="T">The type of items in this collection</typeparam>
	public sealed class BatchUpdatableCollection<T> : IReadOnlyList<T>, INotifyCollectionChanged
	{
		/// <summary>
		/// The array size is fixed at construction, so Count never changes and items can only be
		/// replaced.
		/// </summary>
		private readonly T[] content;
		private readonly IList<int> delayedNotifications;
		private bool delayNotifications;

		/// <summary>
		/// Constructor with pre-defined collection size
		/// </summary>
		/// <param name="size">The size of the collection</param>
		public BatchUpdatableCollection(int size)
		{
			content = new T[size];
			delayedNotifications = new List<int>();
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public int Count
		{
			get { return content.Length; }
		}

		/// <summary>
		/// Each assignment raises a Replace event, or queues its index while notifications are
		/// delayed.
		/// </summary>
		public T this[int index]
		{
			get { return content[index]; }
			set
			{
				content[index] = value;
				OnChange(index);
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < content.Length; i++)
			{
				yield return content[i];
			}
		}

		/// <summary>
		/// Every index set after this call is held until RestoreNotifications sends them as a
		/// single event.
		/// </summary>
		public void DelayNotifications()
		{
			this.delayNotifications = true;
		}

		public void RestoreNotifications()
		{
			// Locks the queue because OnChange may add indexes from another thread while it is
			// sent and cleared.
			lock (delayedNotifications)
			{
				if (delayedNotifications.Count > 0)
				{
					// A single Replace event carries every queued index; an index set twice
					// appears twice, e.g. sets at 2, 5, 2 give [2, 5, 2].
					this.CollectionChanged?.Invoke(
						this,
						new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Replace,
							(IList)this.delayedNotifications,
							(IList)this.delayedNotifications
						)
					);
				}

				this.delayNotifications = false;
				this.delayedNotifications.Clear();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		private void OnChange(int index)
		{
			if (delayNotifications)
			{
				lock (delayedNotifications)
				{
					delayedNotifications.Add(index);
				}
			}
			else
			{
				this.CollectionChanged?.Invoke(
					this,
					new NotifyCollectionChangedEventArgs(
						NotifyCollectionChangedAction.Replace,
						new[] { index },	// new value, that's the old value as well...
						new[] { index }		// old value
					)
				);
			}
		}
	}
}
