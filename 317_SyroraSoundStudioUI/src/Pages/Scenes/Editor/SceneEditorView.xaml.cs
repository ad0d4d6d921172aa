/*
 * Code-behind for the scene editor view, which forwards list, toggle and drop-down events to flags
 * on the editor view model stored in DataContext. Showing or reselecting the foreground sound list
 * switches the side panel to the sound list and scrolls the first selected sound into view.
 * Opening the background drop-down clears the not-selected indicator and brings the selected
 * background's container into view, deferring that step until containers exist. Width changes
 * collapse or restore the side columns around a 660-pixel threshold.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Syrora.SoundStudio.UI.Infrastructure;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
	[ExcludeFromCodeCoverage]
	public partial class SceneEditorView : IViewFor<ISceneEditorVm>
	{
		public SceneEditorView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Backed by DataContext, so the getter returns null whenever DataContext holds anything
		/// other than an ISceneEditorVm.
		/// </summary>
		public ISceneEditorVm ViewModel
		{
			get { return DataContext as ISceneEditorVm; }
			set { DataContext = value; }
		}

		private void ForegroundSounds_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ScrollSoundsToCurrentItem(sender);
		}

		private void ForegroundSounds_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ScrollSoundsToCurrentItem(sender);
		}

		private void ScrollSoundsToCurrentItem(object sender)
		{
			if (ViewModel == null)
				return;

			// Showing or reselecting the foreground list forces the panel toggles into sound-list
			// mode, the same state SoundList_OnChecked sets.
			ViewModel.IsLibraryVisible = false;
			ViewModel.IsSoundListVisible = true;

			var list = (ListBox)sender;
			// Only the first item with IsSelected is scrolled to; a null ItemsSource makes item
			// null and the method returns.
			var item = ((IEnumerable<SoundLocationVm>)list.ItemsSource)?.FirstOrDefault(x => x.IsSelected);

			if (item == null)
				return;

			list.ScrollIntoView(item);
		}

		private void ScrollBackgroundsToCurrentItem(object sender)
		{
			var comboBox = (ComboBox)sender;

			if (ViewModel.SelectedBackgroundSound == null)
				return;

			// Right after the drop-down opens, item containers may not exist yet, so
			// ContainerFromItem would find nothing.
			if (comboBox.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
			{
				BringBackgroundIntoView(sender);
			}
			else
			{
				// Queuing at Loaded priority runs BringBackgroundIntoView after layout has
				// generated the containers, with the combo box passed back as its argument.
				Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(BringBackgroundIntoView), sender);
			}
		}

		private object BringBackgroundIntoView(object sender)
		{
			var comboBox = (ComboBox)sender;
			// ContainerFromItem yields null for an item with no realized container, hence the
			// null-conditional call.
			var item = (FrameworkElement)comboBox.ItemContainerGenerator.ContainerFromItem(ViewModel.SelectedBackgroundSound);
			item?.BringIntoView();
			// The return value exists only to fit the DispatcherOperationCallback signature.
			return null;
		}

		private void SoundLibrary_OnChecked(object sender, RoutedEventArgs e)
		{
			ViewModel.IsSoundListVisible = false;
			ViewModel.IsLibraryVisible = true;
		}

		private void SoundList_OnChecked(object sender, RoutedEventArgs e)
		{
			ViewModel.IsLibraryVisible = false;
			ViewModel.IsSoundListVisible = true;
		}

		private void BackgroundsDropDownOpened(object sender, EventArgs e)
		{
			ViewModel.IndicateNotSelectedBackground = false;
			ScrollBackgroundsToCurrentItem(sender);
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);

			if (!sizeInfo.WidthChanged)
				return;

			// Below 660 pixels, for example 600, all three side columns get zero width and zero
			// MaxWidth, and their toggles and containers collapse, leaving the remaining columns
			// the full width.
			if (sizeInfo.NewSize.Width < 660)
			{
				SpacerColumn.Width = new GridLength(0);
				SpacerColumn.MaxWidth = 0;
				SoundLibraryColumn.Width = new GridLength(0);
				SoundLibraryColumn.MaxWidth = 0;
				SceneSoundsColumn.Width = new GridLength(0);
				SceneSoundsColumn.MaxWidth = 0;

				SoundLibraryToggleButton.Visibility = Visibility.Collapsed;
				SceneSoundsToggleButton.Visibility = Visibility.Collapsed;
				SoundLibraryContainer.Visibility = Visibility.Collapsed;
				SceneSoundsContainer.Visibility = Visibility.Collapsed;

				return;
			}

			SpacerColumn.Width = new GridLength(30);
			// MaxWidth must be reset here because the narrow branch capped it at 0, which would
			// otherwise override the restored 30-pixel width.
			SpacerColumn.MaxWidth = double.MaxValue;
			SoundLibraryColumn.Width = new GridLength(2, GridUnitType.Star);
			SoundLibraryColumn.MaxWidth = 256;
			SceneSoundsColumn.Width = new GridLength(2, GridUnitType.Star);
			SceneSoundsColumn.MaxWidth = 256;

			SoundLibraryToggleButton.Visibility = Visibility.Visible;
			SceneSoundsToggleButton.Visibility = Visibility.Visible;
			SoundLibraryContainer.Visibility = Visibility.Visible;
			SceneSoundsContainer.Visibility = Visibility.Visible;
		}
	}
}
