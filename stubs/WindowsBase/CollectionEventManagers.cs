// Stand-in for WPF's CollectionChangedEventManager and PropertyChangedEventManager (WindowsBase): only the members the project calls.
using System.Windows;

namespace System.Collections.Specialized
{
    /// <summary>Subscribes to a collection's CollectionChanged without the collection keeping the handler's target alive.</summary>
    public class CollectionChangedEventManager
    {
        public static void AddHandler(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler) =>
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(source, nameof(INotifyCollectionChanged.CollectionChanged), handler);
    }
}

namespace System.ComponentModel
{
    /// <summary>
    /// Subscribes to an object's PropertyChanged without the object keeping the handler's target alive; an empty property name
    /// means every property (as WPF's). A handler for one named property gets that property's changes (and the all-properties
    /// change, whose name is empty) and is held by the source.
    /// </summary>
    public class PropertyChangedEventManager
    {
        public static void AddHandler(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(source, nameof(INotifyPropertyChanged.PropertyChanged), handler);
                return;
            }

            source.PropertyChanged += (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                {
                    handler(sender, e);
                }
            };
        }
    }
}
