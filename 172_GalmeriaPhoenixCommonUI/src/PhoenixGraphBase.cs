/*
 * Turns a bound collection of curve objects into OxyPlot series and annotations, builds two axes
 * from bound axis data, and drives a delayed tooltip and curve highlighting from mouse hit tests.
 * A change to CurvesSource, or to the collection itself, leads to CreateSeries, which waits for
 * Loaded if needed. CreateSeries uses the target type of the style picked by CurvesStyleSelector
 * to decide which kind of element each curve becomes, queues series by priority, then refills the
 * Legend and redraws. Changes to point collections only trigger a redraw. On mouse move, HitTest
 * results feed ProcessToolTip and ProcessCurvesHighlighting, and the nested tooltip class decides
 * when its content is actually shown. After each arrange, the plot-area margins and size are
 * published into the Margins and Sizes dictionaries under the key "PlotArea".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Wpf;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Galmeria.Phoenix.Application.ApplicationCore;
using System.Windows.Threading;
// using Galmeria.Phoenix.ApplicationService.LoggingServiceInterface;
using LinearAxis = OxyPlot.Wpf.LinearAxis;

namespace Galmeria.Phoenix.CommonUI
{
    public class PhoenixGraphBase : PlotView
    {
        /// <summary>
        /// One candidate tooltip line, tagged "Line" or "Area", collected by ProcessToolTip so it
        /// can keep only one category.
        /// </summary>
        private class CurveDetails
        {
            public string Type { get; set; }

            public string ToolTipValue { get; set; }
        }

        /// <summary>
        /// Tooltip bound to a single graph. When it receives content while closed, it opens
        /// collapsed and becomes visible only when the initial-show-delay timer ticks, and only if
        /// the mouse is then still over its own graph.
        /// </summary>
        private class InternalGraphToolTip : ToolTip
        {
            /// <summary>
            /// Compared in OnTimerTick with the graph found above the element under the mouse.
            /// </summary>
            private readonly PhoenixGraphBase parent;
            /// <summary>
            /// The interval is read once, in the constructor, from this tooltip's initial show
            /// delay, so later changes to that delay are not picked up.
            /// </summary>
            private readonly DispatcherTimer toolTipTimer;

            /// <summary>
            /// Offset subtracted in OnMouseMove so the tooltip content, not its outer frame, lands
            /// 10 units from the pointer. It stays 0 until a template is applied, and also when no
            /// DynamicToolTip is found in it.
            /// </summary>
            public double ToolTipContentPadding
            {
                get;
                private set;
            }

            public InternalGraphToolTip(PhoenixGraphBase parent)
            {
                this.parent = parent;

                // Builds a style of this exact type based on the resource keyed by
                // typeof(ToolTip), so the app's ToolTip look also applies to this subclass.
                if (FindResource(typeof(ToolTip)) is Style style)
                {
                    Style = new Style(GetType(), style);
                }

                toolTipTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(ToolTipService.GetInitialShowDelay(this)) };
            }

            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();

                DynamicToolTip dynamicToolTip = VisualTreeUtilities.FindVisualChild<DynamicToolTip>(this);
                ToolTipContentPadding = dynamicToolTip?.PlacementTargetDistance ?? 0;
            }

            protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
            {
                base.OnPropertyChanged(e);

                if (e.Property == ContentProperty)
                {
                    // to prevent the freezing/"focus stealer" bug (TFS #129682)
                    SetValidToolTipState();
                }
            }

            /// <summary>
            /// Three cases. Null content stops the timer and closes the tooltip. New content on a
            /// closed tooltip opens it hidden and starts the delay. New content on an open tooltip
            /// makes it visible at once, so text updated while hovering appears without a second
            /// delay.
            /// </summary>
            private void SetValidToolTipState()
            {
                if (Content == null)
                {
                    StopTimer();
                    IsOpen = false;
                }
                else if (Content != null && !IsOpen)
                {
                    IsOpen = true;
                    Visibility = Visibility.Collapsed;
                    RestartTimer();
                }
                else
                    Visibility = Visibility.Visible;
            }

            /// <summary>
            /// Detaches the handler before stopping, so a stopped timer holds no reference to
            /// OnTimerTick. RestartTimer reattaches it.
            /// </summary>
            private void StopTimer()
            {
                toolTipTimer.Tick -= OnTimerTick;
                toolTipTimer.Stop();
            }

            /// <summary>
            /// Stops first so the restarted timer runs a full interval from now.
            /// </summary>
            private void RestartTimer()
            {
                toolTipTimer.Stop();
                toolTipTimer.Tick += OnTimerTick;
                toolTipTimer.Start();
            }

            /// <summary>
            /// Runs once per RestartTimer, because StopTimer is called first. If the element under
            /// the mouse belongs to no graph, or to another graph, the tooltip closes instead. If
            /// nothing under the mouse is a FrameworkElement, the tooltip is shown.
            /// </summary>
            private void OnTimerTick(object sender, EventArgs e)
            {
                StopTimer();
                if (Mouse.DirectlyOver is FrameworkElement frameworkElement)
                {
                    PhoenixGraphBase owner = VisualTreeUtilities.FindVisualParent<PhoenixGraphBase>(frameworkElement);
                    if (owner == null || owner != parent)
                    {
                        IsOpen = false;
                        return;
                    }
                }
                Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Both X and Y data must be set before any axis is built. Changing either one moves the
        /// AxisTypeChanged subscription to the new value and rebuilds both axes.
        /// </summary>
        public static readonly DependencyProperty XAxisDataProperty =
            DependencyProperty.Register(nameof(XAxisData), typeof (GraphAxisData), typeof (PhoenixGraphBase),
                                   new FrameworkPropertyMetadata(null, OnAxisDataChanged));
        public static readonly DependencyProperty YAxisDataProperty =
            DependencyProperty.Register(nameof(YAxisData), typeof(GraphAxisData), typeof(PhoenixGraphBase),
                                   new FrameworkPropertyMetadata(null, OnAxisDataChanged));

        /// <summary>
        /// Reaches the axis through a binding made in BindAxisStyle, so changing this restyles the
        /// current axis without a rebuild.
        /// </summary>
        public static readonly DependencyProperty XAxisStyleProperty =
            DependencyProperty.Register(nameof(XAxisStyle), typeof(Style), typeof(PhoenixGraphBase));

        public static readonly DependencyProperty YAxisStyleProperty =
            DependencyProperty.Register(nameof(YAxisStyle), typeof (Style), typeof (PhoenixGraphBase));

        public static readonly DependencyProperty ContextMenuStyleProperty =
            DependencyProperty.Register(nameof(ContextMenuStyle), typeof (Style), typeof (PhoenixGraphBase));

        /// <summary>
        /// Tolerance passed to HitTest on every mouse move inside the plot area. The default is 1.
        /// </summary>
        public static readonly DependencyProperty MouseMoveToleranceProperty =
            DependencyProperty.Register(nameof(MouseMoveTolerance), typeof (double), typeof (PhoenixGraphBase), 
                                   new FrameworkPropertyMetadata(1d));

        /// <summary>
        /// Switches RenderingDecorator between the sketch decorator and none. The default is
        /// RenderingContextType.Default.
        /// </summary>
        public static readonly DependencyProperty RenderingContextProperty =
            DependencyProperty.Register(nameof(RenderingContext),
                                   typeof (RenderingContextType), typeof (PhoenixGraphBase), new FrameworkPropertyMetadata(RenderingContextType.Default, OnRenderingContextChanged));

		/// <summary>
		/// Items may be Curve objects or plain enumerables of points. Assigning this marks the
		/// source as used and rebuilds every series and annotation.
		/// </summary>
		public static readonly DependencyProperty CurvesSourceProperty = DependencyProperty.Register(nameof(CurvesSource), typeof(IEnumerable), typeof(PhoenixGraphBase),
			new FrameworkPropertyMetadata(null, OnCurvesSourceChanged));
		/// <summary>
		/// Serves two purposes: the TargetType of the style it returns chooses the element kind in
		/// CreateSeries, and SetStyle applies its style to the created element.
		/// </summary>
		public static readonly DependencyProperty CurvesStyleSelectorProperty = DependencyProperty.Register(nameof(CurvesStyleSelector), typeof (StyleSelector), typeof (PhoenixGraphBase),
																		 new PropertyMetadata(null, OnCurvesStyleSelectorChanged));
		/// <summary>
		/// Written by UpdatePlotArea under "PlotArea". The default is null, and a dictionary is
		/// created on first write.
		/// </summary>
		public static readonly DependencyProperty MarginsProperty =
			DependencyProperty.Register(nameof(Margins), typeof(ObservableDictionary<string, Thickness>), typeof(PhoenixGraphBase), new FrameworkPropertyMetadata());
		public static readonly DependencyProperty SizesProperty =
			DependencyProperty.Register(nameof(Sizes), typeof(ObservableDictionary<string, Size>), typeof(PhoenixGraphBase), new FrameworkPropertyMetadata());

		/// <summary>
		/// Replacing the legend refills it through FillLegend.
		/// </summary>
		public static readonly DependencyProperty LegendProperty =
			DependencyProperty.Register(nameof(Legend), typeof(Legend), typeof(PhoenixGraphBase),
				new PropertyMetadata(null, OnLegendChanged));

		/// <summary>
		/// Each decorator becomes a ContentAnnotation tracked in decoratorAnnotations.
		/// </summary>
		public static readonly DependencyProperty DecoratorsProperty =
			DependencyProperty.Register(nameof(Decorators), typeof(DecoratorCollection), typeof(PhoenixGraphBase),
				new PropertyMetadata(null, OnDecoratorsChanged));

		/// <summary>
		/// The can magnify property. Settings this property to true means that the graph will have
		/// magnifyer functionality, making zooming and dragging the graph available.
		/// </summary>
		public static readonly DependencyProperty CanMagnifyProperty =
			DependencyProperty.Register(nameof(CanMagnify), typeof(bool), typeof(PhoenixGraphBase),
				new PropertyMetadata(false));
        public static readonly DependencyProperty MouseHitToleranceProperty = DependencyProperty.Register(nameof(MouseHitTolerance), typeof(double), typeof(PhoenixGraphBase), new FrameworkPropertyMetadata(3d));

        /// <summary>
        /// When false, ProcessToolTip returns at once and leaves any current content in place.
        /// </summary>
        public static readonly DependencyProperty ShowToolTipProperty = DependencyProperty.Register(nameof(ShowToolTip), typeof(bool), typeof(PhoenixGraphBase), new PropertyMetadata(true));

        /// <summary>
        /// Lazy, so the service locator is first queried when the graph loads, not at construction.
        /// </summary>
        private readonly Lazy<IEventAggregator> eventAggregator = LazyServiceLocator.GetInstance<IEventAggregator>();

		/// <summary>
		/// Raised from OnMouseDown only for presses inside the plot area, carrying the pressed
		/// position in data coordinates.
		/// </summary>
		public event EventHandler<GraphMouseButtonEventArgs> Click = delegate { };

		/// <summary>
		/// Set the first time CurvesSource changes and never reset. It keeps a style-selector
		/// change from building series before any source exists.
		/// </summary>
		private bool isCurvesSourcePropertyUsed;
		private readonly InternalGraphToolTip dynamicToolTip;
		/// <summary>
		/// Previous joined tooltip text. ProcessToolTip compares against it to decide whether the
		/// tooltip should follow the mouse.
		/// </summary>
		private string lastToolTipContent;

		/// <summary>
		/// Starts as Undefined and becomes Sketch only in SetSketchRendering.
		/// RestoreDefaultRendering uses it to clear only a decorator after sketch mode has been
		/// entered.
		/// </summary>
		private RenderingContextType currentRenderingContextType = RenderingContextType.Undefined;

		/// <summary>
		/// Only the decorator annotations, so OnDecoratorsChanged can remove them without touching
		/// curve annotations.
		/// </summary>
		private readonly IList<ContentAnnotation> decoratorAnnotations = new List<ContentAnnotation>();

		/// <summary>
		/// True means the next mouse move inside the plot area repositions the tooltip at the
		/// pointer.
		/// </summary>
		private bool updateToolTipPosition = true;

        /// <summary>
        /// Hooks load and unload so the layout-event subscription follows the visual lifetime, and
        /// installs the custom tooltip as this control's ToolTip.
        /// </summary>
        public PhoenixGraphBase()
        {
            Loaded += SubscribeToEvents;
            Unloaded += UnsubscribeFromEvents;
            Unloaded += OnPhoenixGraphUnloaded;

            // A zero between-show delay leaves ToolTipService no window for showing a follow-up
            // tooltip without the initial delay.
            ToolTipService.SetBetweenShowDelay(this, 0);

            dynamicToolTip = new InternalGraphToolTip(this);
            // Relative placement against this graph means the offsets set in OnMouseMove are in
            // the same coordinates as e.GetPosition(this).
            ToolTip = dynamicToolTip;
            dynamicToolTip.PlacementTarget = this;
            dynamicToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            // Closing the tooltip by any route also clears curve highlighting.
            dynamicToolTip.Closed += OnGraphToolTipClosed;
            // Turns custom positioning off on the tooltip, leaving placement to the Relative
            // offsets set in OnMouseMove.
            DynamicToolTip.SetEnableCustomPositioning(dynamicToolTip, false);
        }

        /// <summary>
        /// Pairs with UnsubscribeFromEvents. OnUiLayoutChanged receives layout events only while
        /// this subscription is active.
        /// </summary>
        private void SubscribeToEvents(object sender, EventArgs args)
        {
            eventAggregator.Value.Subscribe<UiLayoutChangedEvent>(OnUiLayoutChanged);
        }

        private void UnsubscribeFromEvents(object sender, EventArgs args)
        {
            eventAggregator.Value.Unsubscribe<UiLayoutChangedEvent>(OnUiLayoutChanged);
        }

        public GraphAxisData XAxisData
        {
            get { return (GraphAxisData)GetValue(XAxisDataProperty); }
            set { SetValue(XAxisDataProperty, value); }
        }

        public GraphAxisData YAxisData
        {
            get { return (GraphAxisData)GetValue(YAxisDataProperty); }
            set { SetValue(YAxisDataProperty, value); }
        }

        public Style XAxisStyle
        {
            get { return (Style)GetValue(XAxisStyleProperty); }
            set { SetValue(XAxisStyleProperty, value); }
        }

        public Style YAxisStyle
        {
            get { return (Style)GetValue(YAxisStyleProperty); }
            set { SetValue(YAxisStyleProperty, value); }
        }

        public Style ContextMenuStyle
        {
            get { return (Style)GetValue(ContextMenuStyleProperty); }
            set { SetValue(ContextMenuStyleProperty, value); }
        }

        public double MouseMoveTolerance
        {
            get { return (double)GetValue(MouseMoveToleranceProperty); }
            set { SetValue(MouseMoveToleranceProperty, value); }
        }

        public RenderingContextType RenderingContext
        {
            get { return (RenderingContextType)GetValue(RenderingContextProperty); }
            set { SetValue(RenderingContextProperty, value); }
        }

        /// <summary>
        /// The new value is passed to UpdateRenderingContext, which changes the plot's
        /// RenderingDecorator.
        /// </summary>
        private static void OnRenderingContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;

            PhoenixGraphBase instance = (PhoenixGraphBase)d;
            instance.UpdateRenderingContext((RenderingContextType)e.NewValue);
        }

        /// <summary>
        /// Only Default and Sketch act. Any other value, such as Undefined, leaves the current
        /// decorator unchanged.
        /// </summary>
        private void UpdateRenderingContext(RenderingContextType ctx)
        {
            switch (ctx)
            {
                case RenderingContextType.Default:
                    RestoreDefaultRendering();
                    break;
                case RenderingContextType.Sketch:
                    SetSketchRendering();
                    break;
            }
        }

        /// <summary>
        /// With no decorator there is nothing to restore. The decorator is cleared only after
        /// SetSketchRendering has run, so a decorator set before any sketch switch is kept.
        /// </summary>
        private void RestoreDefaultRendering()
        {
            if (RenderingDecorator == null)
                return;
            if (currentRenderingContextType != RenderingContextType.Undefined)
                RenderingDecorator = null;
        }

        /// <summary>
        /// Installs a factory that wraps each render context in an XkcdRenderingDecorator.
        /// </summary>
        private void SetSketchRendering()
        {
            currentRenderingContextType = RenderingContextType.Sketch;
            RenderingDecorator = c => new XkcdRenderingDecorator(c);
        }

		public IEnumerable CurvesSource
		{
			get { return (IEnumerable)GetValue(CurvesSourceProperty); }
			set { SetValue(CurvesSourceProperty, value); }
		}

		/// <summary>
		/// The old collection is unsubscribed before the new one is subscribed, so only the current
		/// source triggers rebuilds. Sources that do not raise INotifyCollectionChanged are built
		/// only when the property is assigned.
		/// </summary>
		private static void OnCurvesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PhoenixGraphBase graphPlotView = (PhoenixGraphBase)d;
			graphPlotView.isCurvesSourcePropertyUsed = true;
			graphPlotView.UnSubscribeCurvesSourceCollectionChanged(e.OldValue as INotifyCollectionChanged);
			graphPlotView.SubscribeCurvesSourceCollectionChanged(e.NewValue as INotifyCollectionChanged);
			graphPlotView.CreateSeries(e.NewValue as IEnumerable);
		}

		public StyleSelector CurvesStyleSelector
		{
			get { return (StyleSelector)GetValue(CurvesStyleSelectorProperty); }
			set { SetValue(CurvesStyleSelectorProperty, value); }
		}

		/// <summary>
		/// A new selector can change both the element kind and the style, so the whole set is
		/// rebuilt, but only once a source has been assigned.
		/// </summary>
		private static void OnCurvesStyleSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PhoenixGraphBase thisPlotView = (PhoenixGraphBase)d;

			if (thisPlotView.isCurvesSourcePropertyUsed)
			{
				thisPlotView.CreateSeries(thisPlotView.CurvesSource);
			}
		}

		public ObservableDictionary<string, Thickness> Margins
		{
			get { return (ObservableDictionary<string, Thickness>)GetValue(MarginsProperty); }
			set { SetValue(MarginsProperty, value); }
		}

		public ObservableDictionary<string, Size> Sizes
		{
			get { return (ObservableDictionary<string, Size>)GetValue(SizesProperty); }
			set { SetValue(SizesProperty, value); }
		}

		/// <summary>
		/// Publishes where the plot area sits, for use outside the control. Each side is plot
		/// margin plus padding: for example, ActualPlotMargins.Left 40 and Padding.Left 8 give Left
		/// 48. The same key is overwritten on every call. Returns early while no model exists.
		/// </summary>
		private void UpdatePlotArea()
		{
			var actualModel = ActualModel;
			if (actualModel == null)
				return;

			// Adds the model's padding to its actual plot margins side by side, giving the plot
			// area's distance from each edge of the control.
			var plotAreaMargin = new Thickness(
				actualModel.ActualPlotMargins.Left + actualModel.Padding.Left,
				actualModel.ActualPlotMargins.Top + actualModel.Padding.Top,
				actualModel.ActualPlotMargins.Right + actualModel.Padding.Right,
				actualModel.ActualPlotMargins.Bottom + actualModel.Padding.Bottom);
			if (Margins == null)
				Margins = new ObservableDictionary<string, Thickness>();
			Margins["PlotArea"] = plotAreaMargin;

			var plotAreaSize = new Size(actualModel.PlotArea.Width, actualModel.PlotArea.Height);
			if (Sizes == null)
				Sizes = new ObservableDictionary<string, Size>();
			Sizes["PlotArea"] = plotAreaSize;
		}

		private static void OnLegendChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((PhoenixGraphBase)d).FillLegend();
		}

		public Legend Legend
		{
			get { return (Legend)GetValue(LegendProperty); }
			set { SetValue(LegendProperty, value); }
		}

		/// <summary>
		/// Queued at Render priority, so UpdatePlotArea reads the model after this arrange call has
		/// returned, not from inside it.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			this.Dispatcher.BeginInvoke(UpdatePlotArea, DispatcherPriority.Render);
			return base.ArrangeOverride(arrangeBounds);
		}

		/// <summary>
		/// Touch manipulations go straight to the OxyPlot controller unless already handled, and
		/// the base handler is not called.
		/// </summary>
		protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
		{
			if (!e.Handled)
			{
				e.Handled = ActualController.HandleTouchStarted(this, e.ToTouchEventArgs(this));
			}
		}

		protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
		{
			if (!e.Handled)
			{
				e.Handled = ActualController.HandleTouchDelta(this, e.ToTouchEventArgs(this));
			}
		}

		protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
		{
			if (!e.Handled)
			{
				e.Handled = ActualController.HandleTouchCompleted(this, e.ToTouchEventArgs(this));
			}
		}

		/// <summary>
		/// Removes every input binding from the controller once the base class has wired it up, so
		/// the library's default mouse and key commands do not act on this graph.
		/// </summary>
		protected override void PlotLoaded(object sender, RoutedEventArgs e)
		{
			base.PlotLoaded(sender, e);

			// Added to fix TC #18631. Controller commands from base class don't work as expected
			this.ActualController.UnbindAll();
		}

		/// <summary>
		/// Presses outside the plot area are marked handled and stop here, without reaching the
		/// base class or raising Click.
		/// </summary>
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			var p = e.GetPosition(this).ToScreenPoint();

			if (!ActualModel.PlotArea.Contains(p.X, p.Y))
			{
				e.Handled = true;
				return;
			}

			base.OnMouseDown(e);
			// The data point comes from GetDataPoint, using the model's default axes.
			Click?.Invoke(this, new GraphMouseButtonEventArgs(e, GetDataPoint(p)));
		}

		/// <summary>
		/// The base runs first. Hit testing, tooltip update and highlighting happen only for
		/// positions inside the plot area and only once a model exists.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			Point p = e.GetPosition(this);
			ScreenPoint sp = p.ToScreenPoint();

			if (ActualModel == null)
			{
				return;
			}

			if (ActualModel.PlotArea.Contains(sp.X, sp.Y))
			{
				IList<HitTestResult> hitTestResults = HitTest(new HitTestArguments(sp, MouseMoveTolerance));

				// ProcessToolTip sets updateToolTipPosition, which the next block reads, so it
				// must run first.
				ProcessToolTip(hitTestResults, sp);

				// With the pointer at (200,150) and a padding of 4, the offsets become 206 and
				// 146.
				if (updateToolTipPosition)
				{
					// Set tooltip position
					dynamicToolTip.HorizontalOffset = p.X + 10 - dynamicToolTip.ToolTipContentPadding;
					dynamicToolTip.VerticalOffset = p.Y + 10 - dynamicToolTip.ToolTipContentPadding;
				}

				// Hover highlighting is off while magnification is enabled.
				if (!CanMagnify)
				{
					ProcessCurvesHighlighting(hitTestResults, sp);
				}
			}
		}

		/// <summary>
		/// Leaving the control clears the tooltip content and turns off every highlight.
		/// </summary>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			HideToolTipContent();
			UnhighlightCurves();
		}

		public DecoratorCollection Decorators
		{
			get { return (DecoratorCollection)GetValue(DecoratorsProperty); }
			set { SetValue(DecoratorsProperty, value); }
		}

		/// <summary>
		/// Removes the annotations created for the previous decorators, then AddDecorators inserts
		/// annotations for the new collection and resets the tracking list. Only replacing the
		/// property triggers this.
		/// </summary>
		private static void OnDecoratorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var graph = (PhoenixGraphBase)d;

			foreach (var contentAnnotation in graph.decoratorAnnotations)
			{
				graph.Annotations.Remove(contentAnnotation);
			}

			graph.AddDecorators();
		}

        public bool CanMagnify
        {
            get { return (bool)GetValue(CanMagnifyProperty); }
            set { SetValue(CanMagnifyProperty, value); }
        }


        /// <summary>
        /// Converts screen to data coordinates through the model's default X and Y axes, so both
        /// axes must exist.
        /// </summary>
        protected Point GetDataPoint(ScreenPoint screenPoint)
        {
            return new Point(
                ActualModel.DefaultXAxis.InverseTransform(screenPoint.X),
                ActualModel.DefaultYAxis.InverseTransform(screenPoint.Y));
        }

        /// <summary>
        /// Queries elements in drawing order, bottom to top: annotations below the axes,
        /// annotations below the series, the series, then annotations above the series. Each
        /// element contributes at most one result. The final Reverse puts the topmost element
        /// first.
        /// </summary>
        protected virtual IList<HitTestResult> HitTest(HitTestArguments args)
        {
            List<HitTestResult> result = new List<HitTestResult>();

            Annotations.Where(a => a.Layer == AnnotationLayer.BelowAxes).ForEach(annotation =>
            {
                var r = annotation.InternalAnnotation.HitTest(args);
                if (r != null)
                {
                    result.Add(new HitTestResult(r.Element, r.NearestHitPoint, annotation));
                }
            });

            Annotations.Where(a => a.Layer == AnnotationLayer.BelowSeries).ForEach(annotation =>
            {
                var r = annotation.InternalAnnotation.HitTest(args);
                if (r != null)
                {
                    result.Add(new HitTestResult(r.Element, r.NearestHitPoint, annotation));
                }
            });

            Series.ForEach(series =>
            {
                var r = series.InternalSeries.HitTest(args);
                if (r != null)
                {
                    result.Add(new HitTestResult(r.Element, r.NearestHitPoint, series));
                }
            });

            Annotations.Where(a => a.Layer == AnnotationLayer.AboveSeries).ForEach(annotation =>
            {
                var r = annotation.InternalAnnotation.HitTest(args);
                if (r != null)
                {
                    result.Add(new HitTestResult(r.Element, r.NearestHitPoint, annotation));
                }
            });

            result.Reverse();
            return result;
        }

        /// <summary>
        /// If no hit item has highlighting enabled, everything is unhighlighted. Otherwise every
        /// highlightable item that was not hit is turned off, and every highlightable hit item is
        /// turned on, including hit items whose IsHighlightingEnabled is false.
        /// </summary>
        protected virtual void ProcessCurvesHighlighting(IEnumerable<HitTestResult> hitTestResults,
            ScreenPoint screenPoint)
        {
            IEnumerable<IHighlightable> highlightableSenders = hitTestResults
                .Where(result => result.Item is IHighlightable)
                .Select(result => result.Item as IHighlightable);

            if (highlightableSenders.Any(curve => curve.IsHighlightingEnabled) == false)
            {
                UnhighlightCurves();
                return;
            }

            // Built from all series and annotations that implement IHighlightable, using Except
            // with default equality to drop the hit ones.
            IEnumerable<IHighlightable> notSentCurves = Enumerable.Concat(Series.OfType<IHighlightable>(),
                Annotations.OfType<IHighlightable>()).Except(highlightableSenders);

            notSentCurves.ForEach(curve => curve.IsHighlighted = false);
            highlightableSenders.ForEach(curve => curve.IsHighlighted = true);
        }

        private void OnGraphToolTipClosed(object sender, RoutedEventArgs e)
        {
            UnhighlightCurves();
        }

        /// <summary>
        /// Clears tooltip content and detaches both Loaded and Unloaded subscription handlers.
        /// </summary>
        private void OnPhoenixGraphUnloaded(object sender, RoutedEventArgs e)
        {
            HideToolTipContent();

            Loaded -= SubscribeToEvents;
            Unloaded -= UnsubscribeFromEvents;
        }

		/// <summary>
		/// Before load, it registers a one-shot Loaded handler. Removing before adding keeps it
		/// registered at most once, however often this is called. After load, it detaches point
		/// handlers, clears all series and annotations, decorators included, and re-adds decorators
		/// first.
		/// </summary>
		private void CreateSeries(IEnumerable curvesSource)
		{
			if(!IsLoaded)
			{
				Loaded -= OnDeferedSeriesCreation;
				Loaded += OnDeferedSeriesCreation;
				return;
			}

			// Must run before the clear, because it walks the current elements to find their point
			// collections.
			UnsubscribePointsCollectionChanged();

			Series.Clear();
			Annotations.Clear();

			AddDecorators();

			if (curvesSource != null)
			{
				// Series are added in ascending priority: area series (0), column, stacked and row
				// series (1), marker series (2), line series (3). Items within a priority keep
				// source order. For example, a source of line A, area B, marker C yields the
				// series order B, C, A.
				var priorityQueue = new SortedDictionary<byte, List<Action>>();
				foreach (var item in curvesSource)
				{
					var curve = item as Curve;

					if (curve != null)
					{
						// The selector is asked with a null container here. Curves whose style
						// targets none of the listed types are skipped.
						var style = GetStyle(curve);

						if (style != null)
						{
							if (style.TargetType == typeof(LineSeries))
							{
								QueueAddSeriesAction(priorityQueue, 3, () => AddSeries(curve));
							}
							else if (style.TargetType == typeof(AreaAnnotation))
							{
								// Annotations are added immediately, in source order, rather than
								// queued.
								AddAnnotation(curve as AreaCurve);
							}
							else if (style.TargetType == typeof(LineAnnotation))
							{
								AddLineAnnotation(curve);
							}
							else if (style.TargetType == typeof(AreaSeries))
							{
								QueueAddSeriesAction(priorityQueue, 0, () => AddAreaSeries(curve as AreaCurve));
							}
							else if (style.TargetType == typeof(MarkerSeries))
							{
								QueueAddSeriesAction(priorityQueue, 2, () => AddMarkerSeries(curve));
							}
							else if (style.TargetType == typeof(ColumnSeries))
							{
								QueueAddSeriesAction(priorityQueue, 1, () => AddColumnSeries(curve));
							}
							else if (style.TargetType == typeof(StackedColumnSeries))
							{
								QueueAddSeriesAction(priorityQueue, 1, () => AddStackedColumnSeries(curve));
							}
							else if (style.TargetType == typeof(RowSeries))
							{
								QueueAddSeriesAction(priorityQueue, 1, () => AddRowSeries(curve));
							}
						}
						else
						{
							// With no style, whether because there is no selector or it returned
							// null, the curve becomes a line series.
							QueueAddSeriesAction(priorityQueue, 3, () => AddSeries(curve));
						}
					}
					else
					{
						// Non-Curve items go to AddSeries, which builds a line series only if the
						// item is an enumerable.
						QueueAddSeriesAction(priorityQueue, 3, () => AddSeries(item));
					}
				}

				foreach (List<Action> actions in priorityQueue.Values)
				{
					foreach (Action func in actions)
					{
						func();
					}
				}
			}

			// The legend is refilled after every element exists, then the plot is redrawn.
			FillLegend();
			InvalidatePlot();
		}

		/// <summary>
		/// Creates the list for a priority on first use, then appends.
		/// </summary>
		private void QueueAddSeriesAction(SortedDictionary<byte, List<Action>> queue, byte priority, Action action)
		{
			if (!queue.TryGetValue(priority, out List<Action> list))
			{
				list = new List<Action>();
				queue[priority] = list;
			}
			list.Add(action);
		}

		/// <summary>
		/// Detaches itself first so the deferred build runs once, using whatever CurvesSource holds
		/// at load time.
		/// </summary>
		private void OnDeferedSeriesCreation(object sender, RoutedEventArgs e)
		{
			Loaded -= OnDeferedSeriesCreation;
			CreateSeries(CurvesSource);
		}

        /// <summary>
        /// DisplayMarkers is bound one-way to the curve, so toggling it on the curve updates the
        /// series. Both the points and the markers redraw the plot when they change.
        /// </summary>
        private void AddMarkerSeries(Curve curve)
        {
            var d = new MarkerSeries { DataContext = curve, ItemsSource = curve.Points, MarkerPoints = curve.Markers };
            Binding binding = new Binding
            {
                Source = curve,
                Path = new PropertyPath(nameof(curve.DisplayMarkers)),
                Mode = BindingMode.OneWay
            };
            d.SetBinding(MarkerSeries.DisplayMarkersProperty, binding);

            SubscribePointsCollectionChanged(d.ItemsSource);
            SubscribePointsCollectionChanged(d.MarkerPoints);

            SetStyle(d, curve);

            Series.Add(d);
        }

		/// <summary>
		/// Each decorator becomes a Control with the decorator's template, wrapped in a
		/// ContentAnnotation on its layer. Insert(0) reverses the order: decorators D1, D2 leave
		/// the annotations starting with D2, D1.
		/// </summary>
		private void AddDecorators()
		{
			decoratorAnnotations.Clear();

			if (Decorators != null)
			{
				foreach (var decorator in Decorators)
				{
					var annotation = new ContentAnnotation
					{
						Content = new Control
						{
							Template = decorator.Template,
						},
						Layer = decorator.Layer
					};

					decoratorAnnotations.Add(annotation);

					Annotations.Insert(0, annotation);
				}
			}
		}

		/// <summary>
		/// A Curve becomes a LineSeries mapped to its X and Y fields, with its selected points. Any
		/// other enumerable becomes a LineSeries with default settings. Anything else adds nothing.
		/// </summary>
		private void AddSeries(object item)
		{
			LineSeries result = null;
			var curve = item as Curve;
			if (curve != null)
			{
				result = new LineSeries
				{
					DataFieldX = "X",
					DataFieldY = "Y",
					DataContext = curve,
					ItemsSource = curve.Points,
					SelectedItemsSource = curve.SelectedPoints
				};
			}
			else
			{
				var enumerable = item as IEnumerable;
				if (enumerable != null)
					result = new LineSeries()
					{
						DataContext = enumerable,
						ItemsSource = enumerable
					};
			}

			if (result != null)
			{
				SubscribePointsCollectionChanged(result.ItemsSource);
				SubscribePointsCollectionChanged(result.SelectedItemsSource);

				// For the plain-enumerable case, curve is null here, and the selector is called
				// with a null item.
				SetStyle(result, curve);

				Series.Add(result);
			}
		}

		/// <summary>
		/// Does nothing when the curve is not an AreaCurve, because the caller's cast then gives
		/// null. Its four point collections trigger redraws when they change.
		/// </summary>
		private void AddAnnotation(AreaCurve areaCurve)
		{
			if (areaCurve == null)
				return;

			var areaAnnotation = new AreaAnnotation()
			{
				DataContext = areaCurve,
				Points1 = areaCurve.Points,
				Points2 = areaCurve.Points2,
				ConstantY2 = areaCurve.AreaLimitsY,
				SelectedPoints1 = areaCurve.SelectedPoints,
				SelectedPoints2 = areaCurve.SelectedPoints2
			};

			SubscribePointsCollectionChanged(areaAnnotation.Points1);
			SubscribePointsCollectionChanged(areaAnnotation.Points2);
			SubscribePointsCollectionChanged(areaAnnotation.SelectedPoints1);
			SubscribePointsCollectionChanged(areaAnnotation.SelectedPoints2);

			SetStyle(areaAnnotation, areaCurve);

			Annotations.Add(areaAnnotation);
		}

		/// <summary>
		/// Only the first point is used. A point of (NaN, 65) gives a horizontal line at Y 65, and
		/// (1000, NaN) gives a vertical line at X 1000. When both or neither coordinate is NaN, the
		/// type is left at its default. A curve without points adds nothing.
		/// </summary>
		private void AddLineAnnotation(Curve curve)
		{
			var point = curve?.Points.FirstOrDefault();

            if (point is { })
            {
                LineAnnotation result = new LineAnnotation()
                {
                    DataContext = curve,
                };

                if (double.IsNaN(point.X) && !double.IsNaN(point.Y))
                {
                    result.Y = point.Y;
                    result.Type = LineAnnotationType.Horizontal;
                }
                else if (double.IsNaN(point.Y) && !double.IsNaN(point.X))
                {
                    result.X = point.X;
                    result.Type = LineAnnotationType.Vertical;
                }

                SetStyle(result, curve);

                Annotations.Add(result);
            }
        }

		/// <summary>
		/// Does nothing when the curve is not an AreaCurve. It uses the same four point collections
		/// and the same Y limit as AddAnnotation, but produces a series rather than an annotation.
		/// </summary>
		private void AddAreaSeries(AreaCurve areaCurve)
		{
			if (areaCurve == null)
				return;

			var areaSeries = new AreaSeries()
			{
				DataContext = areaCurve,
				Points = areaCurve.Points,
				Points2 = areaCurve.Points2,
				SelectedPoints = areaCurve.SelectedPoints,
				SelectedPoints2 = areaCurve.SelectedPoints2,
				ConstantY2 = areaCurve.AreaLimitsY,
			};

			SubscribePointsCollectionChanged(areaSeries.Points);
			SubscribePointsCollectionChanged(areaSeries.Points2);
			SubscribePointsCollectionChanged(areaSeries.SelectedPoints);
			SubscribePointsCollectionChanged(areaSeries.SelectedPoints2);

			SetStyle(areaSeries, areaCurve);

			Series.Add(areaSeries);
		}

		/// <summary>
		/// Data, Command and Id are attached only when the curve's runtime type is exactly
		/// StackedCurve, not a subclass. Otherwise they stay null.
		/// </summary>
		private void AddColumnSeries(Curve curve)
		{
            ExtendedHierarchicalUIData[] data = null;
            string id = null;
            ICommand command = null;
            if (curve.GetType() == typeof(StackedCurve))
            {
                StackedCurve cols = curve as StackedCurve;
                data = (curve is StackedCurve ? (curve as StackedCurve)!.Data : null);
                id = cols?.CurveType;
                command = cols?.Command;

            }
            var columnSeries = new ColumnSeries
            {
                DataContext = curve,
                ItemsSource = curve.Points,
                ValueField = "Y",
                Data = data,
                Command = command,
                Id = id
            };

			SetStyle(columnSeries, curve);

			Series.Add(columnSeries);
		}

		/// <summary>
		/// Only an exact StackedCurve produces a series. Curves of any other type are skipped
		/// without error.
		/// </summary>
		private void AddStackedColumnSeries(Curve curve)
		{
			if (curve.GetType() == typeof(StackedCurve))
            {
                StackedCurve cols = curve as StackedCurve;
                var columnSeries = new StackedColumnSeries
				{
					DataContext = cols,
					ItemsSource = cols?.Points,
					ValueField = "Y",
					IsStacked = true,
					Data = cols?.Data,
					Command = cols?.Command,
					Id = cols?.CurveType
				};

				SetStyle(columnSeries, curve);

				Series.Add(columnSeries);
			}
		}

		private void AddRowSeries(Curve curve)
		{
			var rowSeries = new RowSeries
			{
				DataContext = curve,
				ItemsSource = curve.Points,
				ValueField = "Y",
			};

			SetStyle(rowSeries, curve);

			Series.Add(rowSeries);
		}

		/// <summary>
		/// Used only to classify curves. It passes no container.
		/// </summary>
		private Style GetStyle(Curve curve)
        {
            return CurvesStyleSelector?.SelectStyle(curve, null);
        }

		/// <summary>
		/// Asks the selector again, this time with the real element as the container, so the style
		/// applied may differ from the one GetStyle used to choose the element kind.
		/// </summary>
		private void SetStyle(FrameworkElement element, Curve curve)
		{
            if (CurvesStyleSelector != null)
            {
                element.Style = CurvesStyleSelector.SelectStyle(curve, element);
            }
		}

		private void SubscribeCurvesSourceCollectionChanged(INotifyCollectionChanged ncc)
		{
			if (ncc != null)
				ncc.CollectionChanged += OnCurvesSourceCollectionChanged;
		}

		private void UnSubscribeCurvesSourceCollectionChanged(INotifyCollectionChanged ncc)
		{
			if (ncc != null)
				ncc.CollectionChanged -= OnCurvesSourceCollectionChanged;
		}

		/// <summary>
		/// Any change to the source collection, even a single add, rebuilds every series and
		/// annotation.
		/// </summary>
		private void OnCurvesSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CreateSeries(CurvesSource);
		}

		private void SubscribePointsCollectionChanged(object points)
		{
			var ncc = points as INotifyCollectionChanged;
			if (ncc != null)
				ncc.CollectionChanged += OnPointsCollectionChanged;
		}

		/// <summary>
		/// Mirrors the subscriptions made by the Add methods. Line series drop their selected
		/// points. Area series drop all four collections, and other series drop ItemsSource. Marker
		/// series also drop their markers. Area annotations drop all four collections.
		/// </summary>
		private void UnsubscribePointsCollectionChanged()
		{
			var series = Series;
			if (series.Any())
			{
				foreach (var serie in series)
				{
					if (serie is LineSeries line)
						UnsubscribePointsCollectionChanged(line.SelectedItemsSource);

					if (serie is AreaSeries areaSerie)
					{
                        UnsubscribePointsCollectionChanged(areaSerie.Points);
                        UnsubscribePointsCollectionChanged(areaSerie.Points2);
                        UnsubscribePointsCollectionChanged(areaSerie.SelectedPoints);
                        UnsubscribePointsCollectionChanged(areaSerie.SelectedPoints2);
					}
					else
						UnsubscribePointsCollectionChanged(serie.ItemsSource);

                    if (serie is MarkerSeries markerSeries)
                    {
                        UnsubscribePointsCollectionChanged(markerSeries.MarkerPoints);
                    }
				}
			}

			var annotations = Annotations;
			if (annotations.Any())
			{
				foreach (var annotation in annotations.OfType<AreaAnnotation>())
				{
					UnsubscribePointsCollectionChanged(annotation.Points1);
					UnsubscribePointsCollectionChanged(annotation.Points2);
					UnsubscribePointsCollectionChanged(annotation.SelectedPoints1);
					UnsubscribePointsCollectionChanged(annotation.SelectedPoints2);
				}
			}
		}

        private void UnsubscribePointsCollectionChanged(object points)
        {
            var ncc = points as INotifyCollectionChanged;
            if (ncc != null)
                ncc.CollectionChanged -= OnPointsCollectionChanged;
        }

		/// <summary>
		/// A point change only redraws. It does not rebuild series, legend or styles.
		/// </summary>
		private void OnPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			InvalidatePlot();
		}

		private void UnhighlightCurves()
		{
			Enumerable.Concat(Series.OfType<IHighlightable>(), Annotations.OfType<IHighlightable>())
				.ForEach(curve => curve.IsHighlighted = false);
		}

		/// <summary>
		/// Lists highlightable series first, then highlightable annotations, but only those whose
		/// DataContext is a Curve with DisplayOnLegend set. Reset replaces the whole item list.
		/// Nothing happens while Legend is null.
		/// </summary>
		private void FillLegend()
		{
			if (Legend != null)
			{
				var legendItems = new List<LegendItem>();

				if (Series != null)
				{
					Series.Where(series => series is IHighlightable).ForEach(series =>
					{
						if (series.DataContext is Curve curve && curve.DisplayOnLegend)
						{
							legendItems.Add(new LegendItem(series as IHighlightable) { DataContext = curve });
						}
					});
				}

				if (Annotations != null)
				{
					Annotations.Where(annotation => annotation is IHighlightable).ForEach(annotation =>
					{
						if (annotation.DataContext is Curve curve && curve.DisplayOnLegend)
						{
							legendItems.Add(new LegendItem(annotation as IHighlightable) { DataContext = curve });
						}
					});
				}

				Legend.LegendItems.Reset(legendItems);
			}
		}

		/// <summary>
		/// Rebuilds the axes only when the layout actually changed, which re-applies their styles.
		/// </summary>
		private void OnUiLayoutChanged(UiLayoutChangedEvent e)
		{
			if (e.PreviousLayout != e.CurrentLayout)
			{
				// Refresh style of auto axis
				UpdateAxis();
			}
		}

		/// <summary>
		/// The old data is unsubscribed before the new data is subscribed, so only the current axis
		/// data can trigger UpdateAxis.
		/// </summary>
		private static void OnAxisDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var graphPlotView = (PhoenixGraphBase)d;
			graphPlotView.UnsubscribeAxisDataEvents(e.OldValue as GraphAxisData);
			graphPlotView.SubscribeAxisDataEvents(e.NewValue as GraphAxisData);
			graphPlotView.UpdateAxis();
		}

		private void SubscribeAxisDataEvents(GraphAxisData graphAxisData)
		{
			if (graphAxisData != null)
			{
				graphAxisData.AxisTypeChanged += OnAxisTypeChanged;
			}
		}

		private void UnsubscribeAxisDataEvents(GraphAxisData graphAxisData)
		{
			if (graphAxisData != null)
			{
				graphAxisData.AxisTypeChanged -= OnAxisTypeChanged;
			}
		}

		private void OnAxisTypeChanged(object sender, EventArgs e)
		{
			UpdateAxis();
		}

		/// <summary>
		/// Does nothing until both axis data objects are set. It clears every axis, then adds X
		/// before Y, each built, styled and bound afresh.
		/// </summary>
		private void UpdateAxis()
		{
			var x = XAxisData;
			var y = YAxisData;
			if (x == null || y == null)
				return;

			Axes.Clear();

			var xAxis = CreateAxis(x.AxisType);
			BindAxisStyle(xAxis, nameof(XAxisStyle));
			BindAxisProperties(xAxis, x);
			Axes.Add(xAxis);

			var yAxis = CreateAxis(y.AxisType);
			BindAxisStyle(yAxis, nameof(YAxisStyle));
			BindAxisProperties(yAxis, y);
			Axes.Add(yAxis);
		}

		/// <summary>
		/// Binds the axis Style to this graph's own property by name, so later changes to
		/// XAxisStyle or YAxisStyle reach the axis.
		/// </summary>
		private void BindAxisStyle(FrameworkElement axis, string path)
		{
			var axisStyleBinding = new Binding()
			{
				Source = this,
				Path = new PropertyPath(path)
			};
			axis.SetBinding(StyleProperty, axisStyleBinding);
		}

		/// <summary>
		/// Default is treated as a logarithmic axis. Any value not listed throws.
		/// </summary>
		private static AxisBase CreateAxis(AxisType type)
		{
			switch (type)
			{
				case AxisType.Default:
				case AxisType.AudiologicalLogarithmic:
				case AxisType.Logarithmic:
				case AxisType.Frequency:
					return new AudiologicalLogAxis();
				case AxisType.Category:
				case AxisType.Categorical:
				case AxisType.StringLabels:
					return new CategoryAxis();
				case AxisType.Linear:
				case AxisType.Decibel:
				case AxisType.GenericValues:
				case AxisType.Numeric:
				case AxisType.NumericDecibel:
				case AxisType.SensationLevel:
					return new LinearAxis();
				default:
					throw new InvalidOperationException("Unknown type of the axis");
			}
		}

		/// <summary>
		/// All bindings are one-way from the axis data. MajorStep, MinorStep, LabelMinimum,
		/// LabelMaximum, LabelStep and TitleHorizontalPosition are bound only if they are non-null
		/// when the axis is built. A later value for a property that was null then takes effect
		/// only after the axes are rebuilt.
		/// </summary>
		private static void BindAxisProperties(AxisBase target, GraphAxisData source)
		{
			var showAxisBinding = new Binding()
			{
				Source = source,
				Path = new PropertyPath(nameof(source.ShowAxis)),
				Mode = BindingMode.OneWay
			};
			target.SetBinding(AxisBase.ShowAxisProperty, showAxisBinding);

			var minimumBinding = new Binding()
			{
				Source = source,
				Path = new PropertyPath(nameof(source.Minimum)),
				Mode = BindingMode.OneWay
			};
			target.SetBinding(OxyPlot.Wpf.Axis.MinimumProperty, minimumBinding);

			var maximumBinding = new Binding()
			{
				Source = source,
				Path = new PropertyPath(nameof(source.Maximum)),
				Mode = BindingMode.OneWay
			};
			target.SetBinding(OxyPlot.Wpf.Axis.MaximumProperty, maximumBinding);

			if (source.MajorStep != null)
			{
				var majorStepBinding = new Binding()
				{
					Source = source,
					Path = new PropertyPath(nameof(source.MajorStep)),
					Mode = BindingMode.OneWay
				};
				target.SetBinding(OxyPlot.Wpf.Axis.MajorStepProperty, majorStepBinding);
			}

			if (source.MinorStep != null)
			{
				var minorStepBinding = new Binding()
				{
					Source = source,
					Path = new PropertyPath(nameof(source.MinorStep)),
					Mode = BindingMode.OneWay
				};
				target.SetBinding(OxyPlot.Wpf.Axis.MinorStepProperty, minorStepBinding);
			}

			var titleBinding = new Binding()
			{
				Source = source,
				Path = new PropertyPath(nameof(source.Label)),
				Mode = BindingMode.OneWay
			};
			target.SetBinding(OxyPlot.Wpf.Axis.TitleProperty, titleBinding);

			var labelKeyFormatString = new Binding()
			{
				Source = source,
				Path = new PropertyPath(nameof(source.LabelKeyFormatString)),
				Mode = BindingMode.OneWay
			};
			target.SetBinding(AxisBase.LabelKeyFormatStringProperty, labelKeyFormatString);

			if (source.LabelMinimum != null)
			{
				var labelMinimumBinding = new Binding()
				{
					Source = source,
					Path = new PropertyPath(nameof(source.LabelMinimum)),
					Mode = BindingMode.OneWay
				};
				target.SetBinding(AxisBase.LabelMinimumProperty, labelMinimumBinding);
			}

			if (source.LabelMaximum != null)
			{
				var labelMaximumBinding = new Binding()
				{
					Source = source,
					Path = new PropertyPath(nameof(source.LabelMaximum)),
					Mode = BindingMode.OneWay
				};
				target.SetBinding(AxisBase.LabelMaximumProperty, labelMaximumBinding);
			}

			if (source.LabelStep != null)
			{
				var labelStepBinding = new Binding()
				{
					Source = source,
					Path = new PropertyPath(nameof(source.LabelStep)),
					Mode = BindingMode.OneWay
				};
				target.SetBinding(AxisBase.LabelStepProperty, labelStepBinding);
			}

			// Category axes also take their labels and label key path from the axis data.
			if (target is CategoryAxis categoryAxis)
			{
				var labelsSourceBinding = new Binding
				{
					Source = source,
					Path = new PropertyPath(nameof(source.LabelsSource)),
					Mode = BindingMode.OneWay
				};
				categoryAxis.SetBinding(CategoryAxis.ItemsSourceProperty, labelsSourceBinding);

				var labelKeyMemberPath = new Binding
				{
					Source = source,
					Path = new PropertyPath(nameof(source.LabelKeyMemberPath)),
					Mode = BindingMode.OneWay
				};
				categoryAxis.SetBinding(CategoryAxis.LabelKeyMemberPathProperty, labelKeyMemberPath);
			}

            if (source.TitleHorizontalPosition != null)
            {
                var titleHorizontalAlignmentBinding = new Binding
                {
                    Source = source,
                    Path = new PropertyPath(nameof(source.TitleHorizontalPosition)),
                    Mode = BindingMode.OneWay
                };
                target.SetBinding(AxisBase.TitleHorizontalPositionProperty, titleHorizontalAlignmentBinding);
            }
		}

		public double MouseHitTolerance
		{
			get { return (double)GetValue(MouseHitToleranceProperty); }
			set { SetValue(MouseHitToleranceProperty, value); }
		}

		public bool ShowToolTip
		{
			get { return (bool)GetValue(ShowToolTipProperty); }
			set { SetValue(ShowToolTipProperty, value); }
		}

        /// <summary>
        /// Each hit counts only if its item's DataContext is a Curve, its element can map a screen
        /// point to data, and the curve returns non-blank text. Coordinates are rounded first:
        /// (1000.4, 24.6) asks for (1000, 25). LineSeries hits are "Line", and every other kind is
        /// "Area".
        /// </summary>
        protected virtual void ProcessToolTip(IEnumerable<HitTestResult> hitTestResults, ScreenPoint screenPoint)
		{
			if (!ShowToolTip)
			{
				return;
			}

			if (!hitTestResults.Any())
			{
				HideToolTipContent();
				return;
			}

			var toolTips = new List<CurveDetails>();

			hitTestResults.ForEach(result =>
			{
				Curve curve = ((FrameworkElement)result.Item).DataContext as Curve;

				if (curve == null)
				{
					return;
				}

				IDataPointProvider seriesSlike = result.Element as IDataPointProvider;

				if (seriesSlike == null)
				{
					return;
				}

				DataPoint? point = seriesSlike.GetDataPoint(screenPoint);

				if (!point.HasValue)
				{
					return;
				}

				string toolTipValue = curve.GetToolTip(new Point(Math.Round(point.Value.X), Math.Round(point.Value.Y)));

				if (string.IsNullOrWhiteSpace(toolTipValue))
				{
					return;
				}

				string type = (result.Item as LineSeries) != null ? "Line" : "Area";

				toolTips.Add(new CurveDetails { Type = type, ToolTipValue = toolTipValue });
			});

			if (toolTips.Count != 0)
			{
				// Line entries take precedence: if any exist, area entries are dropped.
				var processLine = toolTips.Any(t => t.Type.Equals("Line"));

				// Reverse undoes the topmost-first order of the hit results. Distinct then drops
				// repeated text, and each entry becomes one "<br/>"-separated line.
				IEnumerable<string> curves = toolTips
					.Where(t => processLine ? t.Type.Equals("Line") : t.Type.Equals("Area"))
					.Reverse()
					.Select(curve => curve.ToolTipValue)
					.Distinct();

				var newToolTipContent = string.Join("<br/>", curves);

				dynamicToolTip.Content = newToolTipContent;

				// Line tooltips always follow the pointer. Area tooltips stay where they appeared
				// until their text changes.
				updateToolTipPosition = processLine || !string.Equals(newToolTipContent, lastToolTipContent);
				lastToolTipContent = newToolTipContent;
			}
			else
			{
				HideToolTipContent();
			}
		}

		/// <summary>
		/// Resetting these makes the next content appear at the pointer. Null content makes the
		/// tooltip stop its timer and close.
		/// </summary>
		private void HideToolTipContent()
		{
			updateToolTipPosition = true;
			lastToolTipContent = null;
			dynamicToolTip.Content = null;
		}
    }
}
