/*
 * A Grid-based list row whose bindable properties, declared through Bindables.Maui attributes,
 * carry title, description and strapline text, line-break settings, a divider flag, optional left,
 * right and bottom views, and a command. The change callbacks push new values onto named child
 * elements created by InitializeComponent, so they depend on those elements existing. Touch events
 * from the row's touch behavior switch the row between the "Pressed" and "Normal" visual states,
 * but only while it is clickable and enabled.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.Touch;
using Syrora.OneApp.Lib.InternalFramework;
using System.Windows.Input;

[Open]
public partial class ListElement : Grid
{
    /// <summary>
    /// Empty string shared as the default for the title, description and strapline text.
    /// </summary>
    private static readonly string DefaultText = string.Empty;
    private static readonly LineBreakMode DefaultLineBreakMode = LineBreakMode.WordWrap;
    /// <summary>
    /// Default cap of 10 lines for the description.
    /// </summary>
    private static readonly int DefaultDescriptionMaxLines = 10;
    private const bool ClickableByDefault = true;
    private const bool DividerDefaultVisible = true;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty CommandProperty;

    [BindableProperty(typeof(object))]
    public static readonly BindableProperty CommandParameterProperty;

    [BindableProperty(typeof(string), DefaultValueField = nameof(DefaultText))]
    public static readonly BindableProperty TitleTextProperty;

    [BindableProperty(typeof(Style), OnPropertyChanged = nameof(TitleStylePropertyChanged))]
    public static readonly BindableProperty TitleStyleProperty;

    /// <summary>
    /// The divider starts visible, and its callback copies each later value onto the Divider
    /// element.
    /// </summary>
    [BindableProperty(typeof(bool), DefaultValueField = nameof(DividerDefaultVisible), OnPropertyChanged = nameof(DividerVisibilityChanged))]
    public static readonly BindableProperty DividerVisibleProperty;

    [BindableProperty(typeof(string), DefaultValueField = nameof(DefaultText))]
    public static readonly BindableProperty DescriptionTextProperty;

    [BindableProperty(typeof(string), DefaultValueField = nameof(DefaultText))]
    public static readonly BindableProperty StraplineTextProperty;

    [BindableProperty(typeof(bool), DefaultValueField = nameof(ClickableByDefault))]
    public static readonly BindableProperty IsClickableProperty;

    /// <summary>
    /// The callback only ever sets LeftContentView visible, even when the new value is null, so
    /// clearing this property does not hide the slot again.
    /// </summary>
    [BindableProperty(typeof(View), OnPropertyChanged = nameof(LeftContentPropertyChanged))]
    public static readonly BindableProperty LeftContentProperty;

    [BindableProperty(typeof(View), OnPropertyChanged = nameof(RightContentPropertyChanged))]
    public static readonly BindableProperty RightContentProperty;

    [BindableProperty(typeof(View))]
    public static readonly BindableProperty BottomContentProperty;

    /// <summary>
    /// Only this flag, not BottomContent itself, toggles the bottom slot's visibility.
    /// </summary>
    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(BottomViewVisibilityPropertyChanged))]
    public static readonly BindableProperty BottomViewVisibilityProperty;

    [BindableProperty(typeof(LineBreakMode), DefaultValueField = nameof(DefaultLineBreakMode))]
    public static readonly BindableProperty TitleLineBreakModeProperty;

    [BindableProperty(typeof(int), DefaultValueField = nameof(DefaultDescriptionMaxLines))]
    public static readonly BindableProperty DescriptionMaxLinesProperty;

    [BindableProperty(typeof(LineBreakMode), DefaultValueField = nameof(DefaultLineBreakMode))]
    public static readonly BindableProperty DescriptionLineBreakModeProperty;

    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty IsStrongProperty;

    private static void TitleStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ListElement element)
        {
            // Any non-Style value, such as null, leaves the label's previous style in place.
            if (newValue is Style newStyle)
            {
                element.TitleLabel.Style = newStyle;
            }
        }
    }

    private static void DividerVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ListElement element)
        {
            // Anything other than a boxed true, including null, hides the divider.
            element.Divider.IsVisible = newValue is bool isVisible && isVisible;
        }
    }

    private static void LeftContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ListElement element)
        {
            element.LeftContentView.IsVisible = true;
        }
    }

    private static void RightContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ListElement element)
        {
            element.RightContentView.IsVisible = true;
        }
    }

    private static void BottomViewVisibilityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ListElement element)
        {
            element.BottomContentView.IsVisible = newValue is bool isVisible && isVisible;
        }
    }

    public ListElement()
    {
        InitializeComponent();
        // An exact type match, so classes derived from these two toggle rows still keep
        // TouchBehavior.
        if (this.GetType() == typeof(LoadingToggleListElement) || this.GetType() == typeof(ToggleListElement))
        {
            // Without this behavior the row receives no touch events, so ListElementStatusChanged
            // never changes its visual state.
            ListElementRoot.Behaviors.Remove(TouchBehavior);
        }
    }

    protected void ListElementStatusChanged(object sender, TouchedEventArgs e)
    {
        // Returning early leaves whatever visual state the row already has.
        if (!IsClickable || !this.IsEnabled)
        {
            return;
        }

        switch (e.TouchType)
        {
            case TouchType.Pressed:
                VisualStateManager.GoToState(this, "Pressed");
                break;
            // Released and every other TouchType fall back to "Normal", so a touch that ends in
            // any way other than a press clears the pressed look.
            case TouchType.Released:
            default:
                VisualStateManager.GoToState(this, "Normal");
                break;
        }
    }
}
