/*
 * Builds the solutions-group page in code rather than markup. It shows a warning notice only when
 * the notice-text converter yields non-empty text, then a title and the most likely solution
 * numbered 1. The second solution and its lead-in label hide when SecondMostLikelySolution is
 * null. An expander lists the other solutions and hides when there are none. Its header text
 * follows MoreOptionsExpanded: false shows the "show" string and true the "hide" string. Every
 * converter lookup reads Resources, so InitializeComponent must assign Resources before
 * CreateSolutionElement or any binding runs.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Views;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Converters;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Syrora.OneApp.Module.Troubleshooting.UI.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Label = Microsoft.Maui.Controls.Label;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class TroubleshootingSolutionsGroupPage : OneAppContentPage
{
    /// <summary>
    /// Builds the page in code; Resources is set first because the bindings below look converters
    /// up by key and a missing key throws on the indexer.
    /// </summary>
    private void InitializeComponent()
    {
        Resources = new ResourceDictionary
        {
            {
                "ExpanderTextConverter",
                new NullableBoolToObjectConverter<string>
                {
                    FalseObject = Strings.PairingFlow_Troubleshooting_ShowOtherSolutions,
                    TrueObject = Strings.PairingFlow_Troubleshooting_HideOtherSolutions
                }
            },
            { "TroubleshootingSolutionToDisplayTextConverter", new TroubleshootingSolutionToDisplayTextConverter() },
            { "TroubleshootingSolutionToAutomationIdConverter", new TroubleshootingSolutionToAutomationIdConverter() },
            { "TroubleshootingSolutionItemisationToVisibilityConverter", new TroubleshootingSolutionItemisationToVisibilityConverter() },
            {
                "NoticeVisibleConverter",
                new MultiConverter
                {
                    new TroubleshootingSolutionsGroupToNoticeTextConverter(),
                    new IsStringNotNullOrEmptyConverter()
                }
            }
        };

        SetBinding(TitleProperty, new Binding("IssueDescription", converter: new TroubleshootingSolutionsGroupToIssuePageTitleConverter()));

        var layout = new OneAppVerticalLayout();

        var warningNotice = new Notice
        {
            AutomationId = "Troubleshooting_TroubleshootingSolutionsGroupPage_Warning_Notice",
            Margin = (Thickness)FindStaticResource("Bottom_Spacing_m")
        };
        warningNotice.SetBinding(Notice.TextProperty, new Binding("IssueDescription", converter: new TroubleshootingSolutionsGroupToNoticeTextConverter()));
        warningNotice.SetBinding(VisualElement.IsVisibleProperty, new Binding("IssueDescription", converter: (IValueConverter)Resources["NoticeVisibleConverter"]));
        var warningIcon = new DarkAppThemeBindingExtension { ResourceId = (string)FindStaticResource("icon_warning_SVG") };
        var warningIconTarget = new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
        warningIconTarget.Add(typeof(IProvideValueTarget), new Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] { warningNotice }, Notice.IconSourceProperty, null, false));
        warningNotice.SetBinding(Notice.IconSourceProperty, ((IMarkupExtension<BindingBase>)warningIcon).ProvideValue(warningIconTarget));
        warningNotice.SetValue(Notice.NoticeStateProperty, NoticeState.Warning);
        layout.Children.Add(warningNotice);

        var title = new OneAppTitle
        {
            AutomationId = "Troubleshooting_TroubleshootingSolutionsGroupPage_Title",
            Margin = (Thickness)FindStaticResource("Bottom_Spacing_s"),
            VerticalOptions = LayoutOptions.Start
        };
        title.SetValue(OneAppTitle.TextProperty, Strings.PairingFlow_Troubleshooting_MostLikelySolutionsTitle);
        title.SetValue(OneAppTitle.TitleStyleProperty, FindStaticResource("Text_Title"));
        layout.Children.Add(title);

        layout.Children.Add(CreateSolutionElement(
            "Troubleshooting_TroubleshootingSolutionsGroupPage_FirstMostLikelySolution_ArrowListElement",
            "MostLikelySolution",
            "1"));

        var ifThatDoesntHelpLabel = new Label
        {
            Margin = new Thickness(0, 4, 0, 8),
            VerticalOptions = LayoutOptions.Start,
            Text = Strings.PairingFlow_Troubleshooting_IfThatDoesntHelp,
            Style = (Style)FindStaticResource("Text_Label")
        };
        ifThatDoesntHelpLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SecondMostLikelySolution", converter: new IsNotNullConverter()));
        layout.Children.Add(ifThatDoesntHelpLabel);

        var secondSolution = CreateSolutionElement(
            "Troubleshooting_TroubleshootingSolutionsGroupPage_SecondMostLikelySolution_ArrowListElement",
            "SecondMostLikelySolution",
            "2");
        secondSolution.SetBinding(VisualElement.IsVisibleProperty, new Binding("SecondMostLikelySolution", converter: new IsNotNullConverter()));
        layout.Children.Add(secondSolution);

        var ifSolutionsAboveDontHelpLabel = new Label
        {
            Margin = new Thickness(0, 5, 0, 8),
            VerticalOptions = LayoutOptions.Start,
            Text = Strings.PairingFlow_Troubleshooting_IfSolutionsAboveDontHelp,
            Style = (Style)FindStaticResource("Text_Label")
        };
        ifSolutionsAboveDontHelpLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Solutions.OtherSolutions", converter: new HasAnyTroubleshootingSolutionConverter()));
        layout.Children.Add(ifSolutionsAboveDontHelpLabel);

        var otherSolutionsHeader = new Label
        {
            AutomationId = "Troubleshooting_TroubleshootingSolutionsGroupPage_OtherSolutions_Label",
            Padding = new Thickness(0, 12, 0, 12),
            Style = (Style)FindStaticResource("Text_Action_Label")
        };
        otherSolutionsHeader.SetBinding(Label.TextProperty, new Binding("MoreOptionsExpanded", converter: (IValueConverter)Resources["ExpanderTextConverter"]));

        var otherSolutionsLayout = new VerticalStackLayout();
        otherSolutionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Solutions.OtherSolutions"));
        BindableLayout.SetItemTemplate(otherSolutionsLayout, new DataTemplate(CreateOtherSolutionItem));

        var otherSolutionsExpander = new Expander
        {
            Header = otherSolutionsHeader,
            Content = otherSolutionsLayout
        };
        otherSolutionsExpander.SetBinding(VisualElement.IsVisibleProperty, new Binding("Solutions.OtherSolutions", converter: new HasAnyTroubleshootingSolutionConverter()));
        otherSolutionsExpander.SetBinding(Expander.IsExpandedProperty, new Binding("MoreOptionsExpanded"));
        layout.Children.Add(otherSolutionsExpander);

        SetValue(OneAppContentPage.EmbeddedContentProperty, layout);
    }

    /// <summary>
    /// solutionPath must name a view-model property exposing Command and Solution, since bindings
    /// are built from it as text and a wrong name fails silently.
    /// </summary>
    private ArrowListElement CreateSolutionElement(string automationId, string solutionPath, string orderNumber)
    {
        var element = new ArrowListElement { AutomationId = automationId };
        // With solutionPath "MostLikelySolution" this becomes the path
        // "MostLikelySolution.Command" on the page's binding context.
        element.SetBinding(ListElement.CommandProperty, new Binding($"{solutionPath}.Command"));
        // The same Solution value drives two bindings: whether the rules block shows (this one)
        // and the title text (next).
        element.SetBinding(
            ListElement.BottomViewVisibilityProperty,
            new Binding($"{solutionPath}.Solution", converter: (IValueConverter)Resources["TroubleshootingSolutionItemisationToVisibilityConverter"]));
        element.SetBinding(
            ListElement.TitleTextProperty,
            new Binding($"{solutionPath}.Solution", converter: (IValueConverter)Resources["TroubleshootingSolutionToDisplayTextConverter"]));

        // The number is passed as a string, "1" or "2", and is not bound, so it never changes
        // after build.
        var number = new NumberInFilledCircle();
        number.SetValue(NumberInFilledCircle.OrderNumberProperty, orderNumber);
        element.SetValue(ListElement.LeftContentProperty, number);
        // Each call builds its own rules layout, because one view cannot sit under two parents.
        element.SetValue(ListElement.BottomContentProperty, CreateRulesLayout());
        return element;
    }

    private static VerticalStackLayout CreateRulesLayout()
    {
        var rules = new VerticalStackLayout { Margin = new Thickness(0, 8, 0, 8) };
        // Always three bullets in this fixed order, and their text is set once at build time, not
        // bound.
        foreach (var text in new[]
                 {
                     Strings.Troubleshooting_TroubleshootingSolutionGroup_3Rules1,
                     Strings.Troubleshooting_TroubleshootingSolutionGroup_3Rules2,
                     Strings.Troubleshooting_TroubleshootingSolutionGroup_3Rules3
                 })
        {
            var bullet = new BulletBody();
            bullet.SetValue(BulletBody.TextProperty, text);
            rules.Children.Add(bullet);
        }

        return rules;
    }

    /// <summary>
    /// Looks in the page's own resources first, then the application's; returns null when neither
    /// has the key, so the casts at callers then fail for value types like Thickness.
    /// </summary>
    private object FindStaticResource(string key)
    {
        // Page resources win, so a page key shadows an application key of the same name.
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // Comparing with true is needed because the null-conditional makes the lookup bool?; a
        // missing Application.Current also yields null.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}
