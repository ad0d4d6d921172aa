/*
 * Wraps a plain Dictionary and reports each change to bindings. Every mutating path (the indexer
 * setter, both Add overloads, both Remove overloads and Clear) ends in OnChanged. OnChanged raises
 * one CollectionChanged event, then property changes for Count, Keys, Values and the indexer.
 * Reads pass straight to the inner dictionary, so its exceptions and enumeration order apply.
 * Calls that change nothing raise no events, such as removing a missing key or clearing an empty
 * dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Dictionary that tells bindings about every change: adding, replacing and removing entries
    /// raise <see cref="CollectionChanged"/> and the Count, Keys, Values and indexer property changes.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public TValue this[TKey key]
        {
            get => dictionary[key];
            // An existing key raises Replace carrying the new and old pairs, even when the value
            // is equal. A new key goes through Add instead. For example, setting ["a"]=1 on an
            // empty dictionary raises Add, and then setting ["a"]=2 raises Replace with old value
            // 1.
            set
            {
                if (dictionary.TryGetValue(key, out var oldValue))
                {
                    dictionary[key] = value;
                    OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, oldValue)));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public ICollection<TKey> Keys => dictionary.Keys;

        public ICollection<TValue> Values => dictionary.Values;

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => dictionary.Keys;

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => dictionary.Values;

        public int Count => dictionary.Count;

        public bool IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            // A duplicate or null key throws here before any event is raised, so the contents and
            // listeners stay untouched.
            dictionary.Add(key, value);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            // The value is read first because the Remove notification must carry the removed pair.
            if (!dictionary.TryGetValue(key, out var value))
            {
                return false;
            }

            dictionary.Remove(key);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value)));
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes an entry only when both its key and its value match, using default value
            // equality. A key holding a different value stays, and no event is raised.
            return Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            if (dictionary.Count == 0)
            {
                return;
            }

            dictionary.Clear();
            // Reset carries no item list, so listeners must reread the whole dictionary.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item);
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged(NotifyCollectionChangedEventArgs args)
        {
            CollectionChanged?.Invoke(this, args);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Keys)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Values)));
            // "Item[]" is the property name WPF bindings use for indexers, so bindings to entries
            // such as [key] refresh.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
