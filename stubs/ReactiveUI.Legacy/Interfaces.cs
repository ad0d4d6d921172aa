// Stand-in for ReactiveUI 6 collection interfaces that ReactiveUI 20 no longer has.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive;

namespace ReactiveUI
{
    public class PropertyChangingEventArgs : EventArgs
    {
        public PropertyChangingEventArgs(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);

    public interface IMoveInfo<out T>
    {
        IEnumerable<T> MovedItems { get; }

        int From { get; }

        int To { get; }
    }

    public interface IReactiveList<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanging;

        event PropertyChangingEventHandler PropertyChanging;

        IObservable<T> BeforeItemsAdded { get; }

        IObservable<IMoveInfo<T>> BeforeItemsMoved { get; }

        IObservable<T> BeforeItemsRemoved { get; }

        IObservable<NotifyCollectionChangedEventArgs> Changed { get; }

        bool ChangeTrackingEnabled { get; set; }

        IObservable<NotifyCollectionChangedEventArgs> Changing { get; }

        new int Count { get; }

        IObservable<int> CountChanged { get; }

        IObservable<int> CountChanging { get; }

        bool IsEmpty { get; }

        IObservable<bool> IsEmptyChanged { get; }

        new bool IsReadOnly { get; }

        IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged { get; }

        IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanging { get; }

        IObservable<T> ItemsAdded { get; }

        IObservable<IMoveInfo<T>> ItemsMoved { get; }

        IObservable<T> ItemsRemoved { get; }

        IObservable<Unit> ShouldReset { get; }

        new T this[int index] { get; }

        new void Clear();

        new void RemoveAt(int index);

        void AddRange(IEnumerable<T> collection);

        void InsertRange(int index, IEnumerable<T> collection);

        void RaisePropertyChanged(PropertyChangedEventArgs args);

        void RaisePropertyChanging(PropertyChangingEventArgs args);

        void RemoveAll(IEnumerable<T> items);

        void RemoveRange(int index, int count);

        void Reset();

        void Sort(Comparison<T> comparison);

        void Sort(IComparer<T> comparer = null);

        void Sort(int index, int count, IComparer<T> comparer);

        IDisposable SuppressChangeNotifications();
    }

    public interface IReactiveDerivedList<T> : IReactiveList<T>, IDisposable
    {
    }
}
