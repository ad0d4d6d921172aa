using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Observable collection whose range operations raise one Reset notification instead of one per item.
/// </summary>
public class UICollection<T> : ObservableCollection<T>
{
	public UICollection()
	{
	}

	public UICollection(IEnumerable<T> items) : base(items)
	{
	}

	public void AddRange(IEnumerable<T> items)
	{
		foreach (var item in items.ToList())
		{
			Items.Add(item);
		}

		RaiseReset();
	}

	public void RemoveRange(IEnumerable<T> items)
	{
		foreach (var item in items.ToList())
		{
			Items.Remove(item);
		}

		RaiseReset();
	}

	/// <summary>
	/// Replaces the whole content with <paramref name="items"/>.
	/// </summary>
	public void Reset(IEnumerable<T> items)
	{
		var newItems = items?.ToList() ?? new List<T>();
		Items.Clear();
		foreach (var item in newItems)
		{
			Items.Add(item);
		}

		RaiseReset();
	}

	private void RaiseReset()
	{
		OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
		OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
		OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
	}
}
