/*
 * Lays out one icon button per modulation item in a single grid row, with stretchable gaps between
 * the buttons. Setting Items rebuilds every column and button. Each button binds its selection and
 * loading state to its item and runs the view's shared Command with that item.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Tinnitus;

using System.Windows.Input;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.RemoteControl.Core.Tinnitus;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

public sealed partial class TinnitusModulationsView : Grid
{
    /// <summary>
    /// Read once from application resources when the type is first used, so Application.Current
    /// must exist by then. It sets both the row height and each button column's width.
    /// </summary>
    private static readonly double IconButtonSize = Application.Current!.GetResource<double>("IconButton_Size");

    private static readonly Lazy<Style?> SecondaryIconButtonStyle =
        new(Application.Current!.GetResource<Style>("SecondaryIconButtonStyle"));

    [BindableProperty(typeof(IReadOnlyList<TinnitusModulationItem>), BindingMode = BindingMode.OneWay, OnPropertyChanged = nameof(OnItemsPropertyChanged))]
    public static readonly BindableProperty ItemsProperty;

    [BindableProperty(typeof(ICommand), BindingMode = BindingMode.OneWay)]
    public static readonly BindableProperty CommandProperty;

    public TinnitusModulationsView()
    {
        this.HeightRequest = IconButtonSize;
        this.Padding = new Thickness(4, 0);
    }

    /// <summary>
    /// Any change to Items, including a change to null, discards every button and rebuilds them
    /// rather than updating them in place.
    /// </summary>
    private static void OnItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is TinnitusModulationsView view)
        {
            view.UpdateItems();
        }
    }

    private void UpdateItems()
    {
        this.Children.Clear();
        this.ColumnDefinitions.Clear();
        // When Items is null the lifted comparison is false, so the grid stays empty. For three
        // items the columns become fixed, star, fixed, star, fixed, with buttons in columns 0, 2
        // and 4.
        for (int index = 0; index < Items?.Count; index++)
        {
            this.ColumnDefinitions.Add(new ColumnDefinition(IconButtonSize));

            // Starts invisible and ignores touches until Set has configured it and called Show.
            IconButton icon = new()
            {
                HorizontalOptions = LayoutOptions.Center,
                Opacity = 0,
                InputTransparent = true,
            };
            this.Add(icon, this.ColumnDefinitions.Count - 1, 0);

            this.UpdateButton(icon, index);

            // Adds a star gap only between buttons, never after the last, so the outer buttons sit
            // at the grid's padded edges.
            if (index != Items?.Count - 1)
            {
                this.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            }
        }
    }

    private void UpdateButton(IconButton button, int index)
    {
        if (this.Items != null)
        {
            this.Set(button, this.Items[index]);
        }
    }

    private void Set(IconButton button, TinnitusModulationItem tinnitusModulationItem)
    {
        var (_, icon) = tinnitusModulationItem.Details();

        button.BindingContext = tinnitusModulationItem;

        button.Style =  SecondaryIconButtonStyle.Value;
        button.SetAppThemeImage(icon);

        button.SetBinding(IconButton.IsSelectedProperty, "IsSelected");
        button.SetBinding(IconButton.IsLoadingProperty, "IsLoading");
        // Binding to the view's Command, instead of copying it, keeps every button current if
        // Command changes later. The parameter tells the command which item was tapped.
        button.SetBinding(IconButton.CommandProperty, new Binding { Source = this, Path = nameof(Command) });
        button.CommandParameter = tinnitusModulationItem;

        Show(button);
    }

    private static void Show(VisualElement element)
    {
        element.Opacity = 1;
        element.InputTransparent = false;
    }
}
