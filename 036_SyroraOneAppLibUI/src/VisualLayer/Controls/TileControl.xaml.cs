using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.Touch;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// A custom control used to display tiles with an icon and a title.
/// </summary>
public sealed partial class TileControl
{
    /// <summary>
    /// Bindable property to set the icon source.
    /// </summary>
    /// <remarks>The default value is null.</remarks>
    [BindableProperty(typeof(ImageSource), OnPropertyChanged = "OnIconSourcePropertyChanged")]
    public static readonly BindableProperty IconSourceProperty;

    /// <summary>
    /// Bindable property to set the command.
    /// </summary>
    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty CommandProperty;

    /// <summary>
    /// Bindable property to set the command parameter.
    /// </summary>
    [BindableProperty(typeof(object))]
    public static readonly BindableProperty CommandParameterProperty;

    /// <summary>
    /// Bindable property to set the title property.
    /// </summary>
    [BindableProperty(typeof(string))]
    public static readonly BindableProperty TitleTextProperty;

    /// <summary>
    /// Bindable property to set the content shown below the title.
    /// </summary>
    [BindableProperty(typeof(View))]
    public static readonly BindableProperty TileContentProperty;

    /// <summary>
    /// Bindable property to set the right content of the element.
    /// </summary>
    [BindableProperty(typeof(ListElement), OnPropertyChanged = "RightContentPropertyChanged")]
    public static readonly BindableProperty RightContentProperty;

    /// <summary>
    /// Bindable property to set loading property.
    /// </summary>
    [BindableProperty(typeof(bool), OnPropertyChanged = "IsLoadingPropertyChanged")]
    public static readonly BindableProperty IsLoadingProperty;

    /// <summary>
    /// Bindable property to set badge property.
    /// </summary>
    [BindableProperty(typeof(string), OnPropertyChanged = "BadgeTextPropertyChanged")]
    public static readonly BindableProperty BadgeTextProperty;

    /// <summary>
    /// Bindable property to set info label property.
    /// </summary>
    [BindableProperty(typeof(string), OnPropertyChanged = "InfoLabelTextPropertyChanged")]
    public static readonly BindableProperty InfoLabelTextProperty;

    private static void BadgeTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TileControl tileControl)
        {
            // Null and empty strings both hide the badge, so binding an empty string is the way to
            // clear it.
            if (newValue is string newString && !string.IsNullOrEmpty(newString))
            {
                tileControl.BadgeNotification.DisplayValue = newString;
                tileControl.BadgeNotification.IsVisible = true;
                return;
            }

            // Hidden first, then cleared, so no empty badge is drawn in between.
            tileControl.BadgeNotification.IsVisible = false;
            tileControl.BadgeNotification.DisplayValue = string.Empty;
        }
    }

    private static void InfoLabelTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TileControl tileControl)
        {
            // Same rule as the badge: null or empty hides the info label and resets its text.
            if (newValue is string newString && !string.IsNullOrEmpty(newString))
            {
                tileControl.InfoNotification.DisplayValue = newString;
                tileControl.InfoNotification.IsVisible = true;
                return;
            }

            tileControl.InfoNotification.IsVisible = false;
            tileControl.InfoNotification.DisplayValue = string.Empty;
        }
    }

    private static void IsLoadingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A non-bool value is ignored and leaves the current loading state unchanged.
        if (bindable is TileControl tileControl && newValue is bool newBool)
        {
            tileControl.LoadingSpinner.IsVisible = newBool;
            tileControl.LoadingSpinner.IsRunning = newBool;
            // Spinner and right content share grid column 3, so exactly one of them is visible at
            // a time.
            tileControl.RightContentView.IsVisible = !newBool;
        }
    }

    private static void OnIconSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TileControl TileControl)
        {
            if (newValue is ImageSource imageSource)
            {
                TileControl.IconTitle.Source = imageSource;
                TileControl.IconTitle.IsVisible = true;
                return;
            }

            // The old Source is kept when hidden. Hiding the icon also makes the XAML trigger give
            // the title row a left margin.
            TileControl.IconTitle.IsVisible = false;
        }
    }

    private static void RightContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TileControl tileControl)
        {
            // The cast runs on whatever ListElement holds; a null value clears the default arrow
            // image set in XAML.
            tileControl.RightContentView.Content = (View)newValue;
        }
    }

    /// <summary>
    /// Sets default properties.
    /// </summary>
    public TileControl()
    {
        InitializeComponent();
        // Applies the Normal background at once; without it the tile would have no themed
        // background until the first touch ends.
        VisualStateManager.GoToState(this, "Normal");
    }

    /// <summary>
    /// Drives only the pressed colour; the tap itself runs through the behaviour's TapCommand bound
    /// to Command in XAML. Cancel is handled like TouchUp so a drag off the tile never leaves it
    /// stuck in the Pressed colour.
    /// </summary>
    private void TouchBehaviorOnElementTouched(object? sender, TouchedEventArgs e)
    {
        switch (e.TouchType)
        {
            case TouchType.Pressed:
                VisualStateManager.GoToState(this, "Pressed");
                break;
            case TouchType.Cancelled:
            case TouchType.Released:
                VisualStateManager.GoToState(this, "Normal");
                break;
        }
    }
}
