/*
 * Builds the pair-TV-adapter page in code. InitializeComponent creates three numbered steps with
 * dividers and looping Lottie animations, then a tutorial label and button, and sets the stack as
 * the page's EmbeddedContent. Step 2 has three variants that all start hidden; DataTriggers bound
 * to BatteryType show the rechargeable step and its animation, the disposable step and its
 * animation, or the combined restart step for Mixed. The tutorial label and button are visible
 * only while VideoLink is not null, and the button runs OpenVideoLinkCommand. All bindings resolve
 * against the page's BindingContext.
 */
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Converters;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using SkiaSharp.Extended.UI.Controls;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class PairTvaWithHearingAidsPage : OneAppContentPage
{
    /// <summary>
    /// Children are added in on-screen order. Because the step-2 triggers compare BatteryType with
    /// three different values, at most one variant shows. With a null BatteryType none shows,
    /// leaving the first and second dividers adjacent.
    /// </summary>
    private void InitializeComponent()
    {
        var title = new OneAppTitle
        {
            AutomationId = "Troubleshooting_PairTvaWithHearingAidsPage_Title",
            Margin = (Thickness)FindResource("Bottom_Spacing_l"),
            Text = Strings.Troubleshooting_PairTva,
        };
        title.SetValue(OneAppTitle.TitleStyleProperty, FindResource("Text_Title"));

        var stepTvaIsPoweredOn = new NumberedBodyPoint
        {
            AutomationId = "Troubleshooting_PairTvaWithHearingAidsPage_StepTvaIsPoweredOn_NumberedBodyPoint",
            Margin = (Thickness)FindResource("Bottom_Spacing_s"),
            Format = Strings.Troubleshooting_PairTva_Step1,
            OrderNumber = "1",
        };

        var tvAdapterPowerCheckAnimation = CreateAnimationView(
            "Troubleshooting_PairTvaWithHearingAidsPage_TvAdapterPowerCheck_AnimationView",
            "TVadapter_Power_check");
        tvAdapterPowerCheckAnimation.SetBinding(VisualElement.HeightRequestProperty, CreateHalfPageWidthBinding());
        tvAdapterPowerCheckAnimation.Margin = (Thickness)FindResource("Bottom_Spacing_s");
        tvAdapterPowerCheckAnimation.HorizontalOptions = LayoutOptions.Fill;

        var firstDivider = CreateDivider();

        var rechargeableContent = new VerticalStackLayout
        {
            VerticalOptions = LayoutOptions.Start,
            Children =
            {
                CreateBoldLabel(Strings.Troubleshooting_PairTvaAgain_Step2A),
                new BulletBody { Text = Strings.Troubleshooting_PairTvaAgain_Step2A1 },
                new BulletBody { Text = Strings.Troubleshooting_PairTvaAgain_Step2A2 },
            },
        };

        var stepRestartRechargeable = new NumberedBodyPoint
        {
            Margin = (Thickness)FindResource("Bottom_Spacing_s"),
            IsVisible = false,
            OrderNumber = "2",
        };
        stepRestartRechargeable.Triggers.Add(CreateBatteryTypeTrigger(typeof(NumberedBodyPoint), BatteryType.Rechargeable));
        stepRestartRechargeable.InnerContent = rechargeableContent;

        var rechargeableAnimation = new OneAppAnimationView
        {
            HorizontalOptions = LayoutOptions.Center,
        };
        rechargeableAnimation.SetBinding(SKLottieView.SourceProperty, CreateLottieBinding("battery_charge", rechargeableAnimation));
        rechargeableAnimation.Style = (Style)FindResource("HalfScreenAnimationWidthStyle");
        rechargeableAnimation.IsVisible = false;
        rechargeableAnimation.RepeatConfiguration = AnimationRepeatConfiguration.InfiniteWithRestart;
        rechargeableAnimation.Triggers.Add(CreateBatteryTypeTrigger(typeof(OneAppAnimationView), BatteryType.Rechargeable));

        var stepRestartDisposable = new NumberedBodyPoint
        {
            AutomationId = "Troubleshooting_PairTvaWithHearingAidsPage_StepRestartYourHearingAidsDisposableBatteryType_NumberedBodyPoint",
            Margin = (Thickness)FindResource("Bottom_Spacing_s"),
            IsVisible = false,
            Format = Strings.Troubleshooting_PairTvaAgain_Step2B,
            OrderNumber = "2",
        };
        stepRestartDisposable.Triggers.Add(CreateBatteryTypeTrigger(typeof(NumberedBodyPoint), BatteryType.Disposable));

        var disposableAnimation = CreateAnimationView(
            "Troubleshooting_PairTvaWithHearingAidsPage_RestartYourHearingAidsDisposableBatteryType_AnimationView",
            "battery_change");
        disposableAnimation.HorizontalOptions = LayoutOptions.Center;
        disposableAnimation.Style = (Style)FindResource("HalfScreenAnimationWidthStyle");
        disposableAnimation.IsVisible = false;
        disposableAnimation.Triggers.Add(CreateBatteryTypeTrigger(typeof(OneAppAnimationView), BatteryType.Disposable));

        var restartAnimationCharge = CreateAnimationView(
            "Troubleshooting_PairTvaWithHearingAidsPage_RestartYourHearingAids1_AnimationView",
            "battery_charge");
        restartAnimationCharge.HorizontalOptions = LayoutOptions.Center;
        restartAnimationCharge.Style = (Style)FindResource("HalfScreenAnimationWidthStyle");

        var restartAnimationChange = CreateAnimationView(
            "Troubleshooting_PairTvaWithHearingAidsPage_RestartYourHearingAids2_AnimationView",
            "battery_change");
        restartAnimationChange.HorizontalOptions = LayoutOptions.Center;
        restartAnimationChange.Style = (Style)FindResource("HalfScreenAnimationWidthStyle");

        var paragraphLabelStyle = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = VisualElement.StyleProperty, Value = FindResource("Text_Paragraph") },
            },
        };

        var restartContent = new OneAppVerticalLayout
        {
            VerticalOptions = LayoutOptions.Start,
            Resources = new ResourceDictionary { paragraphLabelStyle },
            Children =
            {
                CreateBoldLabel(Strings.Troubleshooting_PairTvaAgain_Step2A),
                new Label { Text = Strings.Troubleshooting_RestartHearingAids_PutIntoChargerTitleText },
                new BulletBody { Text = Strings.Troubleshooting_PairTvaAgain_Step2A1 },
                new BulletBody { Text = Strings.Troubleshooting_PairTvaAgain_Step2A2 },
                restartAnimationCharge,
                new Label { Text = Strings.Troubleshooting_RestartHearingAids_OpenBatteryDrawerTitleText },
                new BulletBody { Text = Strings.Troubleshooting_PairTvaAgain_Step2C3 },
                restartAnimationChange,
            },
        };

        var stepRestartHearingAids = new NumberedBodyPoint
        {
            AutomationId = "Troubleshooting_PairTvaWithHearingAidsPage_StepRestartYourHearingAids_NumberedBodyPoint",
            Margin = (Thickness)FindResource("Bottom_Spacing_s"),
            IsVisible = false,
            OrderNumber = "2",
        };
        stepRestartHearingAids.Triggers.Add(CreateBatteryTypeTrigger(typeof(NumberedBodyPoint), BatteryType.Mixed));
        stepRestartHearingAids.InnerContent = restartContent;

        var secondDivider = CreateDivider();

        var stepPlaceHearingAidsClose = new NumberedBodyPoint
        {
            AutomationId = "Troubleshooting_PairTvaWithHearingAidsPage_StepPlaceHearingAidsClose_NumberedBodyPoint",
            Margin = (Thickness)FindResource("Bottom_Spacing_s"),
            Format = Strings.Troubleshooting_PairTvaAgain_Step3,
            OrderNumber = "3",
        };

        var placeHearingAidsCloseAnimation = CreateAnimationView(
            "Troubleshooting_PairTvaWithHearingAidsPage_PlaceHearingAidsClose_AnimationView",
            "TVadapter_HAs_connecting");
        placeHearingAidsCloseAnimation.SetBinding(VisualElement.HeightRequestProperty, CreateHalfPageWidthBinding());
        placeHearingAidsCloseAnimation.Margin = (Thickness)FindResource("Bottom_Spacing_s");
        placeHearingAidsCloseAnimation.HorizontalOptions = LayoutOptions.Fill;

        var thirdDivider = CreateDivider();

        var tutorialInfo = new Label
        {
            AutomationId = "Troubleshooting_PairTvaWithHearingAidsPage_TutorialInfo_Label",
            Margin = (Thickness)FindResource("Bottom_Spacing_s"),
            Text = Strings.Troubleshooting_Tutorial_Info,
            Style = (Style)FindResource("Text_Paragraph"),
        };
        tutorialInfo.SetBinding(
            VisualElement.IsVisibleProperty,
            new Binding(nameof(PairTvaWithHearingAidsViewModel.VideoLink), converter: new IsNotNullConverter()));

        var seeTutorialButton = new OneAppButton
        {
            AutomationId = "Troubleshooting_PairTvaWithHearingAidsPage_SeeTutorial_Button",
            VerticalOptions = LayoutOptions.End,
            Text = Strings.Troubleshooting_Tutorial_Button,
            Style = (Style)FindResource("PrimaryOneAppButtonStyle"),
        };
        seeTutorialButton.SetBinding(
            VisualElement.IsVisibleProperty,
            new Binding(nameof(PairTvaWithHearingAidsViewModel.VideoLink), converter: new IsNotNullConverter()));
        seeTutorialButton.SetBinding(
            ButtonBase.CommandProperty,
            new Binding(nameof(PairTvaWithHearingAidsViewModel.OpenVideoLinkCommand)));

        var content = new OneAppVerticalLayout
        {
            Children =
            {
                title,
                stepTvaIsPoweredOn,
                tvAdapterPowerCheckAnimation,
                firstDivider,
                stepRestartRechargeable,
                rechargeableAnimation,
                stepRestartDisposable,
                disposableAnimation,
                stepRestartHearingAids,
                secondDivider,
                stepPlaceHearingAidsClose,
                placeHearingAidsCloseAnimation,
                thirdDivider,
                tutorialInfo,
                seeTutorialButton,
            },
        };

        SetValue(OneAppContentPage.EmbeddedContentProperty, content);
    }

    /// <summary>
    /// Throws if the key is missing from the application resources, so every key used here must
    /// exist there.
    /// </summary>
    private static object FindResource(string key) => Application.Current!.Resources[key];

    /// <summary>
    /// The markup extension is evaluated for the target's Lottie source, as XAML would evaluate it.
    /// </summary>
    private static BindingBase CreateLottieBinding(string source, BindableObject target)
    {
        // The provider carries only an IProvideValueTarget naming the target object and
        // SourceProperty, so ProvideValue knows which object and property the binding will serve.
        var serviceProvider = new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
        serviceProvider.Add(typeof(IProvideValueTarget), new Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] { target }, SKLottieView.SourceProperty, null, false));
        return ((IMarkupExtension<BindingBase>)new EmbeddedLottie { Source = source }).ProvideValue(serviceProvider);
    }

    /// <summary>
    /// Every animation built here loops forever.
    /// </summary>
    private static OneAppAnimationView CreateAnimationView(string automationId, string lottieSource)
    {
        var animationView = new OneAppAnimationView
        {
            AutomationId = automationId,
            RepeatConfiguration = AnimationRepeatConfiguration.InfiniteWithRestart,
        };
        animationView.SetBinding(SKLottieView.SourceProperty, CreateLottieBinding(lottieSource, animationView));
        return animationView;
    }

    /// <summary>
    /// Height follows half the width of the enclosing ContentPage, e.g. a 400-wide page gives a
    /// 200-high animation.
    /// </summary>
    private static Binding CreateHalfPageWidthBinding() =>
        new Binding(
            "Width",
            converter: new MultiplyConverter { Multiplier = 0.5 },
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)));

    /// <summary>
    /// Creates a new BoxView on each call, because a MAUI view can have only one parent and the
    /// page needs three dividers.
    /// </summary>
    private static BoxView CreateDivider() =>
        new BoxView
        {
            Margin = (Thickness)FindResource("Bottom_Spacing_s"),
            Style = (Style)FindResource("HorizontalDividerBoxViewStyle"),
        };

    /// <summary>
    /// Returns a fresh label on each call, since both the rechargeable and the combined step 2
    /// start with this bold line.
    /// </summary>
    private static BoldFormattedLabel CreateBoldLabel(string format)
    {
        var label = new BoldFormattedLabel
        {
            Style = (Style)FindResource("Text_Paragraph"),
        };
        label.SetValue(FormattedLabel.FormatProperty, format);
        label.SetValue(FormattedLabel.FormatStyleProperty, FindResource("Text_Bold_Body"));
        return label;
    }

    /// <summary>
    /// Each battery-type element starts hidden and becomes visible only while the bound BatteryType
    /// equals the given value. So exactly one step-2 variant shows: rechargeable, disposable, or
    /// the combined restart step for Unknown.
    /// </summary>
    private static DataTrigger CreateBatteryTypeTrigger(Type targetType, BatteryType batteryType) =>
        new DataTrigger(targetType)
        {
            Binding = new Binding("BatteryType"),
            Value = batteryType,
            Setters =
            {
                new Setter { Property = VisualElement.IsVisibleProperty, Value = true },
            },
        };
}
