#pragma warning disable

#nullable enable

using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;

namespace Syrora.OneApp.Module.Troubleshooting.UI.BottomSheet;

public sealed partial class ConnectivityBottomSheet : Syrora.OneApp.Lib.UI.VisualLayer.Page.OneAppBottomSheetPopup
{
    private static readonly object SetterValueProperty = typeof(Setter).GetProperty(nameof(Setter.Value))!;

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(HiIndicators))]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(LeftHi))]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(RightHi))]
    private void InitializeComponent()
    {
        HiIndicators = new Grid();
        LeftHi = new Grid();
        RightHi = new Grid();

        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName(nameof(HiIndicators), HiIndicators);
        HiIndicators.StyleId ??= nameof(HiIndicators);
        nameScope.RegisterName(nameof(LeftHi), LeftHi);
        LeftHi.StyleId ??= nameof(LeftHi);
        nameScope.RegisterName(nameof(RightHi), RightHi);
        RightHi.StyleId ??= nameof(RightHi);

        var resources = new ResourceDictionary();
        Resources = resources;

        var hisStyle = new Style(typeof(TintedImage));
        var tintColorSetter = new Setter { Property = TintedImage.TintColorProperty };
        tintColorSetter.Value = ProvideBinding(
            new AppThemeBindingExtension { Light = FindResource("Theme_02_Light_Color"), Dark = FindResource("Theme_02_Dark_Color") },
            tintColorSetter, SetterValueProperty, nameScope);
        hisStyle.Setters.Add(tintColorSetter);
        hisStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
        hisStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = FindResource("BigIconBottomSheet_Size") });
        resources.Add("His", hisStyle);

        var hisBadgeStyle = new Style(typeof(Image));
        hisBadgeStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = FindResource("ConnectionStatus_IndicatorBadgeSize") });
        hisBadgeStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = FindResource("ConnectionStatus_IndicatorBadgeSize") });
        hisBadgeStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(3) });
        resources.Add("HisBadge", hisBadgeStyle);

        resources.Add("NoTrueToBoolConverter", new VariableMultiValueConverter { ConditionType = MultiBindingCondition.None });

        var monoState = new VisualState { Name = "Mono" };
        monoState.Setters.Add(new Setter
        {
            Property = Grid.ColumnDefinitionsProperty,
            Value = new ColumnDefinitionCollection(new[]
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(96)),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
            }),
        });
        monoState.Setters.Add(new Setter { TargetName = nameof(RightHi), Property = Grid.ColumnProperty, Value = 2 });
        var monoStateGroup = new VisualStateGroup();
        monoStateGroup.States.Add(monoState);
        var monoVisualStateStyle = new Style(typeof(Grid));
        monoVisualStateStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = new VisualStateGroupList { monoStateGroup } });
        resources.Add("MonoVisualStateStyle", monoVisualStateStyle);

        SetBinding(OneAppBasePopupPage.IsCloseVisibleProperty,
            new Binding(nameof(ConnectivityBottomSheetViewModel.ShowOkButton), converter: new InvertedBoolConverter()));

        HiIndicators.ColumnDefinitions = new ColumnDefinitionCollection(new[]
        {
            new ColumnDefinition(GridLength.Star),
            new ColumnDefinition(new GridLength(96)),
            new ColumnDefinition(new GridLength(40)),
            new ColumnDefinition(new GridLength(96)),
            new ColumnDefinition(GridLength.Star),
        });
        HiIndicators.RowSpacing = (double)FindResource("Spacing_m");
        HiIndicators.Style = (Style)FindResource("MonoVisualStateStyle");
        HiIndicators.RowDefinitions.Add(new RowDefinition { Height = (double)FindResource("BigIconBottomSheet_Size") });
        HiIndicators.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        HiIndicators.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var centerSpinner = new LoadingSpinner { Style = (Style)FindResource("ConnectionStatusSpinnerStyle") };
        Grid.SetRow(centerSpinner, 0);
        Grid.SetColumn(centerSpinner, 2);
        centerSpinner.SetBinding(LoadingSpinner.IsRunningProperty, new Binding(nameof(ConnectivityBottomSheetViewModel.ShowCenterSpinner)));
        HiIndicators.Children.Add(centerSpinner);

        Grid.SetRow(LeftHi, 0);
        Grid.SetColumn(LeftHi, 1);
        LeftHi.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ConnectivityBottomSheetViewModel.IsBinaural)));
        AddHearingAidIndicators(
            LeftHi,
            "illustration_hearing_aid_left_SVG",
            new Thickness(6, 0, 0, 0),
            LayoutOptions.Start,
            nameof(ConnectivityBottomSheetViewModel.ShowLeftSpinner),
            nameof(ConnectivityBottomSheetViewModel.LeftConnected),
            nameScope);
        HiIndicators.Children.Add(LeftHi);

        Grid.SetRow(RightHi, 0);
        Grid.SetColumn(RightHi, 3);
        RightHi.Style = (Style)FindResource("MonoVisualStateStyle");
        AddHearingAidIndicators(
            RightHi,
            "illustration_hearing_aid_right_SVG",
            new Thickness(0, 0, 6, 0),
            LayoutOptions.End,
            nameof(ConnectivityBottomSheetViewModel.ShowRightSpinner),
            nameof(ConnectivityBottomSheetViewModel.RightConnected),
            nameScope);
        HiIndicators.Children.Add(RightHi);

        var textGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(new[]
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
            }),
            RowSpacing = (double)FindResource("Spacing_s"),
        };
        Grid.SetRow(textGrid, 1);
        Grid.SetColumn(textGrid, 0);
        Grid.SetColumnSpan(textGrid, 5);

        var titleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("Text_SubTitle"),
        };
        Grid.SetRow(titleLabel, 0);
        titleLabel.SetBinding(Label.TextProperty,
            new Binding(nameof(ConnectivityBottomSheetViewModel.CurrentState), converter: new ConnectivityPopupTitleConverter()));
        textGrid.Children.Add(titleLabel);

        var captionLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = (Style)FindResource("Text_Caption"),
        };
        Grid.SetRow(captionLabel, 1);
        captionLabel.SetBinding(Label.TextProperty,
            new Binding(nameof(ConnectivityBottomSheetViewModel.CurrentState), converter: new ConnectivityPopupCaptionConverter()));
        textGrid.Children.Add(captionLabel);

        HiIndicators.Children.Add(textGrid);

        HiIndicators.Children.Add(CreateCloseButton(
            global::Syrora.OneApp.Lib.UI.Translations.Strings.Troubleshooting_Use1HearingAid_ButtonText,
            "TertiaryOneAppButtonStyle",
            nameof(ConnectivityBottomSheetViewModel.ShowUseSingleHearingAidButton)));
        HiIndicators.Children.Add(CreateCloseButton(
            global::Syrora.OneApp.Lib.UI.Translations.Strings.Common_Ok,
            "PrimaryOneAppButtonStyle",
            nameof(ConnectivityBottomSheetViewModel.ShowOkButton)));

        SetValue(OneAppBasePopupPage.EmbeddedContentProperty, HiIndicators);
    }

    private void AddHearingAidIndicators(
        Grid hearingAid,
        string illustrationKey,
        Thickness illustrationMargin,
        LayoutOptions badgeHorizontalOptions,
        string spinnerPath,
        string connectedPath,
        INameScope nameScope)
    {
        var illustration = new TintedImage();
        illustration.SetBinding(Image.SourceProperty, ProvideBinding(
            new DarkAppThemeBindingExtension { ResourceId = (string)FindResource(illustrationKey) },
            illustration, Image.SourceProperty, nameScope));
        illustration.SetValue(Image.AspectProperty, Aspect.AspectFit);
        illustration.Margin = illustrationMargin;
        illustration.Style = (Style)FindResource("His");
        illustration.SetBinding(VisualElement.IsVisibleProperty, CreateNoSpinnerBinding(spinnerPath));
        hearingAid.Children.Add(illustration);

        var badge = new Image();
        badge.SetBinding(Image.SourceProperty, ProvideBinding(
            new DarkAppThemeBindingExtension { ResourceId = (string)FindResource("indicator_badge_circural_big_error_SVG") },
            badge, Image.SourceProperty, nameScope));
        badge.HorizontalOptions = badgeHorizontalOptions;
        badge.VerticalOptions = LayoutOptions.Start;
        badge.Style = (Style)FindResource("HisBadge");
        badge.SetBinding(VisualElement.IsVisibleProperty, CreateNoSpinnerBinding(spinnerPath));

        var connectedSetter = new Setter { Property = Image.SourceProperty };
        connectedSetter.Value = ProvideBinding(
            new DarkAppThemeBindingExtension { ResourceId = (string)FindResource("indicator_badge_circural_big_success_SVG") },
            connectedSetter, SetterValueProperty, nameScope);
        var connectedTrigger = new DataTrigger(typeof(Image))
        {
            Binding = new Binding(connectedPath),
            Value = "True",
        };
        connectedTrigger.Setters.Add(connectedSetter);
        badge.Triggers.Add(connectedTrigger);
        hearingAid.Children.Add(badge);

        var spinner = new LoadingSpinner { Style = (Style)FindResource("ConnectionStatusSpinnerStyle") };
        spinner.SetBinding(LoadingSpinner.IsRunningProperty, new Binding(spinnerPath));
        hearingAid.Children.Add(spinner);
    }

    private MultiBinding CreateNoSpinnerBinding(string spinnerPath) => new MultiBinding
    {
        Converter = (IMultiValueConverter)FindResource("NoTrueToBoolConverter"),
        Bindings =
        {
            new Binding(spinnerPath),
            new Binding(nameof(ConnectivityBottomSheetViewModel.ShowCenterSpinner)),
        },
    };

    private OneAppButton CreateCloseButton(string text, string styleKey, string visiblePath)
    {
        var button = new OneAppButton
        {
            Margin = new Thickness(0, 0, 0, 0),
            Style = (Style)FindResource(styleKey),
        };
        Grid.SetRow(button, 2);
        Grid.SetColumn(button, 0);
        Grid.SetColumnSpan(button, 5);
        button.SetValue(OneAppButton.TextProperty, text);
        button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
        button.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(ConnectivityBottomSheetViewModel.CloseFlowCommand)));
        return button;
    }

    private object FindResource(string key) =>
        Resources.TryGetValue(key, out var value) ? value : Application.Current!.Resources[key];

    private static BindingBase ProvideBinding(IMarkupExtension<BindingBase> extension, object targetObject, object targetProperty, INameScope nameScope)
    {
        var serviceProvider = new XamlServiceProvider();
        serviceProvider.Add(typeof(IProvideValueTarget),
            new SimpleValueTargetProvider(new[] { targetObject }, targetProperty, new[] { nameScope }, false));
        return extension.ProvideValue(serviceProvider);
    }
}
