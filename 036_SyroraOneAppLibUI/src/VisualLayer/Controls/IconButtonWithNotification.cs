/*
 * A Grid that wraps an IconButton, passes its own bindable properties on to that button, and can
 * show a dot or a notification badge in its top-right corner. The constructor creates the button.
 * The OnPropertyChanged override copies each forwarded property onto the button by name whenever
 * it changes. The dot and the badge are each created the first time their property changes, then
 * added to the grid after the button so they are drawn over it. The dot's size comes from the size
 * requests when these are set, otherwise from the grid's laid-out size.
 */
using System.Windows.Input;
using Bindables.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Shapes = Microsoft.Maui.Controls.Shapes;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls
{
    public sealed partial class IconButtonWithNotification : Grid
    {
        #region Bindable Properties
        [BindableProperty(typeof(ICommand))]
        public static readonly BindableProperty CommandProperty;

        [BindableProperty(typeof(bool))]
        public static readonly BindableProperty IsLoadingProperty;

        [BindableProperty(typeof(ImageSource))]
        public static readonly BindableProperty SourceProperty;

        [BindableProperty(typeof(Color))]
        public static readonly BindableProperty TintColorProperty;

        [BindableProperty(typeof(CornerRadius))]
        public static readonly BindableProperty CornerRadiusProperty;

        [BindableProperty(typeof(bool))]
        public static readonly BindableProperty IsSelectedProperty;

        /// <summary>
        /// Style changes reach the inner button only through this callback, not through
        /// OnPropertyChanged. A null new value is ignored, so the button keeps its last style.
        /// </summary>
        [BindableProperty(typeof(Style), OnPropertyChanged = nameof(OnStylePropertyChanged))]
        public static readonly BindableProperty StyleProperty;

        /// <summary>
        /// The first change of this value creates the dot; later changes only toggle its
        /// visibility.
        /// </summary>
        [BindableProperty(typeof(bool), OnPropertyChanged = nameof(DotVisiblePropertyChanged))]
        public static readonly BindableProperty IsDotVisibleProperty;

        /// <summary>
        /// The first non-null value creates the badge. A null value fails the string check and is
        /// ignored, so the badge keeps showing its previous value.
        /// </summary>
        [BindableProperty(typeof(string), OnPropertyChanged = nameof(NotificationDisplayValuePropertyChanged))]
        public static readonly BindableProperty NotificationDisplayValueProperty;
        #endregion

        #region Internal Components
        private Shapes.Ellipse Dot { get; set; }
        private Notification Notification { get; set; }
        /// <summary>
        /// Public, so callers can reach the inner button directly for settings this grid does not
        /// forward.
        /// </summary>
        public IconButton InternalButton { get; }
        #endregion

        public IconButtonWithNotification()
        {
            InternalButton = CreateIconButton();
            Children.Add(InternalButton);

            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
        }

        #region Overrides
        /// <summary>
        /// A forwarded value reaches the button only when it changes on this grid, so properties
        /// never set here keep the button's own defaults. Width and height requests are mirrored so
        /// the button fills the size requested for the grid.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(IsEnabled):
                    InternalButton.IsEnabled = IsEnabled;
                    break;
                case nameof(WidthRequest):
                    InternalButton.WidthRequest = WidthRequest;
                    break;
                case nameof(HeightRequest):
                    InternalButton.HeightRequest = HeightRequest;
                    break;
                case nameof(Command):
                    InternalButton.Command = Command;
                    break;
                case nameof(IsLoading):
                    InternalButton.IsLoading = IsLoading;
                    break;
                case nameof(Source):
                    InternalButton.Source = Source;
                    break;
                case nameof(TintColor):
                    InternalButton.TintColor = TintColor;
                    break;
                case nameof(CornerRadius):
                    InternalButton.CornerRadius = CornerRadius;
                    break;
                case nameof(IsSelected):
                    InternalButton.IsSelected = IsSelected;
                    break;
            }
        }
        #endregion

        #region Control Helpers
        private static void OnStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is IconButtonWithNotification view && newValue is Style style)
            {
                view.InternalButton.Style = style;
            }
        }

        private static void DotVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is IconButtonWithNotification view && newValue is bool showDot)
            {
                if (view.Dot == null)
                {
                    // The dot's size is taken from the size requests at this moment, so requests
                    // changed later do not resize it.
                    view.Dot = CreateDot(view);
                    view.Children.Add(view.Dot);
                }

                view.Dot.IsVisible = showDot;
            }
        }
        
        private static void NotificationDisplayValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is IconButtonWithNotification view && newValue is string value)
            {
                if (view.Notification == null)
                {
                    view.Notification = CreateNotification();
                    view.Children.Add(view.Notification);
                }

                view.Notification.DisplayValue = value;
            }
        }

        /// <summary>
        /// Size is fixed when the dot is first made from a size request; without one it follows
        /// the grid's laid-out size.
        /// </summary>
        private static Shapes.Ellipse CreateDot(IconButtonWithNotification parent)
        {
            // The grid's own request wins when it is positive. For example, a WidthRequest of 48
            // gives a dot 12 wide; if the grid has no request, the button's request is used
            // instead.
            var width = parent.WidthRequest > 0 ? parent.WidthRequest : parent.InternalButton.WidthRequest;
            var height = parent.HeightRequest > 0 ? parent.HeightRequest : parent.InternalButton.HeightRequest;

            var dot = new Shapes.Ellipse
            {
                AutomationId = "Controls_IconButtonWithNotification_Dot",
                WidthRequest = width / 4,
                HeightRequest = height / 4,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };

            // The fill switches between the light and dark colour resources as the app theme
            // changes.
            dot.SetAppThemeColor(Shapes.Shape.FillProperty,
                                 Microsoft.Maui.Controls.Application.Current.GetResource<Color>("Success_03_Light_Color"),
                                 Microsoft.Maui.Controls.Application.Current.GetResource<Color>("Success_03_Dark_Color"));

            // If either dimension has no positive request, both dot dimensions follow the grid's
            // actual size. For example, a grid laid out at 40 by 40 gives a 10 by 10 dot.
            if (width <= 0 || height <= 0)
            {
                void Resize()
                {
                    dot.WidthRequest = parent.Width / 4;
                    dot.HeightRequest = parent.Height / 4;
                }

                Resize();
                // The handler stays subscribed for the grid's lifetime, so every later resize of
                // the grid updates the dot.
                parent.SizeChanged += (sender, args) => Resize();
            }

            return dot;
        }

        private static Notification CreateNotification()
        {
            // With auto scaling off, the badge text keeps its size when the system font scale
            // changes.
            return new Notification
            {
                FontAutoScalingEnabled = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
        }
        #endregion

        /// <summary>
        /// Fill options and zero padding make the button cover the whole grid cell, so the dot and
        /// badge sit on its corner.
        /// </summary>
        private IconButton CreateIconButton()
        {
            return new IconButton
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = 0
            };
        }
    }
}
