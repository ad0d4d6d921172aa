/*
 * Builds the volume panel in code: a two-column grid holding two value labels and two volume
 * controls that both span the full width, all bound to properties of the container itself such as
 * Right, Left, VolumeSource and the commands. Resources are registered first, because the
 * converter and later lookups fetch styles by key through FindResource. Theme-dependent colors
 * come from AppThemeBindingExtension, which is given a small service provider describing the
 * target.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

/// <summary>
///  Volume control container
/// </summary>
[XamlFilePath("Volume/VolumeControlsContainer.xaml")]
public partial class VolumeControlsContainer : Grid
{
    /// <summary>
    /// The three bar styles must be in Resources before the converter is built, since its styles
    /// are looked up by key from the same dictionary.
    /// </summary>
    private void InitializeComponent()
    {
        Root = this;

        var resources = new ResourceDictionary();
        Resources = resources;
        resources.Add("VolumeControlSurroundingsStyle", CreateBarValueStyle("Accent_03_Light_Color", "Accent_03_Dark_Color"));
        resources.Add("VolumeControlMaskerStyle", CreateBarValueStyle("Masker_01_Light_Color", "Masker_01_Dark_Color"));
        resources.Add("VolumeControlStreamingStyle", CreateBarValueStyle("Streaming_03_Light_Color", "Streaming_03_Dark_Color"));
        resources.Add("VolumeSourceTypeToStyleConverter", new VolumeSourceTypeToStyleConverter
        {
            MaskerStyle = (Style)FindResource("VolumeControlMaskerStyle"),
            StreamingStyle = (Style)FindResource("VolumeControlStreamingStyle"),
            SurroundingsStyle = (Style)FindResource("VolumeControlSurroundingsStyle"),
        });

        ColumnDefinitions = new ColumnDefinitionCollection(
            new ColumnDefinition(GridLength.Star),
            new ColumnDefinition(GridLength.Star));
        Padding = (double)FindResource("Spacing_m");
        HorizontalOptions = LayoutOptions.Fill;
        VerticalOptions = LayoutOptions.FillAndExpand;

        LeftValueLabel = CreateValueLabelLayout(
            "RemoteControl_SoundControlView_LeftValue_Label",
            new Thickness(0, 18, 48, 0),
            TextAlignment.End,
            "Left");
        Grid.SetColumn(LeftValueLabel, 0);
        Children.Add(LeftValueLabel);

        RightValueLabel = CreateValueLabelLayout(
            "RemoteControl_SoundControlView_RightValue_Label",
            new Thickness(48, 18, 0, 0),
            TextAlignment.Start,
            "Right");
        Grid.SetColumn(RightValueLabel, 1);
        Children.Add(RightValueLabel);

        var volumeSourceConverter = (IValueConverter)FindResource("VolumeSourceTypeToStyleConverter");

        VolumeControlRight = new VolumeControl
        {
            AutomationId = "RemoteControl_SoundControlView_VolumeControlRight_VolumeControl",
        };
        Grid.SetColumn(VolumeControlRight, 0);
        Grid.SetColumnSpan(VolumeControlRight, 2);
        VolumeControlRight.SetValue(VolumeControl.TextProperty, Strings.Common_RightHearingAidMark);
        VolumeControlRight.SetBinding(VisualElement.StyleProperty, new Binding("VolumeSource", converter: volumeSourceConverter, source: this));
        VolumeControlRight.SetBinding(VolumeControl.DisconnectedTapCommandProperty, new Binding("DisconnectedTapCommand", source: this));
        VolumeControlRight.SetBinding(VolumeControl.IsMutedProperty, new Binding("Right.IsMuted", source: this));
        VolumeControlRight.SetBinding(VolumeControl.MaximumProperty, new Binding("Right.MaximumVolumeRange", source: this));
        VolumeControlRight.SetBinding(VolumeControl.MinimumProperty, new Binding("Right.MinimumVolumeRange", source: this));
        VolumeControlRight.SetBinding(VolumeControl.MuteStateChangedCommandProperty, new Binding("MuteCommand", source: this));
        VolumeControlRight.SetValue(VolumeControl.SideProperty, Side.Right);
        VolumeControlRight.SetBinding(
            VolumeControl.SideLabelAlternativeColorProperty,
            CreateThemeBinding(VolumeControlRight, VolumeControl.SideLabelAlternativeColorProperty, "Theme_06_Light_Color", "Theme_06_Dark_Color"));
        VolumeControlRight.SetBinding(
            VolumeControl.SideLabelColorProperty,
            CreateThemeBinding(VolumeControlRight, VolumeControl.SideLabelColorProperty, "Theme_02_Light_Color", "Theme_02_Dark_Color"));
        VolumeControlRight.SetBinding(VolumeControl.StateProperty, new Binding("Right.State", source: this));
        VolumeControlRight.SetBinding(VolumeControl.VolumeStateChangedCommandProperty, new Binding("VolumeChangeCommand", source: this));
        VolumeControlRight.SetBinding(VolumeControl.ValueProperty, new Binding("Right.Volume", source: this));
        Children.Add(VolumeControlRight);

        VolumeControlLeft = new VolumeControl
        {
            AutomationId = "RemoteControl_SoundControlView_VolumeControlLeft_VolumeControl",
        };
        Grid.SetColumn(VolumeControlLeft, 0);
        Grid.SetColumnSpan(VolumeControlLeft, 2);
        VolumeControlLeft.SetBinding(VisualElement.StyleProperty, new Binding("VolumeSource", converter: volumeSourceConverter, source: this));
        VolumeControlLeft.SetBinding(VolumeControl.DisconnectedTapCommandProperty, new Binding("DisconnectedTapCommand", source: this));
        VolumeControlLeft.SetBinding(
            VolumeControl.SideLabelAlternativeColorProperty,
            CreateThemeBinding(VolumeControlLeft, VolumeControl.SideLabelAlternativeColorProperty, "Theme_06_Light_Color", "Theme_06_Dark_Color"));
        VolumeControlLeft.SetBinding(
            VolumeControl.SideLabelColorProperty,
            CreateThemeBinding(VolumeControlLeft, VolumeControl.SideLabelColorProperty, "Theme_02_Light_Color", "Theme_02_Dark_Color"));
        Children.Add(VolumeControlLeft);
    }

    private WrapperLayout CreateValueLabelLayout(string automationId, Thickness margin, TextAlignment horizontalTextAlignment, string side)
    {
        var label = new Label
        {
            AutomationId = automationId,
            Margin = margin,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start,
            Text = "",
            LineBreakMode = LineBreakMode.NoWrap,
            HorizontalTextAlignment = horizontalTextAlignment,
            VerticalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("Text_Title"),
        };

        // The label gets the side's Volume as text only while IsMuted matches the string "False"
        // and State is Ready; otherwise its Text stays empty.
        var trigger = new MultiTrigger(typeof(Label));
        trigger.Conditions.Add(new BindingCondition
        {
            Binding = new Binding($"{side}.IsMuted", source: this),
            Value = "False",
        });
        trigger.Conditions.Add(new BindingCondition
        {
            Binding = new Binding($"{side}.State", source: this),
            Value = VolumeControlState.Ready,
        });
        trigger.Setters.Add(new Setter
        {
            Property = Label.TextProperty,
            Value = new Binding($"{side}.Volume", source: this),
        });
        label.Triggers.Add(trigger);

        var layout = new WrapperLayout();
        layout.Children.Add(label);
        return layout;
    }

    private Style CreateBarValueStyle(string lightKey, string darkKey)
    {
        var setter = new Setter { Property = VolumeControl.BarValueColorProperty };
        // The setter itself is passed as the binding target, so the theme binding exists before
        // the style does.
        setter.Value = CreateThemeBinding(setter, setter.Property, lightKey, darkKey);

        var style = new Style(typeof(VolumeControl));
        style.Setters.Add(setter);
        return style;
    }

    private BindingBase CreateThemeBinding(object target, BindableProperty property, string lightKey, string darkKey)
    {
        var extension = new AppThemeBindingExtension
        {
            Light = FindResource(lightKey),
            Dark = FindResource(darkKey),
        };
        // ProvideValue asks the provider for IProvideValueTarget to learn which object and
        // property the binding is for.
        return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new ValueTargetProvider(target, property));
    }

    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // Falls back to application resources; if neither dictionary has the key, a
        // KeyNotFoundException is thrown.
        if (Application.Current is not null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        throw new KeyNotFoundException($"Resource '{key}' not found.");
    }

    private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
    {
        public ValueTargetProvider(object targetObject, object targetProperty)
        {
            TargetObject = targetObject;
            TargetProperty = targetProperty;
        }

        public object TargetObject { get; }

        public object TargetProperty { get; }

        /// <summary>
        /// Only IProvideValueTarget is answered; any other service type gets null.
        /// </summary>
        public object GetService(Type serviceType) =>
            serviceType == typeof(IProvideValueTarget) ? this : null;
    }
}
