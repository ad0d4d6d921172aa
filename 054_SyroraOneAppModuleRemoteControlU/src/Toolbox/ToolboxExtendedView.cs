/*
 * Builds a wrapping row of toolbox tiles, one per ToolboxItem, each a two-row Grid with an icon
 * button above a caption label. Changing either Items or VolumeSource discards and rebuilds every
 * tile, since each tile's id, image and text come from GetUiProperties for the current volume
 * source. Each button's command and enabled state read the view's BindingContext at the moment the
 * tile is built, so tiles built earlier keep whatever context was set then.
 */
using Bindables.Maui;
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Converters;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Microsoft.Maui.Layouts;
using Application = Microsoft.Maui.Controls.Application;

namespace Syrora.OneApp.Module.RemoteControl.UI.Toolbox;

public sealed partial class ToolboxExtendedView : FlexLayout
{
    /// <summary>
    /// Lazy defers the style lookup until the first tile is built, while the double resources below
    /// are read when the type is first initialized, so Application.Current must already exist by
    /// then.
    /// </summary>
    private static readonly Lazy<Style> SecondaryIconButtonStyle =
        new(() => Application.Current!.GetResource<Style>("SecondaryIconButtonStyle"));
    private static readonly Lazy<Style> TextLabelStyle =
        new(() => Application.Current!.GetResource<Style>("Text_Label"));

    private static readonly double IconButtonSize =
        Application.Current!.GetResource<double>("IconButton_Size");
    private static readonly double SpacingXs =
        Application.Current!.GetResource<double>("Spacing_xs");
    private static readonly double SpacingXxs =
        Application.Current!.GetResource<double>("Spacing_xxs");
    private static readonly double SpacingM =
        Application.Current!.GetResource<double>("Spacing_m");

    /// <summary>
    /// Creates a new instance of <see cref="ToolboxExtendedView"/>.
    /// </summary>
    public ToolboxExtendedView()
    {
        // Tiles flow left to right from the top-left and wrap onto new lines rather than
        // shrinking.
        AlignContent = FlexAlignContent.Start;
        AlignItems = FlexAlignItems.Start;
        Direction = FlexDirection.Row;
        JustifyContent = FlexJustify.Start;
        Wrap = FlexWrap.Wrap;
    }

    /// <summary>
    /// The list of toolbox items to display.
    /// </summary>
    [BindableProperty(typeof(IReadOnlyList<ToolboxItem>), OnPropertyChanged = nameof(OnItemsPropertyChanged), BindingMode = BindingMode.OneWay)]
    public static readonly BindableProperty ItemsProperty;

    /// <summary>
    /// Shares the Items callback, so a new volume source rebuilds all tiles with the UI properties
    /// for that source.
    /// </summary>
    [BindableProperty(typeof(VolumeSource), OnPropertyChanged = nameof(OnItemsPropertyChanged), BindingMode = BindingMode.OneWay)]
    public static readonly BindableProperty VolumeSourceProperty;

    private static void OnItemsPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        // Only this view type has tiles to rebuild; any other bindable is ignored.
        if (bindable is not ToolboxExtendedView toolboxView)
        {
            return;
        }
        toolboxView.UpdateItems();
    }

    private void UpdateItems()
    {
        // Every change replaces all tiles, and a null list leaves the view empty.
        Children.Clear();

        if (Items is null)
        {
            return;
        }

        foreach (var toolboxItem in Items)
        {
            var toolboxView = CreateToolboxItem(toolboxItem);
            Children.Add(toolboxView);
        }
    }

    private VisualElement CreateToolboxItem(ToolboxItem toolboxItem)
    {
        // The id becomes the button's AutomationId, the image id its themed icon, and the text id
        // the caption text.
        var (id, themeImageResourceId, textResourceId) = toolboxItem.GetUiProperties(VolumeSource);
        var container = new Grid
        {
            BindingContext = toolboxItem,
            RowDefinitions =
            [
                new RowDefinition(IconButtonSize),
                new RowDefinition(GridLength.Star)
            ],
            RowSpacing = SpacingXs
        };
        // Each tile requests a third of the view's width: a 300-wide view gives 99-wide tiles, so
        // three fit per row before wrapping.
        container.SetBinding(
            WidthRequestProperty,
            new Binding
            {
                Source = this,
                Path = "Width",
                Converter = new MultiplyConverter { Multiplier = 0.33 }
            });

        var toolbarButton = new IconButton
        {
            AutomationId = id,
            HorizontalOptions = LayoutOptions.Center,
            HeightRequest = IconButtonSize,
            Style = SecondaryIconButtonStyle.Value
        };
        toolbarButton.SetAppThemeImage(themeImageResourceId);
        // The source is the view's BindingContext value now, not a live link to it; the item
        // itself goes to the command as its parameter.
        toolbarButton.SetBinding(ButtonBase.CommandProperty,
            new Binding
            {
                Source = BindingContext,
                Path = "ToggleFeatureCommand"
            });
        toolbarButton.CommandParameter = toolboxItem;
        // The All condition enables the button only while the view is enabled and
        // SoundControl.InteractionsEnabled on the context is true.
        toolbarButton.SetBinding(IsEnabledProperty,
            new MultiBinding
            {
                Bindings =
                {
                    new Binding(nameof(IsEnabled), source: this),
                    new Binding
                        {
                            Source = BindingContext,
                            Path = "SoundControl.InteractionsEnabled"
                        },
                },
                Converter = new VariableMultiValueConverter { ConditionType = MultiBindingCondition.All }
            });
        // With no source given, this resolves against the container's BindingContext, the toolbox
        // item, which the button inherits.
        toolbarButton.SetBinding(ButtonBase.IsSelectedProperty, nameof(ToolboxItem.IsSelected));
        Grid.SetRow(toolbarButton, 0);

        // The caption sits under the button, capped at two lines, with a larger bottom margin to
        // separate wrapped rows.
        var textLabel = new Label
        {
            Text = textResourceId,
            Margin = new Thickness(SpacingXxs, SpacingXs, SpacingXxs, SpacingM),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Start,
            MaxLines = 2,
            Style = TextLabelStyle.Value
        };
        // Picks the caption color from the light or dark resource to match the app theme.
        textLabel.SetAppThemeTextColor("Theme_01_Light_Color", "Theme_01_Dark_Color");
        Grid.SetRow(textLabel, 1);

        container.Add(toolbarButton);
        container.Add(textLabel);

        return container;
    }
}
