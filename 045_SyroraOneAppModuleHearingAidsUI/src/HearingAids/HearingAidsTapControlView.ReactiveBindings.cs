/*
 * Wires the hearing-aid tap-control page to its view model. After the XAML tree is built, the
 * constructor caps the scroll column width and then binds two double-tap sections, streaming and
 * tinnitus, that share one layout of left and right radio buttons, picker values and action
 * labels. The two-way Bind calls keep radio selection, picker values, a tinnitus volume setting
 * and one border's visibility in step with each section's state in the view model. The BindText
 * calls push view-model strings into buttons and labels, two of them with extra accessibility
 * setters. Every subscription is added to viewSubscriptions, so all of them are released together.
 */
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
// using Syrora.OneApp.Lib.InternalFramework.Configuration; (no such namespace; nothing used from it)
// using Syrora.OneApp.Lib.UI.VisualLayer.Template; (no such namespace; nothing used from it)
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;
// using Syrora.OneApp.Module.HearingAids.UI.ColorMapping; (no such namespace; nothing used from it)
using ReactiveUI;
using ReactiveUI.Maui;
using System;
using Microsoft.Maui.Devices;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public sealed partial class HearingAidsTapControlView : Lib.UI.VisualLayer.Page.OneAppContentPage
{
    /// <summary>
    /// Takes the view model through the base page constructor, so ViewModel is already set when the
    /// bindings below read it.
    /// </summary>
    public HearingAidsTapControlView(HearingAidsTapControlViewModel viewModel) : base(viewModel)
    {
        // Builds the named XAML controls first, because every binding below reaches into them,
        // such as the two section views and their inner radio buttons and labels.
        InitializeComponent();
        ApplyDoubleTapSectionBindings();

        // Caps the scroll view width at 700 so wide displays keep a readable column. A display
        // width of 1080 units gives 700, and a width of 600 units stays 600.
        MaxWidthScrollView.WidthRequest = Math.Min(DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density, 700);

        // Two-way binding, so choosing the right radio button writes ShowRightSection back into
        // the streaming section's visibility state, and a change in the view model re-checks the
        // button.
        this.Bind(
            ViewModel,
            vm => vm.StreamingDoubleTapSection.Visibility.ShowRightSection,
            v => v.ReactiveDoubleTapSectionView.MyRadioButtonRight.IsChecked).DisposeWith(viewSubscriptions);

        // Same pattern as the right side. Left and right each have their own flag, and these
        // bindings do not make them exclusive.
        this.Bind(
            ViewModel,
            vm => vm.StreamingDoubleTapSection.Visibility.ShowLeftSection,
            v => v.ReactiveDoubleTapSectionView.MyRadioButtonLeft.IsChecked).DisposeWith(viewSubscriptions);

        // The tinnitus section uses the same radio-button pair as the streaming section, driven by
        // its own visibility state.
        this.Bind(
            ViewModel,
            vm => vm.TinnitusDoubleTapSection.Visibility.ShowRightSection,
            v => v.ReactiveDoubleTapSectionTinnitusView.MyRadioButtonRight.IsChecked).DisposeWith(viewSubscriptions);

        this.Bind(
            ViewModel,
            vm => vm.TinnitusDoubleTapSection.Visibility.ShowLeftSection,
            v => v.ReactiveDoubleTapSectionTinnitusView.MyRadioButtonLeft.IsChecked).DisposeWith(viewSubscriptions);



        // Besides the text, this binding takes two extra setters: an accessibility label and hint
        // keyed by the HearingAidsDoubleTap text id, and a setter that marks the button as a
        // semantic heading.
        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsDoubleTap,
                v => v.HearingAidsDoubleTapButton.Text,
                SetAccessibiltyLabelHint(_logger, ViewModel, TextIds.TapControlsScreen.HearingAidsDoubleTap),
                SetSemanticPropertiesHeading).DisposeWith(viewSubscriptions);



        // Uses the same HearingAidsDoubleTap text id for its accessibility label as the heading
        // above, paired with the description setter instead of the heading one.
        this.BindText(
                ViewModel,
                vm => vm.TextDoubleTapDescription,
                v => v.HearingAidsDoubleTapButtonDescription.Text,
                SetAccessibiltyLabelHint(_logger, ViewModel, TextIds.TapControlsScreen.HearingAidsDoubleTap),
                SetSemanticPropertiesDescriptionCommented).DisposeWith(viewSubscriptions);






        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidButtonControl,
                v => v.StreamingDoubleViewButton.Text).DisposeWith(viewSubscriptions);



        this.BindText(
                ViewModel,
                vm => vm.TextStreamingDoubleTapControlText1,
                v => v.HearingAidsDoubleTapText1.Text).DisposeWith(viewSubscriptions);



        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsStreamingViewString,
                v => v.ReactiveDoubleTapSectionView.StreamText.Text).DisposeWith(viewSubscriptions);



        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsPlayAndPauseViewString,
                v => v.ReactiveDoubleTapSectionView.PlayAndPauseText.Text).DisposeWith(viewSubscriptions);



        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsVolumeViewString,
                v => v.ReactiveDoubleTapSectionView.VolumeText.Text).DisposeWith(viewSubscriptions);



        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsSwitchTransparencyViewString,
                v => v.ReactiveDoubleTapSectionView.SwitchTransparencyText.Text).DisposeWith(viewSubscriptions);








        this.BindText(
                ViewModel,
                vm => vm.TextTinnitusButtonControls,
                v => v.TinnitusDoubleViewButton.Text).DisposeWith(viewSubscriptions);



        // Both sections read the same TextStreamingDoubleTapControlText1 string, so changing it
        // changes the intro text in the streaming and tinnitus sections.
        this.BindText(
                ViewModel,
                vm => vm.TextStreamingDoubleTapControlText1,
                v => v.TinnitusDoubleTapText1.Text).DisposeWith(viewSubscriptions);



        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsSoundMaskingButtonViewString,
                v => v.ReactiveDoubleTapSectionTinnitusView.StreamText.Text).DisposeWith(viewSubscriptions);



        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsSoundPlayAndPauseViewString,
                v => v.ReactiveDoubleTapSectionTinnitusView.PlayAndPauseText.Text).DisposeWith(viewSubscriptions);



        // The volume label text is shared too: TextHearingAidsVolumeViewString feeds the volume
        // label in both section views.
        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsVolumeViewString,
                v => v.ReactiveDoubleTapSectionTinnitusView.VolumeText.Text).DisposeWith(viewSubscriptions);



        this.BindText(
                ViewModel,
                vm => vm.TextHearingAidsSoundChangeProgramViewString,
                v => v.ReactiveDoubleTapSectionTinnitusView.SwitchProgramText.Text).DisposeWith(viewSubscriptions);

        // Picker selections are bound two-way, so a pick in the section view updates
        // StreamingDoubleTapSection.Values and view-model changes move the picker.
        this.Bind(
            ViewModel,
            vm => vm.StreamingDoubleTapSection.Values.RightValue,
            v => v.ReactiveDoubleTapSectionView.RightPickerValue).DisposeWith(viewSubscriptions);
        this.Bind(
            ViewModel,
            vm => vm.StreamingDoubleTapSection.Values.LeftValue,
            v => v.ReactiveDoubleTapSectionView.LeftPickerValue).DisposeWith(viewSubscriptions);
        this.Bind(
            ViewModel,
            vm => vm.TinnitusDoubleTapSection.Values.RightValue,
            v => v.ReactiveDoubleTapSectionTinnitusView.RightPickerValue).DisposeWith(viewSubscriptions);
        this.Bind(
            ViewModel,
            vm => vm.TinnitusDoubleTapSection.Values.LeftValue,
            v => v.ReactiveDoubleTapSectionTinnitusView.LeftPickerValue).DisposeWith(viewSubscriptions);
        // Only the left side has a tinnitus volume control setting bound here.
        this.Bind(
            ViewModel,
            vm => vm.TinnitusVolumeControlSettingLeft,
            v => v.ReactiveDoubleTapSectionTinnitusView.TinnitusVolumeControlSettingLeft).DisposeWith(viewSubscriptions);
        // The same ShowLeftSection flag also drives the left radio button in the tinnitus view, so
        // checking that button shows this border and unchecking it hides the border.
        this.Bind(
            ViewModel,
            vm => vm.TinnitusDoubleTapSection.Visibility.ShowLeftSection,
            v => v.BorderTinnitusSound.IsVisible).DisposeWith(viewSubscriptions);

        // TinnitusDoubleTapSection.Values.LeftValue is bound to two view properties:
        // LeftPickerValue and PreviousActionValue. A change in the view model updates both, and a
        // change written back from either one reaches the other through the view model.
        this.Bind(
                ViewModel,
                vm => vm.TinnitusDoubleTapSection.Values.LeftValue,
                v => v.ReactiveDoubleTapSectionTinnitusView.PreviousActionValue).DisposeWith(viewSubscriptions);
    }
}
