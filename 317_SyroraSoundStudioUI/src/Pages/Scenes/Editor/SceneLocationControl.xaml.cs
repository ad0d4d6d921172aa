/*
 * A scene-location control exposing two bindable boolean dependency properties, both false by
 * default. Its mouse handling clears the SoundScene list's selection when a left click lands
 * outside every list item, then lets normal processing continue.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
	[ExcludeFromCodeCoverage]
	public partial class SceneLocationControl
	{
		public static readonly DependencyProperty ListenerDirectedUpProperty =
			DependencyProperty.Register(nameof(ListenerDirectedUp),
				typeof(bool),
				typeof(SceneLocationControl), 
				new PropertyMetadata(false));

		public static readonly DependencyProperty ShowDraggedSoundProperty =
			DependencyProperty.Register(nameof(ShowDraggedSound),
				typeof(bool),
				typeof(SceneLocationControl),
				new PropertyMetadata(false));

		public SceneLocationControl()
		{
			InitializeComponent();
		}

		public bool ListenerDirectedUp
		{
			get { return (bool)GetValue(ListenerDirectedUpProperty); }
			set { SetValue(ListenerDirectedUpProperty, value); }
		}

		public bool ShowDraggedSound
		{
			get { return (bool)GetValue(ShowDraggedSoundProperty); }
			set { SetValue(ShowDraggedSoundProperty, value); }
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// A hit on a ListBoxItem of this control or on any child element inside one counts as a
			// click on an item.
			DependencyObject hit = VisualTreeHelper.HitTest(this, e.GetPosition(this)).VisualHit;
			// Walks up from the hit element until it reaches a ListBoxItem, this control itself,
			// or the tree root.
			while (hit != null && hit != this && !(hit is ListBoxItem))
			{
				hit = VisualTreeHelper.GetParent(hit);
			}
			var mouseDownOnListItem = hit is ListBoxItem;
			// A click on empty space clears every selection; clicks on items leave the selection
			// for the list box to handle.
			if (!mouseDownOnListItem && SoundScene.SelectedItem != null && SoundScene.SelectedItems.Count > 0)
			{
				SoundScene.UnselectAll();
			}

			// The base handler runs last, so clearing happens before any further mouse handling.
			base.OnMouseLeftButtonDown(e);
		}
	}
}
