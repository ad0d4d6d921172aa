/*
 * Collects alert bar settings through fluent With methods and turns them into an AlertBarViewModel
 * over the messaging center's AllMessages. Defaults are a stream that is never suspended,
 * AlertPriorities.Default and no filters. Build passes the builder's own filter and interaction
 * dictionaries rather than copies, so later With calls on the same builder also affect view models
 * already built.
 */
using System.IO;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;

public sealed class AlertBarViewModelBuilder : IAlertBarViewModelBuilder
{
    private readonly Dictionary<AppMessageId, AppMessageFilter> _messageFilters = new();
    private readonly IAppLogger<AlertBarViewModelBuilder> _logger;
    private readonly IAppMessagingCenter _messagingCenter;
    private readonly Dictionary<AppMessageId, Func<Task>> _interactions;

    /// <summary>
    /// Emits false once and completes, so the view model follows messages from the start and is
    /// never suspended.
    /// </summary>
    private IObservable<bool> _suspensionStream = Observable.Return(false);
    private AlertPriorities _priorities = AlertPriorities.Default;

    public AlertBarViewModelBuilder(
        IAppLogger<AlertBarViewModelBuilder> logger,
        IAppMessagingCenter messagingCenter,
        IEnumerable<IAlertBarInteractionSource> multiInteractionSources
    )
    {
        _logger = logger;
        _messagingCenter = messagingCenter;
        // ToDictionary throws if two interaction sources supply the same message id.
        _interactions = multiInteractionSources
            .SelectMany(s => s.Interactions)
            .ToDictionary(interaction => interaction.Key, interaction => interaction.Value);
    }

    public IAlertBarViewModelBuilder WithCustomPriorities(AlertPriorities priorities)
    {
        _priorities = priorities;
        return this;
    }

    public IAlertBarViewModelBuilder WithMessageFilter(AppMessageId messageId, AppMessageFilter appMessageFilter)
    {
        // Dictionary.Add throws on a second filter for the same id, whereas WithCustomInteraction
        // overwrites an existing entry, including one from an interaction source.
        _messageFilters.Add(messageId, appMessageFilter);
        return this;
    }

    public IAlertBarViewModelBuilder WithCustomInteraction(AppMessageId messageId, Func<Task> customInteraction)
    {
        _interactions[messageId] = customInteraction;
        return this;
    }

    public IAlertBarViewModelBuilder WithSuspensionStream(IObservable<bool> suspensionStream)
    {
        _suspensionStream = suspensionStream;
        return this;
    }

    public IAlertBarViewModel Build([CallerFilePath] string callerContext = "")
    {
        // The compiler fills in the calling source file's path, and its bare file name becomes the
        // log context; for example, a call from HomeViewModel.cs logs with the context
        // "HomeViewModel".
        var context = Path.GetFileNameWithoutExtension(callerContext);
        return new AlertBarViewModel(
            _logger,
            _messagingCenter.AllMessages,
            _interactions,
            _messageFilters,
            _priorities,
            _suspensionStream,
            context);
    }
}
