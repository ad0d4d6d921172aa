/*
 * Wires the tap-control page's double-tap pickers and their surrounding sections to the page's
 * binding context by property path. ApplyDoubleTapSectionBindings first gives four pickers the
 * same list of actions and the same display converter. It then binds each picker's selection
 * two-way and each section, divider and description's visibility to the Tinnitus and Auracast
 * section objects.
 */
using System;
using System.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public sealed partial class HearingAidsTapControlView : OneAppContentPage
{
    private void ApplyDoubleTapSectionBindings()
    {
        // The pickers offer every double-tap action, shown by its translation, as the double-tap sections' own pickers do.
        var actions = Enum.GetValues<UserInterfaceConfigurationEnums.UserInterfaceAction>().Cast<object>().ToList();
        foreach (var picker in new[] { TinnitusRightAction, TinnitusVolumeRightAction, AuracastLeftAction, AuracastRightAction })
        {
            picker.ItemsSource = actions;
            // The "." path hands each boxed action itself to the converter, which yields the text
            // shown.
            picker.ItemDisplayBinding = new Binding(".", converter: new DoubleTapActionToTranslationConverter());
        }

        // Tinnitus double tap section
        TinnitusLeftSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("TinnitusDoubleTapSection.Visibility.ShowLeftSection"));
        TinnitusRightSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("TinnitusDoubleTapSection.Visibility.ShowRightSection"));
        // The picker's list is filled above before this binding, so a pushed value can be matched
        // against its items; a user choice writes the chosen boxed action back to the section's
        // values.
        TinnitusRightAction.SetBinding(Picker.SelectedItemProperty, new Binding("TinnitusDoubleTapSection.Values.RightValue", BindingMode.TwoWay));
        // Unlike its neighbours, this path reads a top-level property rather than one inside a
        // section object.
        TinnitusVolumeRightAction.SetBinding(Picker.SelectedItemProperty, new Binding("TinnitusVolumeControlSettingRight", BindingMode.TwoWay));
        // The divider and description follow the right section's flag, so they show and hide with
        // it.
        TinnitusRightDivider.SetBinding(VisualElement.IsVisibleProperty, new Binding("TinnitusDoubleTapSection.Visibility.ShowRightSection"));
        TinnitusRightDescription.SetBinding(VisualElement.IsVisibleProperty, new Binding("TinnitusDoubleTapSection.Visibility.ShowRightSection"));

        // Auracast double tap section
        AuracastSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("AuracastDoubleTapSection.Visibility.ShowSection", BindingMode.OneWay));
        AuracastLeftAction.SetBinding(Picker.SelectedItemProperty, new Binding("AuracastDoubleTapSection.Values.LeftValue", BindingMode.TwoWay));
        AuracastLeftSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("AuracastDoubleTapSection.Visibility.ShowLeftSection"));
        AuracastLeftDivider.SetBinding(VisualElement.IsVisibleProperty, new Binding("AuracastDoubleTapSection.Visibility.ShowLeftSection"));
        AuracastLeftDescription.SetBinding(VisualElement.IsVisibleProperty, new Binding("AuracastDoubleTapSection.Visibility.ShowLeftSection"));
        AuracastRightAction.SetBinding(Picker.SelectedItemProperty, new Binding("AuracastDoubleTapSection.Values.RightValue", BindingMode.TwoWay));
        AuracastRightSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("AuracastDoubleTapSection.Visibility.ShowRightSection"));
        AuracastRightDivider.SetBinding(VisualElement.IsVisibleProperty, new Binding("AuracastDoubleTapSection.Visibility.ShowRightSection"));
    }
}
