/*
 * Code-behind for a page that declares four boolean notice flags as bindable properties and, once
 * the XAML is loaded, binds them and the named layouts and pickers to a
 * HearingAidsTapControlViewModel through typed lambda paths. These bindings resolve against the
 * page's BindingContext, so they only take values once a view model of that type is assigned.
 * Notice flags and tap call control pickers are bound two-way, while the main double-tap section's
 * visibility is bound without a mode.
 */
namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;
using Microsoft.Maui.Controls;

public sealed partial class HearingAidsTapControlView : OneAppContentPage
{
    public HearingAidsTapControlView()
    {
        // InitializeComponent creates the named elements used by ApplyTapControlBindings, so it
        // must run first or those references would still be null.
        this.InitializeComponent();
        this.ApplyTapControlBindings();
    }

    /// <summary>
    /// Defaults to true, so until a binding context supplies a value the notice state reads as
    /// shown.
    /// </summary>
    public static readonly BindableProperty ShowHealthcareNoticeProperty =
        BindableProperty.Create(nameof(ShowHealthcareNotice),
            typeof(bool),
            typeof(HearingAidsTapControlView), defaultValue: true);

    public bool ShowHealthcareNotice
    {
        get => (bool)this.GetValue(ShowHealthcareNoticeProperty);
        set => this.SetValue(ShowHealthcareNoticeProperty, value);
    }

    public static readonly BindableProperty ShowDisconnectedHiDeviceNoticeProperty =
        BindableProperty.Create(nameof(ShowDisconnectedHiDeviceNotice),
            typeof(bool),
            typeof(HearingAidsTapControlView), defaultValue: true);

    public bool ShowDisconnectedHiDeviceNotice
    {
        get => (bool)this.GetValue(ShowDisconnectedHiDeviceNoticeProperty);
        set => this.SetValue(ShowDisconnectedHiDeviceNoticeProperty, value);
    }

    /// <summary>
    /// The left and right variants follow the same pattern as the general flag, each with its own
    /// two-way binding set up in ApplyTapControlBindings.
    /// </summary>
    public static readonly BindableProperty ShowLeftDisconnectedHiDeviceNoticeProperty =
        BindableProperty.Create(nameof(ShowLeftDisconnectedHiDeviceNotice),
            typeof(bool),
            typeof(HearingAidsTapControlView), defaultValue: true);

    public bool ShowLeftDisconnectedHiDeviceNotice
    {
        get => (bool)this.GetValue(ShowLeftDisconnectedHiDeviceNoticeProperty);
        set => this.SetValue(ShowLeftDisconnectedHiDeviceNoticeProperty, value);
    }


    public static readonly BindableProperty ShowRightDisconnectedHiDeviceNoticeProperty =
        BindableProperty.Create(nameof(ShowRightDisconnectedHiDeviceNotice),
            typeof(bool),
            typeof(HearingAidsTapControlView), defaultValue: true);

    public bool ShowRightDisconnectedHiDeviceNotice
    {
        get => (bool)this.GetValue(ShowRightDisconnectedHiDeviceNoticeProperty);
        set => this.SetValue(ShowRightDisconnectedHiDeviceNoticeProperty, value);
    }

    /// <summary>
    /// Each lambda is typed against HearingAidsTapControlViewModel, so a binding context of another
    /// type leaves these targets at their defaults.
    /// </summary>
    void ApplyTapControlBindings()
    {
        // The layout and its content (bound further down) follow the same ShowSection flag, so
        // both hide together.
        MainDoubleTapSectionLayout.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.MainDoubleTapSection.Visibility.ShowSection);

        // BindableLayout builds one child view for each item in the consent toggle collection.
        TapCallControlConsentToggles.SetBinding(BindableLayout.ItemsSourceProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlConsentToggle);

        // The page property and the view model property have different names; with TwoWay, setting
        // ShowHealthcareNotice on the page also writes ShowConsultHealthcareProviderNotice.
        this.SetBinding(ShowHealthcareNoticeProperty,
            static (HearingAidsTapControlViewModel vm) => vm.ShowConsultHealthcareProviderNotice,
            BindingMode.TwoWay);

        this.SetBinding(ShowDisconnectedHiDeviceNoticeProperty,
            static (HearingAidsTapControlViewModel vm) => vm.ShowDisconnectedHiDeviceNotice,
            BindingMode.TwoWay);

        this.SetBinding(ShowLeftDisconnectedHiDeviceNoticeProperty,
            static (HearingAidsTapControlViewModel vm) => vm.ShowLeftDisconnectedHiDeviceNotice,
            BindingMode.TwoWay);

        this.SetBinding(ShowRightDisconnectedHiDeviceNoticeProperty,
            static (HearingAidsTapControlViewModel vm) => vm.ShowRightDisconnectedHiDeviceNotice,
            BindingMode.TwoWay);

        TapCallControlSectionLayout.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Visibility.ShowSection);

        // TwoWay lets a user's choice in the picker flow back into LeftValue, not only the
        // reverse.
        TapCallControlLeftPicker.SetBinding(Picker.SelectedItemProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Values.LeftValue,
            BindingMode.TwoWay);

        // Header, content and divider share ShowLeftSection, so the whole left block appears or
        // disappears as one; because the mode is TwoWay, setting IsVisible on any of them directly
        // also writes the flag back.
        TapCallControlLeftSectionHeader.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Visibility.ShowLeftSection,
            BindingMode.TwoWay);

        TapCallControlLeftSectionContent.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Visibility.ShowLeftSection,
            BindingMode.TwoWay);

        TapCallControlLeftSectionDivider.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Visibility.ShowLeftSection,
            BindingMode.TwoWay);

        // Mirrors the left picker, writing the chosen item to RightValue.
        TapCallControlRightPicker.SetBinding(Picker.SelectedItemProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Values.RightValue,
            BindingMode.TwoWay);

        TapCallControlRightSectionHeader.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Visibility.ShowRightSection,
            BindingMode.TwoWay);

        TapCallControlRightSectionContent.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Visibility.ShowRightSection,
            BindingMode.TwoWay);

        TapCallControlRightSectionDivider.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.TapCallControlSection.Visibility.ShowRightSection,
            BindingMode.TwoWay);

        MainDoubleTapSectionContent.SetBinding(VisualElement.IsVisibleProperty,
            static (HearingAidsTapControlViewModel vm) => vm.MainDoubleTapSection.Visibility.ShowSection);

        // Unlike the tap call control pickers, no mode is passed here, so
        // Picker.SelectedItemProperty's default binding mode applies.
        MainDoubleTapLeftPicker.SetBinding(Picker.SelectedItemProperty,
            static (HearingAidsTapControlViewModel vm) => vm.MainDoubleTapSection.Values.LeftValue);
    }
}
