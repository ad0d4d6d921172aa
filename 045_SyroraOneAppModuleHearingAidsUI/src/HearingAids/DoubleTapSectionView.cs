/*
 * Builds in code a section with two side radio buttons, one picker per side and five labels. Each
 * picker lists every double-tap action by its translated name and shows only while its side's
 * radio button is checked. It writes its pick two-way into the view's own LeftPickerValue or
 * RightPickerValue, so the page binds to those properties rather than to the pickers. The labels
 * and radio buttons are exposed so the page can set their texts and checked state.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

/// <summary>
/// One double-tap section of the tap control page (streaming or tinnitus): which hearing aid's setting is shown
/// (left/right radio buttons), the action picked per side, and the section's texts.
/// </summary>
public sealed class DoubleTapSectionView : ContentView
{
    /// <summary>
    /// All four bindable properties default to two-way binding, so a binding set on them without a
    /// mode still writes changes back to its source; this one starts at None.
    /// </summary>
    public static readonly BindableProperty LeftPickerValueProperty = BindableProperty.Create(
        nameof(LeftPickerValue), typeof(UserInterfaceConfigurationEnums.UserInterfaceAction), typeof(DoubleTapSectionView),
        UserInterfaceConfigurationEnums.UserInterfaceAction.None, BindingMode.TwoWay);

    public static readonly BindableProperty RightPickerValueProperty = BindableProperty.Create(
        nameof(RightPickerValue), typeof(UserInterfaceConfigurationEnums.UserInterfaceAction), typeof(DoubleTapSectionView),
        UserInterfaceConfigurationEnums.UserInterfaceAction.None, BindingMode.TwoWay);

    /// <summary>
    /// Starts at VolumeUp rather than None, unlike the other three.
    /// </summary>
    public static readonly BindableProperty TinnitusVolumeControlSettingLeftProperty = BindableProperty.Create(
        nameof(TinnitusVolumeControlSettingLeft), typeof(UserInterfaceConfigurationEnums.UserInterfaceAction), typeof(DoubleTapSectionView),
        UserInterfaceConfigurationEnums.UserInterfaceAction.VolumeUp, BindingMode.TwoWay);

    public static readonly BindableProperty PreviousActionValueProperty = BindableProperty.Create(
        nameof(PreviousActionValue), typeof(UserInterfaceConfigurationEnums.UserInterfaceAction), typeof(DoubleTapSectionView),
        UserInterfaceConfigurationEnums.UserInterfaceAction.None, BindingMode.TwoWay);

    public DoubleTapSectionView()
    {
        // The values are boxed to object so that SelectedItem, itself an object, can be matched
        // against a list entry by value; both pickers share this one list.
        var actions = Enum.GetValues<UserInterfaceConfigurationEnums.UserInterfaceAction>().Cast<object>().ToList();
        // The binding path "." hands the whole enum value to the converter, which supplies the
        // displayed text.
        var leftPicker = new Picker { ItemsSource = actions, ItemDisplayBinding = new Binding(".", converter: new DoubleTapActionToTranslationConverter()) };
        leftPicker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(LeftPickerValue), BindingMode.TwoWay, source: this));
        // Visibility follows the left radio button only; with neither button checked, both pickers
        // stay hidden.
        leftPicker.SetBinding(IsVisibleProperty, new Binding(nameof(RadioButton.IsChecked), source: MyRadioButtonLeft));
        var rightPicker = new Picker { ItemsSource = actions, ItemDisplayBinding = new Binding(".", converter: new DoubleTapActionToTranslationConverter()) };
        rightPicker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(RightPickerValue), BindingMode.TwoWay, source: this));
        rightPicker.SetBinding(IsVisibleProperty, new Binding(nameof(RadioButton.IsChecked), source: MyRadioButtonRight));

        // From top to bottom: the radio button row, the left picker, the right picker, then the
        // five labels, whose texts stay empty until set from outside.
        Content = new VerticalStackLayout
        {
            Children =
            {
                new HorizontalStackLayout { Children = { MyRadioButtonLeft, MyRadioButtonRight } },
                leftPicker,
                rightPicker,
                StreamText,
                PlayAndPauseText,
                VolumeText,
                SwitchTransparencyText,
                SwitchProgramText,
            },
        };
    }

    /// <summary>
    /// Property initializers run before the constructor body, so both radio buttons already exist
    /// when the pickers bind to them. The shared group name makes checking one uncheck the other.
    /// </summary>
    public RadioButton MyRadioButtonLeft { get; } = new() { GroupName = "Side" };

    public RadioButton MyRadioButtonRight { get; } = new() { GroupName = "Side" };

    public Label StreamText { get; } = new();

    public Label PlayAndPauseText { get; } = new();

    public Label VolumeText { get; } = new();

    public Label SwitchTransparencyText { get; } = new();

    public Label SwitchProgramText { get; } = new();

    public UserInterfaceConfigurationEnums.UserInterfaceAction LeftPickerValue
    {
        // GetValue returns object; the cast unboxes it, giving None until something sets the
        // property.
        get => (UserInterfaceConfigurationEnums.UserInterfaceAction)GetValue(LeftPickerValueProperty);
        set => SetValue(LeftPickerValueProperty, value);
    }

    public UserInterfaceConfigurationEnums.UserInterfaceAction RightPickerValue
    {
        get => (UserInterfaceConfigurationEnums.UserInterfaceAction)GetValue(RightPickerValueProperty);
        set => SetValue(RightPickerValueProperty, value);
    }

    public UserInterfaceConfigurationEnums.UserInterfaceAction TinnitusVolumeControlSettingLeft
    {
        get => (UserInterfaceConfigurationEnums.UserInterfaceAction)GetValue(TinnitusVolumeControlSettingLeftProperty);
        set => SetValue(TinnitusVolumeControlSettingLeftProperty, value);
    }

    public UserInterfaceConfigurationEnums.UserInterfaceAction PreviousActionValue
    {
        get => (UserInterfaceConfigurationEnums.UserInterfaceAction)GetValue(PreviousActionValueProperty);
        set => SetValue(PreviousActionValueProperty, value);
    }
}
