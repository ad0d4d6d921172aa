/*
 * Sizes a PhoenixDialogBase to one of a set of fixed widths read from resources, choosing the
 * smallest that fits its title bar and button bars. On Loaded it looks up the template parts,
 * hooks their SizeChanged events, and loads and sorts the thresholds; Unloaded unhooks those
 * events. Each width change of a watched part recomputes a desired width from the title bar and
 * from the bottom bar, and the dialog takes the larger.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Behavior, which automatically adjust Width property of <see cref="PhoenixDialogBase"/> based on its contents.
    /// </summary>
    [TemplatePart(Name = "PART_DialogHost", Type = typeof(DockPanel))]
    [TemplatePart(Name = "PART_DialogTitle", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_LeftButtonsHost", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_ButtonsHost", Type = typeof(ItemsControl))]
    public class DialogAutoWidthBehavior : Behavior<PhoenixDialogBase>
	{
		/// <summary>
		/// Gets or sets threshold resource keys.
		/// </summary>
		public string[] ThresholdResourceKeys { get; set; }

		/// <summary>
		/// Threshold widths in ascending order, filled on Loaded; any width the dialog is given is
		/// one of these values.
		/// </summary>
		private double[] dialogSizes;
		private Panel dialogHost;
		private Panel dialogTitle;
		private Panel leftButtonsHost;
		private ItemsControl rightButtonsHost;
		/// <summary>
		/// Widest width seen so far for each button host; they only grow, so the bottom-bar
		/// estimate never shrinks when buttons narrow.
		/// </summary>
		private double leftButtonsHostWidth;
		private double rightButtonsHostWidth;

		/// <inheritdoc />
		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Loaded += AssociatedObject_Loaded;
			AssociatedObject.Unloaded += AssociatedObject_Unloaded;
		}

		/// <inheritdoc />
		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.Loaded -= AssociatedObject_Loaded;
			AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
		}

		private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
		{
			dialogHost = AssociatedObject.Template.FindName("PART_DialogHost", AssociatedObject) as Panel;
			dialogTitle = AssociatedObject.Template.FindName("PART_DialogTitle", AssociatedObject) as Panel;
			leftButtonsHost = AssociatedObject.Template.FindName("PART_LeftButtonsHost", AssociatedObject) as Panel;
			rightButtonsHost = AssociatedObject.Template.FindName("PART_ButtonsHost", AssociatedObject) as ItemsControl;

			dialogTitle.SizeChanged += PART_SizeChanged;
			leftButtonsHost.SizeChanged += PART_SizeChanged;
			rightButtonsHost.SizeChanged += PART_SizeChanged;

			var thresholds = new List<double>();
			if (ThresholdResourceKeys != null && ThresholdResourceKeys.Any()) {
				foreach (string resourceKey in ThresholdResourceKeys) {
					// The cast unboxes, so each resource must hold a double.
					thresholds.Add((double)AssociatedObject.FindResource(resourceKey));
				}
			}

			// Sorting lets First in CalculateDesiredWidthForPanel return the smallest threshold
			// that fits.
			dialogSizes = thresholds.OrderBy(x => x).ToArray();
		}

		private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
		{
			dialogTitle.SizeChanged -= PART_SizeChanged;
			leftButtonsHost.SizeChanged -= PART_SizeChanged;
			rightButtonsHost.SizeChanged -= PART_SizeChanged;
		}

		private void PART_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.WidthChanged)
			{
				RecalculateDialogWidth();
			}
		}

		private void RecalculateDialogWidth()
		{
			double fromTitleBarElements = CalculateDesiredWidthByTitleBarElements();
			double fromBottomBarElements = CalculateDesiredWidthByBottomBarElements();
			double maxWidth = Math.Max(fromTitleBarElements, fromBottomBarElements);
			if (maxWidth != AssociatedObject.Width)
			{
				AssociatedObject.Width = maxWidth;
			}
		}

		private double CalculateDesiredWidthByTitleBarElements()
		{
			return CalculateDesiredWidthForPanel(dialogTitle.ActualWidth);
		}

		private double CalculateDesiredWidthByBottomBarElements()
		{
			leftButtonsHostWidth = Math.Max(leftButtonsHostWidth, leftButtonsHost.ActualWidth);
			rightButtonsHostWidth = Math.Max(rightButtonsHostWidth, rightButtonsHost.ActualWidth);
			return CalculateDesiredWidthForPanel(leftButtonsHostWidth + rightButtonsHostWidth);
		}


		private double CalculateDesiredWidthForPanel(double currentPanelWidth)
		{
			// The difference between the dialog and its host is the border around the content,
			// added so a panel width becomes a whole dialog width.
			double dialogNonRootBorderWidthOffset = AssociatedObject.ActualWidth - dialogHost.ActualWidth;
			double calculatedSizeNeeded = currentPanelWidth + dialogNonRootBorderWidthOffset;

			// With thresholds 400, 600 and 800, a 450 panel plus a 20 offset needs 470 and gets
			// 600; a need of exactly 600 gets 800 because the match is strict; a need of 850 is
			// capped at 800.
			return calculatedSizeNeeded >= dialogSizes.Max() ? dialogSizes.Max() : dialogSizes.First(x => x > calculatedSizeNeeded);
		}
	}
}
