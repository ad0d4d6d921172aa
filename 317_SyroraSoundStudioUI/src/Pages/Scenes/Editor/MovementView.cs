using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    using System.ComponentModel;

    /// <summary>
    /// Provides a view of a <see cref="ObservableMovementBase"/>.
    /// </summary>
    public sealed class MovementView : Control
    {
        /// <summary>
        /// The dependency property of the movement.
        /// </summary>
        public static readonly DependencyProperty MovementProperty =
            DependencyProperty.Register(
                "Movement",
                typeof(ObservableMovementBase),
                typeof(MovementView),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    OnMovementPropertyChanged));

        /// <summary>
        /// The dependency property of the start coordinates.
        /// </summary>
        public static readonly DependencyProperty StartCoordinatesProperty =
            DependencyProperty.Register(
                "StartCoordinates",
                typeof(PolarHCPCoordinates2D),
                typeof(MovementView),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The dependency property of the converter.
        /// </summary>
        public static readonly DependencyProperty CoordinatesConverterProperty =
            DependencyProperty.Register(
                "CoordinatesConverter",
                typeof(IValueConverter),
                typeof(MovementView),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The dependency property of the geometry.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register(
                "Geometry",
                typeof(Geometry),
                typeof(MovementView));

        /// <summary>
        /// Initializes a new instance of the <see cref="MovementView"/> class.
        /// </summary>
        public MovementView()
        {
            this.Unloaded += this.OnUnloaded;
            this.Loaded += this.OnLoaded;
        }

        /// <summary>
        /// Gets or sets the movement to view.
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
        /// Gets or sets the start coordinates of the movement.
        /// </summary>
        public PolarHCPCoordinates2D StartCoordinates
        {
            get
            {
                return (PolarHCPCoordinates2D)this.GetValue(StartCoordinatesProperty);
            }

            set
            {
                this.SetValue(StartCoordinatesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the geometry
        /// </summary>
        public Geometry Geometry
        {
            get
            {
                return (Geometry)this.GetValue(GeometryProperty);
            }

            set
            {
                this.SetValue(GeometryProperty, value);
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
        /// Finalizes arranging of this control.
        /// </summary>
        /// <param name="arrangeBounds">The bounds of this control.</param>
        /// <returns>The size of the control.</returns>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The geometry is rebuilt before the base arrange so the template sees the Geometry
            // for the current size.
            this.EnsureDefiningGeometry(arrangeBounds);
            base.ArrangeOverride(arrangeBounds);

            // The control always takes the whole given size instead of what the base arrange
            // reports.
            return arrangeBounds;
        }

        /// <summary>
        /// Called when the <see cref="Movement"/> property has changed.
        /// </summary>
        /// <param name="d">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private static void OnMovementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = e.OldValue as ObservableLineMovement;
            var self = (MovementView)d;
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= self.OnLineMovementChanged;
            }

            var newValue = e.NewValue as ObservableLineMovement;

            if (newValue != null)
            {
                newValue.PropertyChanged += self.OnLineMovementChanged;
            }

            // The empty property name asks for a full redraw, the same as when any property
            // changes, so a new movement is drawn at once.
            self.OnLineMovementChanged(self, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Called when the line movement has changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnLineMovementChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // An empty name, like the one sent on a movement change, means every property may
                // have changed.
                case "":
                case nameof(ObservableLineMovement.EndCoordinates):
                    this.InvalidateVisual();
                    break;
            }
        }

        /// <summary>
        /// Ensures that <see cref="Geometry"/> is the correct geometry for the <see cref="Movement"/>.
        /// </summary>
        /// <param name="arrangeBounds">The bounds to use to calculate the geometry.</param>
        private void EnsureDefiningGeometry(Size arrangeBounds)
        {
            var movement = this.Movement;
            var startCoordinates = this.StartCoordinates;
            var converter = this.CoordinatesConverter;
            // Missing inputs or an empty size clear the geometry rather than keep a stale shape.
            if (movement == null || converter == null || startCoordinates == null || arrangeBounds.IsEmpty)
            {
                this.Geometry = Geometry.Empty;
                return;
            }

            // Circle movements are checked first and are drawn from the start coordinates alone.
            if (movement is ObservableCircleMovement)
            {
                this.EnsureCircleGeometry(arrangeBounds, startCoordinates, converter);
                return;
            }

            // Any other movement type gets no geometry.
            var lineMovement = movement as ObservableLineMovement;
            if (lineMovement != null)
            {
                this.EnsureLineGeometry(arrangeBounds, lineMovement, startCoordinates, converter);
                return;
            }

            this.Geometry = Geometry.Empty;
        }

        /// <summary>
        /// Ensures that <see cref="Geometry"/> is a circle geometry.
        /// </summary>
        /// <param name="arrangeBounds">The bounds of the geometry.</param>
        /// <param name="startCoordinates">The start coordinates of the movement.</param>
        /// <param name="coordinatesConverter">The converter.</param>
        private void EnsureCircleGeometry(Size arrangeBounds, PolarHCPCoordinates2D startCoordinates, IValueConverter coordinatesConverter)
        {
            // The circle's radius is the start distance. It is measured along angle 0 so that the
            // converter's unit scale can be applied to it.
            var outerPoint = new PolarHCPCoordinates2D(startCoordinates.Distance, 0.0);
            var middlePoint = (Point)coordinatesConverter.Convert(new PolarHCPCoordinates2D(0.0, 0.0), null, null, null);
            var outerSpawnPoint = (Point)coordinatesConverter.Convert(outerPoint, null, null, null);
            // The radius is a unit-space length, so it is scaled separately by width and height,
            // which gives an ellipse in a control that is not square.
            var radius = Math.Abs(outerSpawnPoint.Y - middlePoint.Y);
            this.Geometry = new EllipseGeometry
                                {
                                    Center = new Point(arrangeBounds.Width / 2.0, arrangeBounds.Height / 2.0),
                                    RadiusX = radius * arrangeBounds.Width,
                                    RadiusY = radius * arrangeBounds.Height
                                };
        }

        /// <summary>
        /// Ensures that <see cref="Geometry"/> is a line geometry.
        /// </summary>
        /// <param name="arrangeBounds">The bounds of the geometry.</param>
        /// <param name="movement">The movement</param>
        /// <param name="startCoordinates">The start coordinates of the movement.</param>
        /// <param name="coordinatesConverter">The converter.</param>
        private void EnsureLineGeometry(Size arrangeBounds, ObservableLineMovement movement, PolarHCPCoordinates2D startCoordinates, IValueConverter coordinatesConverter)
        {
            // Both ends go through the converter into unit space and are then scaled by the
            // arranged size, the same way the thumb is placed.
            var start = (Point)coordinatesConverter.Convert(startCoordinates, null, null, null);
            var end = (Point)coordinatesConverter.Convert(movement.EndCoordinates, null, null, null);
            this.Geometry = new LineGeometry
                                {
                                    StartPoint = new Point(start.X * arrangeBounds.Width, start.Y * arrangeBounds.Height),
                                    EndPoint = new Point(end.X * arrangeBounds.Width, end.Y * arrangeBounds.Height)
                                };
        }

        /// <summary>
        /// Called when this control is loaded.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments for the event.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var lineMovement = this.Movement as ObservableLineMovement;

            if (lineMovement != null)
            {
                lineMovement.PropertyChanged -= this.OnLineMovementChanged;
                lineMovement.PropertyChanged += this.OnLineMovementChanged;
                this.InvalidateVisual();
            }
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
                lineMovement.PropertyChanged -= this.OnLineMovementChanged;
            }
        }
    }
}
