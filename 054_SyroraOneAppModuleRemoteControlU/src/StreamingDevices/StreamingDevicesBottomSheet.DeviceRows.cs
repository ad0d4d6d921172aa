/*
 * Builds, in code, the row template for each streaming device in the bottom sheet. The row's own
 * bindings (Name, IsSelected, ExistsInOneFromPair) resolve against the device item, while commands
 * and sheet-wide flags are read from Root's BindingContext. Selection shows an accent background
 * and swaps text and icon colors through data triggers. Theme colors come from app-theme bindings
 * built by hand with ValueTarget. Resources are looked up in the sheet's own dictionary first,
 * then in the application's.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

using System;
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class StreamingDevicesBottomSheet : OneAppBottomSheetPopup
{
    private Grid CreateStreamingDeviceItem()
    {
        // The edit icon is created before the grid so it can be registered in the row's name scope
        // right after the grid exists.
        var editImage = new TintedImage();

        var itemGrid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            ColumnSpacing = (double)GetStaticResource("Spacing_xs"),
            RowSpacing = 0,
            HeightRequest = 48,
        };

        // Each row gets its own NameScope, so registering "editImage" in every generated row does
        // not collide with the other rows or with the sheet's names.
        var nameScope = new NameScope();
        NameScope.SetNameScope(itemGrid, nameScope);
        ((INameScope)nameScope).RegisterName("editImage", editImage);
        editImage.StyleId = "editImage";

        var selectTap = new TapGestureRecognizer();
        // The row's BindingContext is the device item, so the command is read through Root's
        // BindingContext. The "." parameter then hands the tapped device item to that command.
        selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectStreamingDeviceCommand", source: Root));
        selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        itemGrid.GestureRecognizers.Add(selectTap);

        var selectionBackground = new Border();
        Grid.SetColumnSpan(selectionBackground, 2);
        // The background spans both columns and takes its accent color from the current theme. It
        // is drawn only while the item's IsSelected is true.
        selectionBackground.SetBinding(VisualElement.BackgroundColorProperty, GetThemeBinding(selectionBackground, VisualElement.BackgroundColorProperty, "Accent_03_Light_Color", "Accent_03_Dark_Color"));
        selectionBackground.Style = (Style)GetStaticResource("NoShadowNoCornerRadiusNoPaddingFrame");
        selectionBackground.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
        itemGrid.Children.Add(selectionBackground);

        var nameLabel = new Label
        {
            Margin = GetThicknessResource("Spacing_xs"),
            VerticalOptions = LayoutOptions.Center,
        };
        nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
        nameLabel.Style = (Style)GetStaticResource("Text_Caption");
        // One trigger is added for each IsSelected value, so the label's color is set explicitly
        // in both the selected and the unselected state.
        AddSelectionTrigger(nameLabel, Label.TextColorProperty, true, "Theme_06_Light_Color", "Theme_06_Dark_Color");
        AddSelectionTrigger(nameLabel, Label.TextColorProperty, false, "Theme_01_Light_Color", "Theme_01_Dark_Color");
        itemGrid.Children.Add(nameLabel);

        var actionsGrid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Auto) },
            Margin = new Thickness(8, 0),
            HorizontalOptions = LayoutOptions.End,
        };
        Grid.SetColumn(actionsGrid, 1);

        var infoNotification = new Notification();
        Grid.SetColumn(infoNotification, 0);
        infoNotification.Margin = GetThicknessResource("Right_Spacing_m");
        infoNotification.VerticalOptions = LayoutOptions.Center;
        infoNotification.SetBinding(Notification.CommandProperty, new Binding("BindingContext.SingleDeviceInfoCommand", source: Root));
        infoNotification.SetValue(Notification.DisplayValueProperty, Strings.RemoteControl_StreamingDevicesList_InfoLabel);
        // With ConditionType All, the toolkit converter yields true only when every bound value is
        // true. The info badge therefore shows only when the device exists in one of the pair and
        // both instruments are activated.
        var infoVisibility = new MultiBinding
        {
            Converter = new VariableMultiValueConverter { ConditionType = MultiBindingCondition.All },
            Bindings =
            {
                new Binding("ExistsInOneFromPair"),
                new Binding("BindingContext.BothInstrumentsActivated", source: Root),
            },
        };
        infoNotification.SetBinding(Notification.IsVisibleProperty, infoVisibility);
        actionsGrid.Children.Add(infoNotification);

        Grid.SetColumn(editImage, 1);
        // The icon's resource id is read from resources, and the markup extension turns it into a
        // binding for Image.Source, with ValueTarget supplying the target.
        var editImageSource = new DarkAppThemeBindingExtension { ResourceId = (string)GetStaticResource("icon_edit_SVG") };
        editImage.SetBinding(Image.SourceProperty, ((IMarkupExtension<BindingBase>)editImageSource).ProvideValue(new ValueTarget(editImage, Image.SourceProperty)));
        editImage.WidthRequest = (double)GetStaticResource("Spacing_m");
        editImage.HeightRequest = (double)GetStaticResource("Spacing_m");
        editImage.VerticalOptions = LayoutOptions.Center;
        var editTap = new TapGestureRecognizer();
        editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EditDeviceCommand", source: Root));
        editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        editImage.GestureRecognizers.Add(editTap);
        AddSelectionTrigger(editImage, TintedImage.TintColorProperty, true, "Theme_06_Light_Color", "Theme_06_Dark_Color");
        AddSelectionTrigger(editImage, TintedImage.TintColorProperty, false, "Primary_03_Light_Color", "Primary_03_Dark_Color");
        actionsGrid.Children.Add(editImage);

        itemGrid.Children.Add(actionsGrid);

        // The divider spans both columns and is pinned to the bottom of the 48-high row.
        var divider = new BoxView
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.End,
        };
        Grid.SetColumnSpan(divider, 2);
        divider.Style = (Style)GetStaticResource("HorizontalDividerBoxViewStyle");
        itemGrid.Children.Add(divider);

        return itemGrid;
    }

    /// <summary>
    /// Creates a DataTrigger for the element's runtime type. When the item's IsSelected equals
    /// isSelected, the setter applies a theme binding, so the color still follows light or dark
    /// mode while the trigger is active.
    /// </summary>
    private void AddSelectionTrigger(VisualElement element, BindableProperty property, bool isSelected, string lightKey, string darkKey)
    {
        var setter = new Setter { Property = property };
        // The setter, not the element, is passed as the binding target, because the binding
        // becomes the setter's value.
        setter.Value = GetThemeBinding(setter, property, lightKey, darkKey);

        var trigger = new DataTrigger(element.GetType())
        {
            Binding = new Binding("IsSelected"),
            Value = isSelected,
        };
        trigger.Setters.Add(setter);
        element.Triggers.Add(trigger);
    }

    /// <summary>
    /// ProvideValue needs a service provider that answers IProvideValueTarget. ValueTarget supplies
    /// the target object and property so the extension can return a binding instead of a fixed
    /// value.
    /// </summary>
    private BindingBase GetThemeBinding(object target, BindableProperty property, string lightKey, string darkKey)
    {
        var themeBinding = new AppThemeBindingExtension
        {
            Light = GetStaticResource(lightKey),
            Dark = GetStaticResource(darkKey),
        };
        return ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(new ValueTarget(target, property));
    }

    private Thickness GetThicknessResource(string key)
    {
        var value = GetStaticResource(key);
        // A resource may be a plain double or a Thickness. A value of 8.0 becomes Thickness(8) on
        // all four sides, and any other type fails the cast.
        return value is double uniform ? new Thickness(uniform) : (Thickness)value;
    }

    /// <summary>
    /// Page-level resources win. If the key is missing there, the application dictionary's indexer
    /// is used, and that indexer throws when the key is absent.
    /// </summary>
    private object GetStaticResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

    private sealed class ValueTarget : IServiceProvider, IProvideValueTarget
    {
        public ValueTarget(object targetObject, object targetProperty)
        {
            TargetObject = targetObject;
            TargetProperty = targetProperty;
        }

        public object TargetObject { get; }

        public object TargetProperty { get; }

        /// <summary>
        /// Only IProvideValueTarget is served; any other service request gets null.
        /// </summary>
        public object GetService(Type serviceType) => serviceType == typeof(IProvideValueTarget) ? this : null;
    }
}
