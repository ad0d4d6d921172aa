using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Maui.Controls;
using ReactiveUI;
using Locator = Splat.Locator;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

// What the page's constructor (HearingAidsTapControlView.2.xaml.cs) uses besides its XAML: the typed view model,
// the bindings' lifetime, the text bindings with their accessibility setters and the logger.
public sealed partial class HearingAidsTapControlView : OneAppContentPage
{
    private readonly CompositeDisposable viewSubscriptions = new();

    private readonly ILogger? _logger = (Locator.Current.GetService(typeof(ILoggerFactory)) as ILoggerFactory)?.CreateLogger<HearingAidsTapControlView>();

    private new HearingAidsTapControlViewModel? ViewModel => (HearingAidsTapControlViewModel?)base.ViewModel;

    /// <summary>
    /// Shows the view model's text in the view's text property; each setter then gets the element and the text
    /// (accessibility label, semantics).
    /// </summary>
    private IDisposable BindText(
        HearingAidsTapControlViewModel? viewModel,
        Expression<Func<HearingAidsTapControlViewModel, string?>> vmProperty,
        Expression<Func<HearingAidsTapControlView, string?>> viewProperty,
        params Action<BindableObject, string?>[] setters)
    {
        var binding = this.OneWayBind(viewModel, vmProperty, viewProperty);
        if (viewModel == null || setters.Length == 0 || viewProperty.Body is not MemberExpression { Expression: { } owner })
        {
            return binding;
        }

        var element = Expression.Lambda<Func<HearingAidsTapControlView, BindableObject>>(
            Expression.Convert(owner, typeof(BindableObject)), viewProperty.Parameters).Compile()(this);
        var afterSet = viewModel.WhenAnyValue(vmProperty).Subscribe(text =>
        {
            foreach (var setter in setters)
            {
                setter(element, text);
            }
        });

        return new CompositeDisposable(binding, afterSet);
    }

    /// <summary>The element's screen-reader label is the text; the text id names it for automation.</summary>
    private static Action<BindableObject, string?> SetAccessibiltyLabelHint(
        ILogger? logger,
        HearingAidsTapControlViewModel? viewModel,
        string textId) =>
        (element, text) =>
        {
            if (string.IsNullOrEmpty(text))
            {
                logger?.LogDebug("No text for {TextId} on {ViewModel}", textId, viewModel?.GetType().Name);
            }

            if (element is Element named)
            {
                named.AutomationId = textId;
            }

            SemanticProperties.SetDescription(element, text);
        };

    private static void SetSemanticPropertiesHeading(BindableObject element, string? text) =>
        SemanticProperties.SetHeadingLevel(element, SemanticHeadingLevel.Level1);

    private static void SetSemanticPropertiesDescriptionCommented(BindableObject element, string? text) =>
        SemanticProperties.SetHint(element, text);

    /// <summary>The text ids of the tap control screen's elements.</summary>
    private static class TextIds
    {
        public static class TapControlsScreen
        {
            public const string HearingAidsDoubleTap = "HearingAids_TapControl_TapTwice";
        }
    }
}
