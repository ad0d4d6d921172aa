namespace Syrora.SoundStudio.UI.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Defines a container that provides a way to attach an <see cref="HelpAdorner"/> on any enclosed content.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class HelpDisplayAdornerContainer : ContentControl
    {
        /// <summary>
        /// Identifies the <see cref="AdornerTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AdornerTemplateProperty = DependencyProperty.Register("AdornerTemplate", typeof(DataTemplate), typeof(HelpDisplayAdornerContainer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Identifies the <see cref="HelpVisibleProperty"/> attached  dependency property.
        /// </summary>
        public static readonly DependencyProperty HelpVisibleProperty = DependencyProperty.RegisterAttached("HelpVisible", typeof(bool), typeof(HelpDisplayAdornerContainer), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Identifies the <see cref="HelpTextBorderPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HelpTextBorderPositionProperty = DependencyProperty.Register("HelpTextBorderPosition", typeof(Enums.HelpTextBorderPosition), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(Enums.HelpTextBorderPosition.TopRight));

        /// <summary>
        /// Identifies the <see cref="DontDisplayEvenIfHelpVisibleProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DontDisplayEvenIfHelpVisibleProperty = DependencyProperty.Register("DontDisplayEvenIfHelpVisible", typeof(bool), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(false, OnDontDisplayEvenIfHelpVisiblePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="HelpHeaderProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HelpHeaderProperty = DependencyProperty.Register("HelpHeader", typeof(string), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="HelpTextProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HelpTextProperty = DependencyProperty.Register("HelpText", typeof(string), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the <see cref="TextColumnWidthProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextColumnWidthProperty = DependencyProperty.Register("TextColumnWidth", typeof(double), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(160.0));

        /// <summary>
        /// Identifies the <see cref="AdornerRenderTransformProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AdornerRenderTransformProperty = DependencyProperty.Register("AdornerRenderTransform", typeof(Transform), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="HorizontalShiftProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalShiftProperty = DependencyProperty.Register("HorizontalShift", typeof(double), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the <see cref="VerticalShiftProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalShiftProperty = DependencyProperty.Register("VerticalShift", typeof(double), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(0.0));


        /// <summary>
        /// Identifies the <see cref="IsHelpOpen" /> dependency property key.
        /// </summary>
        public static readonly DependencyProperty IsHelpOpenProperty;
        private static readonly DependencyPropertyKey IsHelpOpenPropertyKey;

        /// <summary>
        /// Identifies the <see cref="ToggleHelpEvent"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ToggleHelpEvent;

        /// <summary>
        /// Identifies the <see cref="HelpDisplayerAdornerOpenEvent"/> routed event.
        /// </summary>
        public static readonly RoutedEvent HelpDisplayerAdornerOpenEvent;

        private HelpAdorner adorner;
        private Window attachedWindow;

        static HelpDisplayAdornerContainer()
        {
            // The key stays private so only this class can set IsHelpOpen; the public
            // IsHelpOpenProperty is taken from it afterwards, so this registration must come
            // first.
            IsHelpOpenPropertyKey = DependencyProperty.RegisterReadOnly("IsHelpOpen", typeof(bool), typeof(HelpDisplayAdornerContainer), new PropertyMetadata(false));

            // Both events are Direct and are raised on the window itself, so only handlers added
            // to the window hear them; containers never see each other's events through routing.
            ToggleHelpEvent = EventManager.RegisterRoutedEvent("ToggleHelp", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(HelpDisplayAdornerContainer));
            HelpDisplayerAdornerOpenEvent = EventManager.RegisterRoutedEvent("HelpDisplayerAdornerOpen", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(HelpDisplayAdornerContainer));

            // Read from the key after registration, because the key does not exist until the line
            // above has run.
            IsHelpOpenProperty = IsHelpOpenPropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpDisplayAdornerContainer"/> class.
        /// </summary>
        public HelpDisplayAdornerContainer()
        {
            // Keeps the wrapper out of the tab order so focus goes straight to the enclosed
            // content.
            Focusable = false;
            // Unloading drops the window handlers; without this a removed container would keep
            // reacting to window-wide help events while the window holds its delegates.
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Gets or sets the data template for the <see cref="HelpAdorner"/>.
        /// </summary>
        /// <returns>
        ///     The <see cref="DataTemplate"/> for the <see cref="HelpAdorner"/>.
        /// </returns>
        public DataTemplate AdornerTemplate
        {
            get { return GetValue(AdornerTemplateProperty) as DataTemplate; }
            set { SetValue(AdornerTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text position relative to the border.
        /// </summary>
        /// <returns>
        ///     The   <see cref="HelpTextBorderPosition"/> value.
        /// </returns>
        public Enums.HelpTextBorderPosition HelpTextBorderPosition
        {
            get { return (Enums.HelpTextBorderPosition)GetValue(HelpTextBorderPositionProperty); }
            set { SetValue(HelpTextBorderPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets a Boolean indicating that the help should not be displayed even though <see cref="HelpVisibleProperty"/> is true.
        /// </summary>
        /// <returns>
        ///    A Boolean indicating that the help should not be displayed even though <see cref="HelpVisibleProperty"/> is true.
        /// </returns>
        public bool DontDisplayEvenIfHelpVisible
        {
            get { return (bool)GetValue(DontDisplayEvenIfHelpVisibleProperty); }
            set { SetValue(DontDisplayEvenIfHelpVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the popup help header text.
        /// </summary>
        /// <returns>
        /// The popup help header text.
        /// </returns>
        public string HelpHeader
        {
            get { return GetValue(HelpHeaderProperty) as string; }
            set { SetValue(HelpHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the popup help text.
        /// </summary>
        /// <returns>
        /// The popup help text.
        /// </returns>
        public string HelpText
        {
            get { return GetValue(HelpTextProperty) as string; }
            set { SetValue(HelpTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the popup text column width;
        /// </summary>
        /// <returns>
        /// The popup text column width.
        /// </returns>
        public double TextColumnWidth
        {
            get { return (double)GetValue(TextColumnWidthProperty); }
            set { SetValue(TextColumnWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal shift of the content.
        /// </summary>
        /// <returns>
        /// The horizontal shift of the content.
        /// </returns>
        /// <remarks>
        /// This value is used for correcting the position of the adorner if e.g. the control is transformed.
        /// </remarks>
        public double HorizontalShift
        {
            get { return (double)GetValue(HorizontalShiftProperty); }
            set { SetValue(HorizontalShiftProperty, value); }
        }

        /// <summary>
        /// Gets or sets the vertical shift of the content.
        /// </summary>
        /// <returns>
        /// The vertical shift of the content.
        /// </returns>
        /// <remarks>
        /// This value is used for correcting the position of the adorner if e.g. the control is transformed.
        /// </remarks>
        public double VerticalShift
        {
            get { return (double)GetValue(VerticalShiftProperty); }
            set { SetValue(VerticalShiftProperty, value); }
        }

        /// <summary>
        /// Gets or sets the descriptor text render transformation.
        /// </summary>
        /// <value>
        /// The descriptor text render transformation.
        /// </value>
        /// <remarks>
        /// This value is used for correcting the position of the adorner if e.g. the control is transformed.
        /// </remarks>
        public Transform AdornerRenderTransform
        {
            get { return GetValue(AdornerRenderTransformProperty) as Transform; }
            set { SetValue(AdornerRenderTransformProperty, value); }
        }

        /// <summary>
        /// Gets a value describing whether the popup help is open or closed and the associated adorner is visible or invisible.
        /// </summary>
        /// <returns>
        ///    If the popup help is open (adorner visible) then true; false if the popup help is closed (adorner invisible).
        /// </returns>
        public bool IsHelpOpen
        {
            get { return (bool)GetValue(IsHelpOpenProperty); }
            private set
            {
                SetValue(IsHelpOpenPropertyKey, value);

                // Notify the other help adorners in the window that this one has opened
                if (value)
                {
                    // Every attached container receives this, and all but this one close their
                    // overlays, so at most one help overlay stays open per window.
                    attachedWindow?.RaiseEvent(new RoutedEventArgs(HelpDisplayerAdornerOpenEvent, this));
                }
            }
        }

        private static void OnDontDisplayEvenIfHelpVisiblePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as HelpDisplayAdornerContainer)?.OnToggleHelp(null, null);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        /// <exception cref="Exception">If no window to attach to.</exception>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Throws if the control has no window yet, so the template must not be applied before
            // the control is in a window's tree.
            AttachToWindow();

            // Only FrameworkElement content gets an overlay; other content never creates an
            // adorner, and its size or visibility changes are not followed.
            if (Content is FrameworkElement element)
            {
                // These handlers are added on each template application and never removed, so
                // reapplying the template adds another subscription.
                element.SizeChanged += OnElementSizeChanged;
                element.IsVisibleChanged += OnElementIsVisibleChanged;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            DetachFromWindow();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A container loaded again after unloading reattaches, because its template may not be
            // reapplied.
            if (attachedWindow == null && Template != null)
            {
                AttachToWindow();
            }
        }

        private void AttachToWindow()
        {
            // The designer often has no real window, and the throw below would break the design
            // surface.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Reattaching first removes the handlers from the previous window, so one container
            // never listens to two windows.
            if (attachedWindow != null)
            {
                DetachFromWindow();
            }

            attachedWindow = Window.GetWindow(this);

            if (attachedWindow == null)
            {
                throw new Exception("Cannot attach when there is no window");
            }

            // The final true also delivers events already marked handled, so one container marking
            // the event handled cannot keep the others from reacting.
            attachedWindow.AddHandler(ToggleHelpEvent, new RoutedEventHandler(OnToggleHelp), true);
            attachedWindow.AddHandler(HelpDisplayerAdornerOpenEvent, new RoutedEventHandler(OnHelpDisplayerAdornerOpenEvent), true);
        }

        private void DetachFromWindow()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            if (attachedWindow != null)
            {
                // RemoveHandler matches delegates by target and method, so a fresh delegate here
                // removes the one added in AttachToWindow.
                attachedWindow.RemoveHandler(ToggleHelpEvent, new RoutedEventHandler(OnToggleHelp));
                attachedWindow.RemoveHandler(HelpDisplayerAdornerOpenEvent, new RoutedEventHandler(OnHelpDisplayerAdornerOpenEvent));
            }

            attachedWindow = null;
        }

        /// <summary>
        /// Called with null arguments from several places; it only reads the window and its own
        /// properties, never the event arguments.
        /// </summary>
        private void OnToggleHelp(object sender, RoutedEventArgs e)
        {
            bool helpVisible = false;

            // Without a window, helpVisible stays false and any existing adorner is hidden.
            if (attachedWindow != null)
            {
                // Read before a new adorner is created, because creating one resets IsHelpOpen;
                // this keeps the open state the container already had.
                var oldHelpVisible = IsHelpOpen;

                var element = Content as FrameworkElement;

                // Help shows only when the window has HelpVisible set, this container is not
                // excluded, and the content is visible; with no FrameworkElement content the
                // visibility test counts as passed.
                helpVisible = (bool)attachedWindow.GetValue(HelpVisibleProperty) && !DontDisplayEvenIfHelpVisible && (element?.IsVisible ?? true);

                if (element != null)
                {
                    // The adorner is created lazily, once, and only after an adorner layer exists;
                    // until then each call retries.
                    var adornerLayer = AdornerLayer.GetAdornerLayer(this);

                    // If window has Focusable="False" combined with user control content, the adorner will sometimes be null at this point.
                    if (adornerLayer != null && adorner == null)
                    {
                        adorner = new HelpAdorner(element);
                        // Each binding uses this container as its source, so later changes to
                        // these properties reach the existing adorner without recreating it.
                        adorner.SetBinding(HelpAdorner.AdornerTemplateProperty, new Binding("AdornerTemplate"){ Source = this });
                        adorner.SetBinding(HelpAdorner.HelpTextBorderPositionProperty, new Binding("HelpTextBorderPosition"){ Source = this });
                        adorner.SetBinding(HelpAdorner.HelpHeaderProperty, new Binding("HelpHeader"){ Source = this });
                        adorner.SetBinding(HelpAdorner.HelpTextProperty, new Binding("HelpText"){ Source = this });
                        adorner.SetBinding(HelpAdorner.TextColumnWidthProperty, new Binding("TextColumnWidth"){ Source = this });
                        adorner.SetBinding(HelpAdorner.AdornerRenderTransformProperty, new Binding("AdornerRenderTransform"){ Source = this });
                        adorner.SetBinding(HelpAdorner.HorizontalShiftProperty, new Binding("HorizontalShift"){ Source = this });
                        adorner.SetBinding(HelpAdorner.VerticalShiftProperty, new Binding("VerticalShift"){ Source = this });
                        // Subscribed before the open state is set below, so that assignment
                        // already reports back through OnAdornerIsHelpOpenChanged.
                        adorner.IsHelpOpenChanged += OnAdornerIsHelpOpenChanged;

                        // A new adorner sets help open to false, so update our property.
                        IsHelpOpen = adorner.IsHelpOpen;

                        // By default open new adornes with the old mode.
                        adorner.IsHelpOpen = oldHelpVisible;

                        // Added only after all bindings and state are in place, so the adorner
                        // first renders with this container's settings.
                        adornerLayer.Add(adorner);
                    }
                }
            }

            if (adorner != null)
            {
                // Hidden rather than Collapsed, so the adorner keeps its layout while help is off.
                adorner.Visibility = helpVisible ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Every container in the window receives this, including the one that raised it, hence the
        /// source check.
        /// </summary>
        private void OnHelpDisplayerAdornerOpenEvent(object sender, RoutedEventArgs e)
        {
            // If another HelpDisplayerAdorner is open, then we should close ours.
            if (!e.OriginalSource.Equals(this) && IsHelpOpen)
            {
                // adorner is not null here, because IsHelpOpen only becomes true through a created
                // adorner.
                adorner.IsHelpOpen = false;
            }
        }

        private void OnAdornerIsHelpOpenChanged(object sender, EventArgs e)
        {
            // Mirrors the adorner's state into the read-only property; setting it to true also
            // tells the other containers to close theirs.
            IsHelpOpen = adorner.IsHelpOpen;
            if (adorner.IsHelpOpen)
            {
                // When the help is opened the we want to set the adorner on the top to ensure its visibility
                var adornerLayer = AdornerLayer.GetAdornerLayer(this);
                // Removing and adding again puts this adorner last in the layer, so it draws above
                // the other overlays.
                adornerLayer.Remove(adorner);
                adornerLayer.Add(adorner);
            }
        }

        private void OnElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only needed until an adorner exists; content that had no layer or size at first gets
            // another chance when its size changes.
            if (adorner == null)
            {
                OnToggleHelp(null, null);
            }
        }

        private void OnElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hides or shows the overlay as the content's visibility changes, even while the
            // window's help mode stays the same.
            OnToggleHelp(null, null);
        }
    }
}
