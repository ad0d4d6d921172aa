/*
 * A legend entry that mirrors the highlight state of one highlightable item. The item's
 * HighlightedChanged sets IsHighlighted, and a real change of that property raises this entry's
 * own HighlightedChanged for the legend.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
	public class LegendItem : Control 
	{
		public event EventHandler<EventArgs<bool>> HighlightedChanged;

		public IHighlightable HighlightableItem { get; private set; }

		public static readonly DependencyProperty IsHighlightedProperty =
			DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(LegendItem), new PropertyMetadata(false, OnIsHighlightedChanged));

		public bool IsHighlighted
		{
			get { return (bool)GetValue(IsHighlightedProperty); }
			set { SetValue(IsHighlightedProperty, value); }
		}

		private static void OnIsHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Raised only on an actual change, although Curve raises its event on every set.
			if((bool)e.NewValue != (bool)e.OldValue)
			{
				((LegendItem)d).OnHighlightedChanged(new EventArgs<bool>((bool)e.NewValue));
			}
		}


		/// <summary>
		/// With a null item, HighlightableItem stays null and nothing is subscribed.
		/// </summary>
		public LegendItem(IHighlightable highlightableItem)
		{
			if (highlightableItem != null)
			{
				HighlightableItem = highlightableItem;
				HighlightableItem.HighlightedChanged += HighlightableItemHighlightedChanged;
			}
		}
	


		private void HighlightableItemHighlightedChanged(object sender, EventArgs<bool> e)
		{
			IsHighlighted = e.Value;
		}

		private void OnHighlightedChanged(EventArgs<bool> e)
		{
			if(HighlightedChanged != null)
			{
				HighlightedChanged(this, e);
			}
		}
	}
}
