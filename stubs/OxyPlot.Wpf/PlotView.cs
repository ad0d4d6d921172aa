// Stand-in for OxyPlot.Wpf (not served here): the plot control holding axis, series and annotation elements.
namespace OxyPlot.Wpf
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Plot control: its <see cref="Axes"/>, <see cref="Series"/> and <see cref="Annotations"/> elements make the
    /// <see cref="ActualModel"/>, which is drawn on a canvas (through <see cref="RenderingDecorator"/> when set).
    /// </summary>
    public class PlotView : Control, IPlotView, IPlot
    {
        private readonly Canvas canvas = new Canvas { ClipToBounds = true };
        private readonly PlotModel internalModel = new PlotModel();
        private readonly System.Collections.Generic.HashSet<FrameworkElement> logicalChildren = new System.Collections.Generic.HashSet<FrameworkElement>();
        private bool isUpdateRequired = true;

        public PlotView()
        {
            this.Axes = new ObservableCollection<Axis>();
            this.Series = new ObservableCollection<Series>();
            this.Annotations = new ObservableCollection<Annotation>();
            this.Axes.CollectionChanged += this.OnElementsChanged;
            this.Series.CollectionChanged += this.OnElementsChanged;
            this.Annotations.CollectionChanged += this.OnElementsChanged;
            this.ActualController = new PlotController();
            ((IPlotModel)this.internalModel).AttachPlotView(this);
            this.AddVisualChild(this.canvas);
            this.Loaded += this.PlotLoaded;
        }

        /// <summary>Gets the axis elements.</summary>
        public ObservableCollection<Axis> Axes { get; }

        /// <summary>Gets the series elements.</summary>
        public ObservableCollection<Series> Series { get; }

        /// <summary>Gets the annotation elements.</summary>
        public ObservableCollection<Annotation> Annotations { get; }

        /// <summary>Gets the plot model made from the elements.</summary>
        public PlotModel ActualModel => this.internalModel;

        Model IView.ActualModel => this.internalModel;

        /// <summary>Gets the controller of the plot's input.</summary>
        public IPlotController ActualController { get; }

        IController IView.ActualController => this.ActualController;

        /// <summary>Gets or sets a function wrapping the render context (e.g. a sketch look).</summary>
        public Func<IRenderContext, IRenderContext> RenderingDecorator { get; set; }

        public OxyRect ClientArea => new OxyRect(0, 0, this.ActualWidth, this.ActualHeight);

        protected override System.Collections.IEnumerator LogicalChildren => this.logicalChildren.GetEnumerator();

        protected override int VisualChildrenCount => 1;

        protected override System.Windows.Media.Visual GetVisualChild(int index) => this.canvas;

        /// <summary>Rebuilds the model from the elements (with their data when updateData) and redraws.</summary>
        public void InvalidatePlot(bool updateData = true)
        {
            this.isUpdateRequired |= updateData;
            this.InvalidateArrange();
        }

        public void ElementAppearanceChanged(object element) => this.InvalidatePlot(false);

        public void ElementDataChanged(object element) => this.InvalidatePlot(true);

        /// <summary>
        /// Hiding the tracker does nothing in this stub, whereas the OxyPlot.Wpf plot view hides
        /// its tracker control.
        /// </summary>
        public void HideTracker()
        {
        }

        /// <summary>
        /// The hit result is ignored and no tracker is shown in this stub, unlike OxyPlot.Wpf,
        /// which shows a tracker control for the hit point.
        /// </summary>
        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void SetClipboardText(string text) => Clipboard.SetText(text);

        /// <summary>
        /// The cursor type is ignored in this stub; the OxyPlot.Wpf view sets its mouse cursor to
        /// match it.
        /// </summary>
        public void SetCursorType(CursorType cursorType)
        {
        }

        public void HideZoomRectangle()
        {
        }

        /// <summary>
        /// No zoom rectangle appears in this stub, unlike OxyPlot.Wpf, which shows the rectangle
        /// over the plot while the user zooms.
        /// </summary>
        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        /// <summary>The plot was loaded: draw it.</summary>
        protected virtual void PlotLoaded(object sender, RoutedEventArgs e)
        {
            this.InvalidatePlot();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this.canvas.Measure(constraint);
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width, double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            this.canvas.Arrange(new Rect(arrangeBounds));
            this.Render(arrangeBounds);
            return arrangeBounds;
        }

        private void Render(Size size)
        {
            if (size.Width <= 0 || size.Height <= 0)
            {
                return;
            }

            this.SynchronizeModel();
            this.canvas.Children.Clear();
            IRenderContext rc = new CanvasRenderContext(this.canvas);
            if (this.RenderingDecorator != null)
            {
                rc = this.RenderingDecorator(rc);
            }

            ((IPlotModel)this.internalModel).Update(this.isUpdateRequired);
            this.isUpdateRequired = false;
            ((IPlotModel)this.internalModel).Render(rc, size.Width, size.Height);
        }

        private void SynchronizeModel()
        {
            var m = this.internalModel;
            m.Axes.Clear();
            foreach (var a in this.Axes)
            {
                m.Axes.Add(a.CreateModel());
            }

            m.Series.Clear();
            foreach (var s in this.Series)
            {
                m.Series.Add(s.CreateModel());
            }

            m.Annotations.Clear();
            foreach (var a in this.Annotations)
            {
                m.Annotations.Add(a.CreateModel());
            }
        }

        private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var current = this.Axes.Cast<FrameworkElement>().Concat(this.Series).Concat(this.Annotations).ToList();
            foreach (var element in this.logicalChildren.Where(c => !current.Contains(c)).ToList())
            {
                this.logicalChildren.Remove(element);
                this.RemoveLogicalChild(element);
            }

            if (e.NewItems != null)
            {
                foreach (FrameworkElement element in e.NewItems)
                {
                    if (this.logicalChildren.Add(element))
                    {
                        this.AddLogicalChild(element);
                    }
                }
            }

            this.InvalidatePlot();
        }
    }
}
