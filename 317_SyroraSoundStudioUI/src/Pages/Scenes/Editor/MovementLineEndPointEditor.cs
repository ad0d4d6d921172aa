using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    using System.ComponentModel;
    using System.Windows.Media;

    using Syrora.SoundStudio.Data;

    /// <summary>
    /// Provides a thumb which is aligned on the end point of a <see cref="ObservableLineMovement"/>.
    /// The user can drag this thumb and change the end point of the line.
    /// </summary>
    [TemplatePart(Name = PartThumbName, Type = typeof(Thumb))]
    public sealed class MovementLineEndPointEditor : Thumb
    {
        /// <summary>
        /// The change callback moves the PropertyChanged subscription from the old line movement to
        /// the new one, so only line movements are tracked.
        /// </summary>
        public static readonly DependencyProperty MovementProperty =
            DependencyProperty.Register(
                "Movement",
                typeof(ObservableMovementBase),
                typeof(MovementLineEndPointEditor),
                new FrameworkPropertyMetadata(OnMovementPropertyChanged));

        /// <summary>
        /// Changing the converter repositions the thumb at once, because screen positions depend on
        /// it.
        /// </summary>
        public static readonly DependencyProperty CoordinatesConverterProperty =
            DependencyProperty.Register(
                "CoordinatesConverter",
                typeof(IValueConverter),
                typeof(MovementLineEndPointEditor),
                new FrameworkPropertyMetadata(OnCoordinatesConverterPropertyChanged));

        /// <summary>
        /// The template part name of the thumb which is used to control the end point.
        /// </summary>
        private const string PartThumbName = "PART_Thumb";

        /// <summary>
        /// The thumb used to control the end point.
        /// </summary>
        private Thumb partThumb;

        /// <summary>
        /// The translate transform on the <see cref="partThumb"/>.
        /// </summary>
        private TranslateTransform partThumbTranform;

        /// <summary>
        /// The actual size of the control.
        /// </summary>
        private Size renderSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="MovementLineEndPointEditor"/> class.
        /// </summary>
        public MovementLineEndPointEditor()
        {
            // Unloading drops the subscriptions so the movement does not keep this control alive
            // through its PropertyChanged handler.
            this.Unloaded += this.OnUnloaded;
            this.Loaded += this.OnLoaded;
        }

        /// <summary>
        /// Gets or sets the movement to control.
        /// </summary>
        public ObservableMovementBase Movement
        {
            get
            {
                return (ObservableMovementBase)this.GetValue(MovementProperty);
            }

            set
            {
                this.SetValue(MovementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the converter used to convert between <see cref="PolarHCPCoordinates2D"/> and <see cref="Point"/>.
        /// </summary>
        public IValueConverter CoordinatesConverter
        {
            get
            {
                return (IValueConverter)this.GetValue(CoordinatesConverterProperty);
            }

            set
            {
                this.SetValue(CoordinatesConverterProperty, value);
            }
        }

        /// <summary>
        /// Called when a new <see cref="ControlTemplate"/> is applied to the control.
        /// This override does the control-specific initialization.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template can be applied more than once, so handlers on the previous thumb are
            // removed first to avoid double updates.
            if (this.partThumb != null)
            {
                this.partThumb.DragStarted -= this.OnPartThumbDragStarted;
                this.partThumb.DragDelta -= this.OnPartThumbDragDelta;
                this.partThumb.DragCompleted -= this.OnPartThumbDragCompleted;
            }

            this.partThumb = this.GetTemplateChild(PartThumbName) as Thumb;

            if (this.partThumb != null)
            {
                this.partThumb.DragStarted += this.OnPartThumbDragStarted;
                this.partThumb.DragDelta += this.OnPartThumbDragDelta;
                this.partThumb.DragCompleted += this.OnPartThumbDragCompleted;

                // The thumb is moved by a translate transform with a top-left origin, so the
                // transform offset is the end point in control pixels.
                this.partThumbTranform = new TranslateTransform();
                this.partThumb.RenderTransformOrigin = new Point(0.0, 0.0);
                this.partThumb.RenderTransform = this.partThumbTranform;

                this.UpdateThumbLocation(this.Movement as ObservableLineMovement);
            }
        }

        /// <summary>
        /// Finalizes arranging of this control.
        /// </summary>
        /// <param name="arrangeBounds">The bounds of this control.</param>
        /// <returns>The size of the control.</returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The arranged size is stored first because both thumb placement and drag conversion
            // scale unit points by it.
            this.renderSize = base.ArrangeOverride(arrangeBounds);
            this.UpdateThumbLocation(this.Movement as ObservableLineMovement);

            return this.renderSize;
        }

        private static void OnMovementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MovementLineEndPointEditor)d;

            var oldMovement = e.OldValue as ObservableLineMovement;

            if (oldMovement != null)
            {
                oldMovement.PropertyChanged -= self.OnMovementChanged;
            }

            var newMovement = e.NewValue as ObservableLineMovement;

            if (newMovement != null)
            {
                newMovement.PropertyChanged += self.OnMovementChanged;
            }

            // A null or non-line movement leaves the thumb where it was, since UpdateThumbLocation
            // returns early.
            self.UpdateThumbLocation(newMovement);
        }

        private static void OnCoordinatesConverterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MovementLineEndPointEditor)d;
            self.UpdateThumbLocation(self.Movement as ObservableLineMovement);
        }

        /// <summary>
        /// Called when this control is loaded; restores the subscriptions dropped on unload.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var lineMovement = this.Movement as ObservableLineMovement;

            if (lineMovement != null)
            {
                lineMovement.PropertyChanged -= this.OnMovementChanged;
                lineMovement.PropertyChanged += this.OnMovementChanged;
            }

            if (this.partThumb != null)
            {
                this.partThumb.DragStarted -= this.OnPartThumbDragStarted;
                this.partThumb.DragDelta -= this.OnPartThumbDragDelta;
                this.partThumb.DragCompleted -= this.OnPartThumbDragCompleted;
                this.partThumb.DragStarted += this.OnPartThumbDragStarted;
                this.partThumb.DragDelta += this.OnPartThumbDragDelta;
                this.partThumb.DragCompleted += this.OnPartThumbDragCompleted;
            }

            this.UpdateThumbLocation(lineMovement);
        }

        /// <summary>
        /// Called when this control is being unloaded.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            var lineMovement = this.Movement as ObservableLineMovement;

            if (lineMovement != null)
            {
                lineMovement.PropertyChanged -= this.OnMovementChanged;
            }

            if (this.partThumb != null)
            {
                this.partThumb.DragStarted -= this.OnPartThumbDragStarted;
                this.partThumb.DragDelta -= this.OnPartThumbDragDelta;
                this.partThumb.DragCompleted -= this.OnPartThumbDragCompleted;
            }
        }

        /// <summary>
        /// Called when a property of the line movement has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnMovementChanged(object sender, PropertyChangedEventArgs e)
        {
            var lineMovement = (ObservableLineMovement)sender;
            // Only EndCoordinates moves the thumb; other property changes are ignored.
            switch (e.PropertyName)
            {
                case nameof(lineMovement.EndCoordinates):
                    this.UpdateThumbLocation(lineMovement);
                    break;
            }
        }

        /// <summary>
        /// Called when the user has started dragging the end point thumb.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnPartThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            // On drag start the end point stays at the current translation, so the pointer keeps
            // its grab offset within the thumb during the drag.
            this.UpdateEndPointLocation(this.partThumbTranform.X, this.partThumbTranform.Y);
        }

        /// <summary>
        /// Called when the user has dragged te end point thumb as changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnPartThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The change is added to the current translation, and the translation is then
            // rewritten when EndCoordinates raises PropertyChanged.
            this.UpdateEndPointLocation(this.partThumbTranform.X + e.HorizontalChange, this.partThumbTranform.Y + e.VerticalChange);
        }

        /// <summary>
        /// Called when the user has completed dragging the end point thumb.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnPartThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Updates the location of the thumb based on the movement.
        /// </summary>
        /// <param name="lineMovement">The movement to update the thumb location based on.</param>
        private void UpdateThumbLocation(ObservableLineMovement lineMovement)
        {
            var converter = this.CoordinatesConverter;
            // Before the template is applied, or without a converter or line movement, there is
            // nothing to place.
            if (this.partThumb == null || this.partThumbTranform == null || converter == null || lineMovement == null)
            {
                return;
            }

            // The converter returns a point in unit space, where 0 to 1 spans the control, so it
            // is scaled by the arranged size; for example 0.25 on a 400 wide control gives 100.
            var location = (Point)converter.Convert(lineMovement.EndCoordinates, null, null, null);
            this.partThumbTranform.X = location.X * this.renderSize.Width;
            this.partThumbTranform.Y = location.Y * this.renderSize.Height;
        }

        /// <summary>
        /// Updates the end point of the movement.
        /// </summary>
        /// <param name="x">The x location of the thumb.</param>
        /// <param name="y">The y location of the thumb.</param>
        private void UpdateEndPointLocation(double x, double y)
        {
            var converter = this.CoordinatesConverter;
            var lineMovement = this.Movement as ObservableLineMovement;
            if (converter == null || lineMovement == null)
            {
                return;
            }

            // Pixels are divided by the arranged size to get unit space before the converter maps
            // them back to scene coordinates. With a zero size this division yields infinity or
            // NaN.
            var coordinates = new PolarHCPCoordinates2D((BaseCoordinates2D)converter.ConvertBack(new Point(x / this.renderSize.Width, y / this.renderSize.Height), null, null, null));
            // The end point is held within distance 5 while keeping its angle, so dragging past
            // that edge slides along it.
            if (coordinates.Distance > 5.0)
            {
                coordinates = new PolarHCPCoordinates2D(5.0, coordinates.Angle);
            }

            lineMovement.EndCoordinates = coordinates;
        }
    }
}
