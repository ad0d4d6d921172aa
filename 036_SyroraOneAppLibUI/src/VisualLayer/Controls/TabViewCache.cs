/*
 * Holds MAUI views keyed by integer index so each can be looked up, replaced, cleared, or
 * enumerated.
 */
using Microsoft.Maui.Controls;
using System.Collections;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;
internal sealed class TabViewCache : IEnumerable<View>
{
	private readonly Dictionary<int, View> _cachedViews = [];

	/// <summary>
	/// Returns null when nothing is cached at that index.
	/// </summary>
	internal View GetViewAtIndex(int index) => _cachedViews.GetValueOrDefault(index);

	internal void CacheViewAtIndex(int index, View view)
	{
		// A null view is ignored, leaving any earlier entry in place.
		if (view is null)
		{
			return;
		}

		// Overwrites any view already cached at this index.
		_cachedViews[index] = view;
	}

	internal void Clear() => _cachedViews.Clear();

	public IEnumerator<View> GetEnumerator() => _cachedViews.Values.GetEnumerator();

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
