/*
 * Shows two grid controls side by side inside a horizontally scrolling viewer, with a trimming
 * control between them. When collapsing is enabled, each column is sized almost to the viewport,
 * and two radio buttons choose which side is shown; the scroll offset is then animated so that
 * side slides into view. When collapsing is off, both grids are shown at half the width each.
 * Setup runs once, on Loaded, which builds the three-column grid. After that, check, enable, size
 * and visibility events all lead to UpdateState and Resize, which share the column definitions and
 * the current radio state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.CommonUI
{
	public class FittingGridsPanel: ScrollViewer
	{
		public static readonly DependencyProperty CanCollapseProperty = DependencyProperty.Register(
			"CanCollapse",
			typeof(bool),
			typeof(FittingGridsPanel),
			new PropertyMetadata(false, CanCollapseChanged));

		public static readonly DependencyProperty RightGridControlProperty = DependencyProperty.Register(
			"RightGridControl",
			typeof(FrameworkElement),
			typeof(FittingGridsPanel));

		public static readonly DependencyProperty LeftGridControlProperty = DependencyProperty.Register(
			"LeftGridControl",
			typeof(FrameworkElement),
			typeof(FittingGridsPanel));

		public static readonly DependencyProperty TrimmingControlsProperty = DependencyProperty.Register(
			"TrimmingControls",
			typeof(FrameworkElement),
			typeof(FittingGridsPanel));

		public static readonly DependencyProperty CollapseLeftControlProperty = DependencyProperty.Register(
			"CollapseLeftControl",
			typeof(RadioButton),
			typeof(FittingGridsPanel));

		public static readonly DependencyProperty CollapseRightControlProperty = DependencyProperty.Register(
			"CollapseRightControl",
			typeof(RadioButton),
			typeof(FittingGridsPanel));

		/// <summary>
		/// Animating this property scrolls the viewer, because its change callback forwards every
		/// new value to ScrollToHorizontalOffset.
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollOffsetProperty = DependencyProperty.Register(
			"HorizontalScrollOffset",
			typeof(double),
			typeof(FittingGridsPanel),
			new PropertyMetadata(0.0, HorizontalScrollOffsetChanged));

		/// <summary>
		/// Used in UpdateState only when neither radio button is checked: this side is picked
		/// first, ahead of RightAvailable.
		/// </summary>
		public static readonly DependencyProperty LeftAvailableProperty = DependencyProperty.Register(
			"LeftAvailable",
			typeof(bool),
			typeof(FittingGridsPanel),
			new PropertyMetadata(false));

		public static readonly DependencyProperty RightAvailableProperty = DependencyProperty.Register(
			"RightAvailable",
			typeof(bool),
			typeof(FittingGridsPanel),
			new PropertyMetadata(false));

		/// <summary>
		/// The length of the slide animation, in seconds.
		/// </summary>
		private const double AnimationDuration = 0.3;

		private readonly DoubleComparer doubleComparer;

		private readonly DoubleAnimation horizontalGridAnimation;

		/// <summary>
		/// Builds a new pair on every read, so it always reflects the current control properties.
		/// Column 0 holds RightGridControl with CollapseRightControl, and column 2 holds
		/// LeftGridControl with CollapseLeftControl.
		/// </summary>
		private Sideable<CollapsableGridControls> CollapsedControls => new Sideable<CollapsableGridControls>
		{
			Right = new CollapsableGridControls
			{
				CollapsedGrid = this.CollapseRightControl,
				GridMatrix = this.RightGridControl
			},
			Left = new CollapsableGridControls
			{
				CollapsedGrid = this.CollapseLeftControl,
				GridMatrix = this.LeftGridControl
			},
		};

		/// <summary>
		/// Stores the CanCollapse binding while the handlers are removed, so that AddAllHandlers
		/// can restore it.
		/// </summary>
		private BindingBase canCollapsePropertyBinding;

		private Grid trimmersGrid;
		internal ColumnDefinition leftColumnDefinition;
		internal ColumnDefinition rightColumnDefinition;
		private ColumnDefinition trimmerColumnDefinition;
		
		/// <summary>
		/// Stays false until OnLoaded finishes, and then follows IsEnabled. While it is false,
		/// changes to a radio button's IsEnabled do not re-pick the shown side.
		/// </summary>
		private bool isEnablingPanel;

		/// <summary>
		/// Marks every key as handled without calling the base class, so the keyboard cannot scroll
		/// the viewer away from the offset this panel sets.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			e.Handled = true;
		}


		public FittingGridsPanel()
		{
			this.doubleComparer = new DoubleComparer(3);
			this.horizontalGridAnimation = new DoubleAnimation
			{
				Duration = TimeSpan.FromSeconds(AnimationDuration),
				EasingFunction = new SineEase { EasingMode = EasingMode.EaseOut }
			};
			this.Loaded += this.OnLoaded;
		}

		public bool LeftAvailable
		{
			get => (bool)this.GetValue(LeftAvailableProperty);
			set => this.SetValue(LeftAvailableProperty, value);
		}

		public bool RightAvailable
		{
			get => (bool)this.GetValue(RightAvailableProperty);
			set => this.SetValue(RightAvailableProperty, value);
		}

		public double HorizontalScrollOffset
		{
			get => (double)GetValue(HorizontalScrollOffsetProperty);
			set => SetValue(HorizontalScrollOffsetProperty, value);
		}

		private static void HorizontalScrollOffsetChanged(object d, DependencyPropertyChangedEventArgs e)
		{
			((FittingGridsPanel)d).ScrollToHorizontalOffset((double)e.NewValue);
		}

		public FrameworkElement LeftGridControl
		{
			get => (FrameworkElement)this.GetValue(LeftGridControlProperty);
			set => this.SetValue(LeftGridControlProperty, value);
		}

		public FrameworkElement RightGridControl
		{
			get => (FrameworkElement)this.GetValue(RightGridControlProperty);
			set => this.SetValue(RightGridControlProperty, value);
		}

		public FrameworkElement TrimmingControls
		{
			get => (FrameworkElement)this.GetValue(TrimmingControlsProperty);
			set => this.SetValue(TrimmingControlsProperty, value);
		}

		public RadioButton CollapseLeftControl
		{
			get => (RadioButton)this.GetValue(CollapseLeftControlProperty);
			set => this.SetValue(CollapseLeftControlProperty, value);
		}

		public RadioButton CollapseRightControl
		{
			get => (RadioButton)this.GetValue(CollapseRightControlProperty);
			set => this.SetValue(CollapseRightControlProperty, value);
		}
		
		public bool CanCollapse
		{
			get => (bool)this.GetValue(CanCollapseProperty);
			set => this.SetValue(CanCollapseProperty, value);
		}

		private static void CanCollapseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var panel = ((FittingGridsPanel)d);

			// Before load, the grid and columns do not exist yet, so the change takes effect
			// through the UpdateState call in OnLoaded.
			if (panel.IsLoaded)
			{
				panel.UpdateState(suspendAnimation: true);
			}
		}


		/// <summary>
		/// Stops this viewer from scrolling on the wheel and raises a copy of the event on the
		/// parent, so that an outer scroller receives it instead. The parent is read through
		/// dynamic, so the sender's runtime type must have a Parent property.
		/// </summary>
		private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			e.Handled = true;
			var message = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
				{ RoutedEvent = MouseWheelEvent, Source = sender };

			(((dynamic)sender).Parent as UIElement)?.RaiseEvent(message);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribes at once, so the build below runs only on the first load.
			this.Loaded -= this.OnLoaded;

			// A fresh unique group name puts the two radio buttons in a group of their own, so
			// checking one unchecks the other. This is only done when both exist and are enabled.
			if (this.CollapseLeftControl != null && this.CollapseLeftControl.IsEnabled &&
				this.CollapseRightControl != null && this.CollapseRightControl.IsEnabled)
			{
				var groupName = Guid.NewGuid()
					.ToString();

				this.CollapseLeftControl.GroupName = groupName;
				this.CollapseRightControl.GroupName = groupName;
			}

			this.AddAllHandlers();

			this.CanContentScroll = false;
			this.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
			this.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

			// The three supplied controls are moved into a new grid, which becomes the viewer's
			// content through AddChild below.
			this.trimmersGrid = new Grid
			{
				Children = { this.RightGridControl, this.TrimmingControls, this.LeftGridControl }
			};

			// Star widths are only placeholders; Resize replaces them with pixel widths.
			this.leftColumnDefinition = new ColumnDefinition
			{
				Width = new GridLength(0, GridUnitType.Star)
			};
			this.trimmerColumnDefinition = new ColumnDefinition
			{
				Width = new GridLength(0, GridUnitType.Auto)
			};
			this.rightColumnDefinition = new ColumnDefinition
			{
				Width = new GridLength(0, GridUnitType.Star)
			};

			trimmersGrid.ColumnDefinitions.Add(this.leftColumnDefinition);
			trimmersGrid.ColumnDefinitions.Add(trimmerColumnDefinition);
			trimmersGrid.ColumnDefinitions.Add(this.rightColumnDefinition);

			// The radio buttons join the grid only when both have a group name. Each one shares a
			// column with a grid control, as listed at the CollapsedControls property.
			if (CollapseLeftControl != null && !string.IsNullOrEmpty(CollapseLeftControl.GroupName) &&
				CollapseRightControl != null && !string.IsNullOrEmpty(CollapseRightControl.GroupName))
			{
				this.trimmersGrid.Children.Add(this.CollapseLeftControl);
				this.trimmersGrid.Children.Add(this.CollapseRightControl);
				Grid.SetColumn(this.CollapseRightControl, 0);
				Grid.SetColumn(this.CollapseLeftControl, 2);
			}

			Grid.SetColumn(this.RightGridControl, 0);
			Grid.SetColumn(this.TrimmingControls, 1);
			Grid.SetColumn(this.LeftGridControl, 2);

			WeakEventManager<FrameworkElement, SizeChangedEventArgs>.AddHandler(this, "SizeChanged", OnSizeChanged);
			
			this.AddChild(trimmersGrid);

			// Applies the first layout without animation, so the panel appears at its final
			// offset.
			this.UpdateState(suspendAnimation: true);
			
			// Once a slide ends, a layout pass is forced so that Resize fixes the columns and the
			// offset for the final state.
			horizontalGridAnimation.Completed += (_, __) => this.OnRenderSizeChanged(new SizeChangedInfo(this, RenderSize, widthChanged: true, heightChanged: false));
			
			IsVisibleChanged += (_, _) => this.UpdateState(suspendAnimation: true);
			// Takes effect from the next enable change; the assignment below turns it on for the
			// end of OnLoaded.
			IsEnabledChanged += (s, enabledParam) => isEnablingPanel = (bool)enabledParam.NewValue;

			isEnablingPanel = true;
		}

		private void OnRightRadioButtonIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (isEnablingPanel && IsEnabled)
			{
				// When the right radio button is disabled, the left one becomes checked; when it
				// is enabled again, the right one becomes checked.
				this.SetCollapseControlChecked(!(bool)e.NewValue ? CollapseLeftControl : CollapseRightControl);
				UpdateState(suspendAnimation: true);
			}
		}

		private void OnLeftRadioButtonIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (isEnablingPanel && IsEnabled)
			{
				this.SetCollapseControlChecked(!(bool)e.NewValue ? CollapseRightControl : CollapseLeftControl);
				UpdateState(suspendAnimation: true);
			}
		}

		/// <summary>
		/// Removes the Checked handlers around the change, so that setting IsChecked does not call
		/// UpdateState again. This matters because UpdateState itself calls this method.
		/// </summary>
		private void SetCollapseControlChecked(RadioButton collapseControl)
		{
			this.RemoveCheckboxHandlers();
			collapseControl.IsChecked = true;
			this.AddCheckboxHandlers();
		}

		public void UnloadPanel()
		{
			this.RemoveAllHandlers();
		}

		private void RemoveAllHandlers()
		{
			// The binding is saved before it is cleared, so that AddAllHandlers can set it back
			// after UnloadPanel.
			this.canCollapsePropertyBinding = BindingOperations.GetBinding(this, FittingGridsPanel.CanCollapseProperty);
			BindingOperations.ClearBinding(this, CanCollapseProperty);

			this.Loaded -= this.OnLoaded;
			this.SizeChanged -= this.OnSizeChanged;
			this.PreviewMouseWheel -= OnPreviewMouseWheel;
			this.RemoveCheckboxHandlers();
		}

		/// <summary>
		/// Runs from OnLoaded with no saved binding, and later re-attaches everything that
		/// RemoveAllHandlers detached.
		/// </summary>
		internal void AddAllHandlers()
		{
			if (this.canCollapsePropertyBinding != null)
			{
				BindingOperations.SetBinding(this, FittingGridsPanel.CanCollapseProperty, this.canCollapsePropertyBinding);
			}

			this.PreviewMouseWheel += OnPreviewMouseWheel;
			this.SizeChanged += this.OnSizeChanged;
			this.AddCheckboxHandlers();
		}

		private void AddCheckboxHandlers()
		{
			if (this.CollapseLeftControl != null)
			{
				this.CollapseLeftControl.IsEnabledChanged += this.OnLeftRadioButtonIsEnabledChanged;
				this.CollapseLeftControl.Checked += this.OnCollapsedMatrixChecked;
			}

			if (this.CollapseRightControl != null)
			{
				this.CollapseRightControl.IsEnabledChanged += this.OnRightRadioButtonIsEnabledChanged;
				this.CollapseRightControl.Checked += this.OnCollapsedMatrixChecked;
			}
		}

		private void RemoveCheckboxHandlers()
		{
			if (this.CollapseLeftControl != null)
			{
				this.CollapseLeftControl.IsEnabledChanged -= this.OnLeftRadioButtonIsEnabledChanged;
				this.CollapseLeftControl.Checked -= this.OnCollapsedMatrixChecked;
			}

			if (this.CollapseRightControl != null)
			{
				this.CollapseRightControl.IsEnabledChanged -= this.OnRightRadioButtonIsEnabledChanged;
				this.CollapseRightControl.Checked -= this.OnCollapsedMatrixChecked;
			}
		}

		private void OnCollapsedMatrixChecked(object sender, RoutedEventArgs e)
		{
			this.UpdateState();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.Resize(e.NewSize);
		}

		/// <summary>
		/// Works out which side to show from the radio buttons, updates visibility, and then either
		/// animates the offset or, with suspendAnimation, forces an immediate layout pass through
		/// OnRenderSizeChanged. That pass raises SizeChanged, which reaches Resize.
		/// </summary>
		internal void UpdateState(bool suspendAnimation = false)
		{
			if (this.CanCollapse && this.CollapseRightControl != null && this.CollapseLeftControl != null)
			{
				// The checked side is the one whose grid is shown. SingleOrDefault expects at most
				// one checked button.
				var collapsedControl = CollapsedControls
					.AsEnumerable()
					.SingleOrDefault(c => c.CollapsedGrid.IsChecked.GetValueOrDefault());
				// A null IsChecked is treated as true here, so only a button that is explicitly
				// unchecked counts as the hidden side.
				var expandedControl = CollapsedControls
					.AsEnumerable()
					.FirstOrDefault(c => !(c.CollapsedGrid.IsChecked ?? true));
				// When neither button is checked, the left side is checked if it is available, and
				// otherwise the right side.
				if (collapsedControl == null && this.LeftAvailable)
				{
					collapsedControl = CollapsedControls.Left;
					SetCollapseControlChecked(CollapsedControls.Left.CollapsedGrid);
					expandedControl = CollapsedControls.Right;
				}

				if (collapsedControl == null && this.RightAvailable)
				{
					collapsedControl = CollapsedControls.Right;
					SetCollapseControlChecked(CollapsedControls.Right.CollapsedGrid);
					expandedControl = CollapsedControls.Left;
				}

				// On the chosen side, the grid is shown and its radio button is hidden. The other
				// side does the reverse below, so its button stays visible to switch back.
				if (collapsedControl != null)
				{
					collapsedControl.GridMatrix.Visibility = Visibility.Visible;
					collapsedControl.CollapsedGrid.Visibility = Visibility.Hidden;
				}

				if (expandedControl != null)
				{
					expandedControl.GridMatrix.Visibility = Visibility.Hidden;
					expandedControl.CollapsedGrid.Visibility = Visibility.Visible;
				}

				// Slides from the current offset to the target. The callback on
				// HorizontalScrollOffset moves the viewer on each animated value.
				if (!suspendAnimation)
				{
					this.horizontalGridAnimation.From = this.HorizontalScrollOffset;
					this.horizontalGridAnimation.To = this.HorizontalGridAnimationTo;
					this.BeginAnimation(FittingGridsPanel.HorizontalScrollOffsetProperty, this.horizontalGridAnimation);
				}
			}

			if (suspendAnimation)
			{
				this.OnRenderSizeChanged(new SizeChangedInfo(this, this.RenderSize, widthChanged: true, heightChanged: false));
			}
		}

		private double HorizontalGridAnimationTo
		{
			get
			{
				// A hidden left grid means the right side is shown, which sits at offset 0.
				if (LeftGridControl.Visibility != Visibility.Visible)
				{
					return 0;
				}

				var trimmerWidth = Math.Max(CollapseLeftControl.ActualWidth, CollapseRightControl.ActualWidth);
				// For example, with a 730-pixel left column and 30-pixel radio buttons, the target
				// is 700. That scrolls past column 0, all but 30 pixels of it, and brings the left
				// grid into view.
				return this.leftColumnDefinition.Width.Value - trimmerWidth;
			}
		}

		internal void Resize(Size newSize)
		{
			// Collapsing needs both radio buttons, so without them the panel falls back to the
			// side-by-side layout.
			if (this.CollapseLeftControl == null || this.CollapseRightControl == null)
			{
				this.CanCollapse = false;
			}

			if (this.CanCollapse)
			{
				var trimmerWidth = Math.Max(CollapseLeftControl.ActualWidth, CollapseRightControl.ActualWidth);
				// For example, a width of 800, a 40-pixel trimming control and 30-pixel buttons
				// give 730 per column. The content is then 1500 wide and scrolls by up to 700.
				var widthForGrid = newSize.Width - this.TrimmingControls.ActualWidth - trimmerWidth;

				// Negative widths are skipped, so the columns keep their previous size.
				if (this.doubleComparer.Compare(widthForGrid, 0.0) >= 0)
				{
					this.leftColumnDefinition.Width = new GridLength(widthForGrid);
					this.rightColumnDefinition.Width = new GridLength(widthForGrid);
				}

				// Checked left means the left grid is shown, so the offset is set to the computed
				// target. Otherwise the right grid is shown from offset 0.
				if (this.CollapsedControls.Left.CollapsedGrid.IsChecked is not null &&
					this.CollapsedControls.Left.CollapsedGrid.IsChecked.Value)
				{
					this.ScrollToRightEnd();
					this.HorizontalScrollOffset = this.HorizontalGridAnimationTo;
				}
				else
				{
					this.ScrollToLeftEnd();
					this.HorizontalScrollOffset = 0;
				}
			}
			else
			{
				// Side-by-side mode: no scrolling, both grids visible and the radio buttons
				// hidden.
				this.ScrollToHorizontalOffset(0);

				foreach (var collapsedControl in this.CollapsedControls.AsEnumerable())
				{
					if (collapsedControl.CollapsedGrid != null)
					{
						collapsedControl.CollapsedGrid.Visibility = Visibility.Hidden;
					}

					collapsedControl.GridMatrix.Visibility = Visibility.Visible;
				}

				// Each column gets half of what the trimming control leaves: a width of 800 with a
				// 40-pixel trimmer gives 380 + 40 + 380.
				var width = newSize.Width / 2 - this.TrimmingControls.ActualWidth / 2;

				if (this.doubleComparer.Compare(width, 0.0) >= 0)
				{
					this.leftColumnDefinition.Width = new GridLength(width);
					this.rightColumnDefinition.Width = new GridLength(width);
				}
			}
		}

		/// <summary>
		/// Pairs one side's radio button with the grid control it shows or hides.
		/// </summary>
		internal class CollapsableGridControls
		{
			public RadioButton CollapsedGrid { get; set; }
			public FrameworkElement GridMatrix { get; set; }
		}
	}
}
