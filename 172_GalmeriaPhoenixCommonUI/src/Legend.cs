/*
 * Shows legend entries and ties mouse hovering to the highlight state of the items they stand for.
 * Moving over the legend dims every item except the one under the mouse, and leaving it restores
 * them all. IsHighlighted reports whether any entry is highlighted, and HighlightAll forces every
 * entry on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
	public class Legend : Control
	{
		public UICollection<LegendItem> LegendItems { get; private set; }

		public static readonly DependencyProperty IsHighlightedProperty =
			DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(Legend), new PropertyMetadata(false));

		public bool IsHighlighted
		{
			get { return (bool)GetValue(IsHighlightedProperty); }
			set
			{
				SetValue(IsHighlightedProperty, value);
			}
		}

		public static readonly DependencyProperty HighlightAllProperty =
			DependencyProperty.Register("HighlightAll", typeof(bool), typeof(Legend), new PropertyMetadata(false, OnHighlightAllChanged));

		/// <summary>
		/// Only a change to true acts; setting false leaves the current highlights as they are.
		/// </summary>
		private static void OnHighlightAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if((bool)e.NewValue)
			{
				((Legend)d).LegendItems.ForEach(li => li.IsHighlighted = true);
			}
		}

		public bool HighlightAll
		{
			get { return (bool)GetValue(HighlightAllProperty); }
			set
			{
				SetValue(HighlightAllProperty, value);
				if(value)
				{
					LegendItems.ForEach(li => li.IsHighlighted = true);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Every entry is reset first and its item dimmed, so at most one entry stays
			// highlighted after each move.
			LegendItems.ForEach(legendItem =>
			{
				legendItem.IsHighlighted = false;
				legendItem.HighlightableItem.IsHighlighted = false;
				legendItem.HighlightableItem.IsDimmed = true;
			});

			// When the mouse is over the legend but not over an entry, every item stays dimmed.
			var hoveredLegendItem = LegendItems.FirstOrDefault(legendItem => legendItem.IsMouseOver);
			if(hoveredLegendItem != null)
			{
				hoveredLegendItem.IsHighlighted = true;
				hoveredLegendItem.HighlightableItem.IsDimmed = false;
			}

			e.Handled = true;
		}

		/// <summary>
		/// Leaving the legend clears highlights and removes dimming from all items.
		/// </summary>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			LegendItems.ForEach(legendItem =>
			{
				legendItem.IsHighlighted = false;
				legendItem.HighlightableItem.IsHighlighted = false;
				legendItem.HighlightableItem.IsDimmed = false;
			});
			e.Handled = true;
		}

		/// <summary>
		/// Moves the HighlightedChanged subscription from removed entries to added ones, so entries
		/// that are removed are no longer tracked; new entries are highlighted at once while
		/// HighlightAll is on.
		/// </summary>
		private void LegendItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if(e.OldItems != null)
			{
				foreach(LegendItem item in e.OldItems)
				{
					item.HighlightedChanged -= ItemOnHighlightedChanged;
				}
			}
			if(e.NewItems != null)
			{
				foreach(LegendItem item in e.NewItems)
				{
					item.HighlightedChanged += ItemOnHighlightedChanged;
					if(HighlightAll)
					{
						item.IsHighlighted = true;
					}
				}
			}
		}

		/// <summary>
		/// Recomputes the legend-wide flag from all entries rather than from the single event
		/// value.
		/// </summary>
		private void ItemOnHighlightedChanged(object sender, EventArgs<bool> eventArgs)
		{
			IsHighlighted = LegendItems.Any(item => item.IsHighlighted);
		}
	}
}
