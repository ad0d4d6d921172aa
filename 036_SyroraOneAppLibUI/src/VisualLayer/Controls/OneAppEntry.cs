/*
 * Wraps an Entry and an icon in a Border and hands most of its own bindable properties to the
 * inner Entry through bindings whose source is this control. Focus, unfocus and IsValid changes
 * all go through UpdateVisualState, which sets one visual state on the Border. The inner entry's
 * TextChanged and Unfocused are raised again with this control as sender, so callers deal only
 * with the outer control. A name scope of its own makes the inner parts reachable by name.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// A bordered entry with an icon: the nested Entry ("NestedEntry") and TintedImage ("Icon") sit in
/// "OneAppEntryGrid". The visual state is Error when the value is not valid, else Selected while
/// the entry has focus, else Normal (see OneAppEntryStyle).
/// </summary>
public class OneAppEntry : Border
{
    /// <summary>
    /// TwoWay by default, so a plain binding on Text also carries typed text back to its source.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(OneAppEntry), null, BindingMode.TwoWay);
    public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(OneAppEntry));
    /// <summary>
    /// Defaulting to true keeps the control out of Error until something marks it invalid; every
    /// change reapplies the visual state.
    /// </summary>
    public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(OneAppEntry), true, propertyChanged: (b, _, _) => ((OneAppEntry)b).UpdateVisualState());
    public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(OneAppEntry), Keyboard.Default);
    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(OneAppEntry));
    public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Microsoft.Maui.Graphics.Color), typeof(OneAppEntry));
    public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(OneAppEntry), ReturnType.Default);

    private readonly Entry _entry;

    public OneAppEntry()
    {
        _entry = new Entry { AutomationId = "Controls_OneAppEntry_InternalEntry", VerticalOptions = LayoutOptions.Center };
        // Two-way in both directions: typing updates Text here, and setting Text here updates the
        // inner entry.
        _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
        _entry.SetBinding(Entry.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
        _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
        _entry.SetBinding(Entry.PlaceholderColorProperty, new Binding(nameof(PlaceholderColor), source: this));
        _entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(ReturnType), source: this));
        // Raised again with this control as sender, so handlers never receive the inner Entry.
        _entry.TextChanged += (_, e) => TextChanged?.Invoke(this, e);
        // Focus only moves between Selected and Normal; an invalid value stays in Error, because
        // UpdateVisualState checks IsValid first.
        _entry.Focused += (_, e) => UpdateVisualState();
        // The visual state is updated before Unfocused is raised, so handlers already see the
        // Normal or Error look.
        _entry.Unfocused += (_, e) =>
        {
            UpdateVisualState();
            Unfocused?.Invoke(this, e);
        };

        var icon = new TintedImage { AutomationId = "Controls_OneAppEntry_TintedImage", VerticalOptions = LayoutOptions.Center };
        icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconSource), source: this));

        var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        grid.Add(_entry, 0, 0);
        grid.Add(icon, 1, 0);
        Content = grid;

        // The names registered below resolve within this control's own scope rather than the scope
        // of the page that holds it.
        Microsoft.Maui.Controls.Internals.INameScope nameScope = new Microsoft.Maui.Controls.Internals.NameScope();
        Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("OneAppEntryGrid", grid);
        nameScope.RegisterName("NestedEntry", _entry);
        nameScope.RegisterName("Icon", icon);

        // Sets the first state: Normal, because IsValid defaults to true and the entry has no
        // focus yet.
        UpdateVisualState();
    }

    public event EventHandler<TextChangedEventArgs>? TextChanged;

    /// <summary>Raised when the nested entry loses focus.</summary>
    public new event EventHandler<FocusEventArgs>? Unfocused;

    public string? Text { get => (string?)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public ImageSource? IconSource { get => (ImageSource?)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }
    public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
    public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
    public string? Placeholder { get => (string?)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
    public Microsoft.Maui.Graphics.Color? PlaceholderColor { get => (Microsoft.Maui.Graphics.Color?)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
    public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }

    /// <summary>
    /// Focus belongs to the inner entry, so callers read and drop it through these two members.
    /// </summary>
    public bool IsEntryFocused => _entry.IsFocused;

    public void UnfocusEntry() => _entry.Unfocus();

    private void UpdateVisualState()
    {
        // Invalid outranks focus: invalid and focused gives Error, valid and focused gives
        // Selected. The null-conditional lets this run before _entry is assigned, and then it
        // counts as unfocused.
        string state = !IsValid ? "Error" : _entry?.IsFocused == true ? "Selected" : "Normal";
        VisualStateManager.GoToState(this, state);
    }
}
