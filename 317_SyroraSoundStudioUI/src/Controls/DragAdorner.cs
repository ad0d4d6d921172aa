/*
 * Draws a templated copy of a dragged object in the adorner layer of an element and keeps that
 * copy centred on the pointer while a drag passes over the element. Show builds a ContentPresenter
 * from the stored data and template, then subscribes to DragOver and joins the layer. Each
 * DragOver runs UpdateDragPosition, which moves RenderPoint, and because RenderPoint affects
 * arrange, ArrangeOverride re-centres the presenter. Hide either removes the adorner at once or
 * first slides it back to the first recorded pointer position while fading it out.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Syrora.SoundStudio.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public class DragAdorner : Adorner
    {
        /// <summary>
        /// Pointer position relative to the adorned element. AffectsArrange makes every change
        /// re-run ArrangeOverride, so the preview follows both DragOver updates and the revert
        /// animation in Hide.
        /// </summary>
        public static readonly DependencyProperty RenderPointProperty = DependencyProperty.Register(
            "RenderPosition",
            typeof (Point),
            typeof (DragAdorner),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Written once by the constructor and not read anywhere in this class.
        /// </summary>
        public static readonly DependencyProperty SourceEffectsProperty = DependencyProperty.Register(
            "SourceEffects",
            typeof (DragDropEffects),
            typeof (DragAdorner),
            new FrameworkPropertyMetadata(DragDropEffects.None));

        /// <summary>
        /// Rewritten on every DragOver from the event's Effects, with All turned into None.
        /// </summary>
        public static readonly DependencyProperty TargetEffectsProperty = DependencyProperty.Register(
            "TargetEffects",
            typeof (DragDropEffects),
            typeof (DragAdorner),
            new FrameworkPropertyMetadata(DragDropEffects.None));
        
        private readonly UIElement adornedElement;
        private readonly object dataContext;
        private readonly DataTemplate objectTemplate;

        private ContentPresenter presenter;
        private AdornerLayer adornerLayer;
        /// <summary>
        /// First pointer position seen by UpdateDragPosition. It stays null until the first
        /// DragOver, and Hide can only animate back when it has a value.
        /// </summary>
        private Point? startLocation;

        /// <summary>
        /// Only the arguments are stored here. The presenter does not exist until Show, so layout
        /// must not run on this adorner before Show is called.
        /// </summary>
        public DragAdorner(UIElement adornedElement, DataTemplate objectTemplate, object dataContext, DragDropEffects sourceEffects) : base(adornedElement)
        {
            DataContext = dataContext;
            SourceEffects = sourceEffects;
            this.adornedElement = adornedElement;
            this.objectTemplate = objectTemplate;
            this.dataContext = dataContext;
        }

        public Point RenderPoint
        {
            get { return (Point) GetValue(RenderPointProperty); }
            set { SetValue(RenderPointProperty, value); }
        }

        public DragDropEffects SourceEffects
        {
            get { return (DragDropEffects) GetValue(SourceEffectsProperty); }
            set { SetValue(SourceEffectsProperty, value); }
        }

        public DragDropEffects TargetEffects
        {
            get { return (DragDropEffects) GetValue(TargetEffectsProperty); }
            set { SetValue(TargetEffectsProperty, value); }
        }
        
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Show creates the presenter before ShowCore adds the adorner to the layer, which lets
        /// MeasureOverride and ArrangeOverride rely on the presenter when layout happens.
        /// </summary>
        public void Show()
        {
            presenter = new ContentPresenter
            {
                Content = dataContext,
                ContentTemplate = objectTemplate
            };

            // Registering the presenter as both visual and logical child lets it render and take
            // part in property and resource lookup through the adorner.
            AddVisualChild(presenter);
            AddLogicalChild(presenter);
            ShowCore();
        }

        public void Hide(bool revert)
        {
            // Without a recorded start point there is nowhere to slide back to, so a revert before
            // any DragOver just hides immediately.
            if (revert && startLocation.HasValue)
            {
                Duration animationDuration = new Duration(TimeSpan.FromMilliseconds(300));
                PointAnimation locationAnimation = new PointAnimation(startLocation.Value, animationDuration);
                // HideCore is deferred to the animation's end so the adorner stays visible while
                // it slides and fades over the 300 ms.
                locationAnimation.Completed += (_, __) => HideCore();

                BeginAnimation(RenderPointProperty, locationAnimation);
                BeginAnimation(OpacityProperty, new DoubleAnimation(1, 0, animationDuration));
            }
            else
            {
                HideCore();
            }
        }

        public void UpdateDragPosition(object sender, DragEventArgs e)
        {
            TargetEffects = (e.Effects != DragDropEffects.All) ? e.Effects : DragDropEffects.None;
            RenderPoint = e.GetPosition(AdornedElement);
            // The ?? keeps only the first position, so later moves never change where a revert
            // returns to.
            startLocation = startLocation ?? RenderPoint;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            presenter.Measure(constraint);
            return presenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size presenterSize = presenter.DesiredSize;
            // Centres the presenter on the pointer. For example, RenderPoint (100,50) with a 40x20
            // presenter gives a rectangle at (80,40).
            Point targetPosition = RenderPoint - new Vector(presenterSize.Width/2, presenterSize.Height/2);
            Rect rect = new Rect(targetPosition, presenterSize);
            presenter.Arrange(rect);
            return finalSize;
        }

        /// <summary>
        /// The index is ignored because VisualChildrenCount is always 1.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return presenter;
        }
        
        private void ShowCore()
        {
            // Position updates arrive only while the drag is over the adorned element itself.
            adornedElement.DragOver += UpdateDragPosition;
            adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
            adornerLayer.Add(this);
        }

        private void HideCore()
        {
            // This undoes ShowCore, so Hide needs Show to have run first, since the stored layer
            // is used here and then cleared.
            adornedElement.DragOver -= UpdateDragPosition;
            adornerLayer.Remove(this);
            adornerLayer = null;
        }
    }
}
