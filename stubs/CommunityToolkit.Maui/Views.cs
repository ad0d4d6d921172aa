// Stand-in for CommunityToolkit.Maui (not served): the Expander view.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Views;

/// <summary>
/// A header and a content shown only while expanded; a tap on the header toggles it.
/// </summary>
public class Expander : ContentView
{
    public static readonly BindableProperty HeaderProperty =
        BindableProperty.Create(nameof(Header), typeof(IView), typeof(Expander), propertyChanged: (b, _, _) => ((Expander)b).Rebuild());

    public static new readonly BindableProperty ContentProperty =
        BindableProperty.Create(nameof(Content), typeof(IView), typeof(Expander), propertyChanged: (b, _, _) => ((Expander)b).Rebuild());

    public static readonly BindableProperty IsExpandedProperty =
        BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, _, _) => ((Expander)b).ShowContent());

    private readonly VerticalStackLayout _layout = new();
    private readonly TapGestureRecognizer _headerTap = new();

    public Expander()
    {
        // A header tap only toggles IsExpanded in this stub; the toolkit's Expander also raises
        // ExpandedChanged and runs its Command with CommandParameter.
        _headerTap.Tapped += (_, _) => IsExpanded = !IsExpanded;
        base.Content = _layout;
    }

    public IView? Header
    {
        get => (IView?)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public new IView? Content
    {
        get => (IView?)GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    private void Rebuild()
    {
        _layout.Children.Clear();
        if (Header is View header)
        {
            header.GestureRecognizers.Remove(_headerTap);
            header.GestureRecognizers.Add(_headerTap);
            _layout.Children.Add(header);
        }

        if (Content != null)
        {
            _layout.Children.Add(Content);
        }

        ShowContent();
    }

    private void ShowContent()
    {
        if (Content is VisualElement content)
        {
            content.IsVisible = IsExpanded;
        }
    }
}
