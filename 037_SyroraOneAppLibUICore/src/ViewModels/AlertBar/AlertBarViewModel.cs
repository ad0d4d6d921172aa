/*
 * Picks the single message the alert bar should show from an observable list of active messages.
 * On every list change, all current messages are run through their per-id filters, and the
 * survivor whose id comes earliest in the priority list becomes PriorityAlert. While the
 * suspension stream reports true, the inner source is swapped for an empty one, so no updates
 * arrive and PriorityAlert keeps its last value. AlertInteraction runs the interaction registered
 * for the alert shown at the moment it executes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Utils;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;

public sealed class AlertBarViewModel : OneAppViewModel, IAlertBarViewModel
{
    private readonly IAppLogger _logger;
    private readonly IDictionary<AppMessageId, AppMessageFilter> _messageFilters;
    private readonly AlertPriorities _alertPriorities;
    private readonly string _logContext;

    public AlertBarViewModel(
        IAppLogger logger,
        IObservableList<AppMessage> activeMessages,
        IReadOnlyDictionary<AppMessageId, Func<Task>> interactions,
        IDictionary<AppMessageId, AppMessageFilter> messageFilters,
        AlertPriorities priorities,
        IObservable<bool> suspensionStream,
        string logContext
    )
    {
        _logger = logger;
        _messageFilters = messageFilters;
        _alertPriorities = priorities;
        _logContext = logContext;
        
        // The change-set contents are ignored; each notification triggers a full re-evaluation of
        // the Items snapshot, and DistinctUntilChanged drops results that repeat the previous
        // winner.
        var messageSource = activeMessages
            .Connect()
            .Select(_ => activeMessages.Items.Where(m => FilterMessageIfNeeded(m, activeMessages.Items)))
            .Select(GetMostImportantMessage)
            .DistinctUntilChanged();

        // Switch unsubscribes from the message source on each suspension change. The second
        // DistinctUntilChanged keeps a resume that yields the same alert from being logged and set
        // again.
        suspensionStream
            .Select(suspended => suspended
                ? Observable.Empty<AppMessage?>()
                : messageSource
            )
            .Switch()
            .DistinctUntilChanged()
            .Do(LogMessageChanged)
            .ToPropertyEx(this, vm => vm.PriorityAlert)
            .DisposeWith(Subscriptions);

        AlertInteraction = ReactiveCommand
            .CreateFromTask(() => ExecuteCurrentAlertInteraction(interactions))
            .WithExecutionBlocker(this);
    }

    [ObservableAsProperty] public AppMessage? PriorityAlert { get; private set; }
    public ICommand AlertInteraction { get; }

    /// <summary>
    /// Priorities form the outer side of the Join, so results come out in priority order. For
    /// priorities [B, A] and messages [A, B], B is returned. Messages whose id is not in the list
    /// never appear.
    /// </summary>
    private AppMessage? GetMostImportantMessage(IEnumerable<AppMessage> allMessages)
    {
        // Returns the message that has the highest priority or null if none are visible at the moment
        return _alertPriorities
            .Join(
                allMessages,
                p => p,
                m => m.Id,
                (p, m) => m
            )
            .FirstOrDefault();
    }

    private Task ExecuteCurrentAlertInteraction(IReadOnlyDictionary<AppMessageId, Func<Task>> alertInteractions)
    {
        // With no current alert, or no interaction for its id, the command completes without doing
        // anything.
        return PriorityAlert != null && alertInteractions.TryGetValue(PriorityAlert.Id, out var interaction)
            ? interaction()
            : Task.CompletedTask;
    }

    /// <summary>
    /// True keeps the message; ids without a filter are always kept. Filtered ids are logged on
    /// every list change.
    /// </summary>
    private bool FilterMessageIfNeeded(AppMessage message, IEnumerable<AppMessage> messages)
    {
        if (!_messageFilters.TryGetValue(message.Id, out var filter))
        {
            return true;
        }

        var filtered = filter.Filter(message, messages);
        LogMessage($"Message with id {message.Id} was filtered [{filtered}]");
        return filtered;
    }

    private void LogMessageChanged(AppMessage? message)
    {
        LogMessage(message == null
            ? "Alert bar message was dismissed"
            : $"New message on alert bar: {message.Id}");
    }

    private void LogMessage(string message)
    {
        _logger.Debug("[{logContext}] {message}", new object[] { _logContext, message });
    }
}
