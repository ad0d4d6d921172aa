/*
 * Keeps one observable list of current app messages, fed by the injected message sources. Start
 * merges all the sources into one stream. Each source drops consecutive repeats and tags its items
 * with its message type. A message adds or replaces the entry with the same Id, and a null removes
 * the entry of that source's type. Nothing flows before Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using DynamicData;

namespace Syrora.OneApp.Lib.AppMessaging;

/// <summary>
/// Implementation of <see cref="IAppMessagingCenter"/>
/// </summary>
public sealed class AppMessagingCenter : IAppMessagingCenter, IAppStartService, IDisposable
{
    private readonly IAppLogger<AppMessagingCenter> _logger;
    /// <summary>
    /// Backs AllMessages; only UpdateMessages changes it, and Dispose releases it.
    /// </summary>
    private readonly SourceList<AppMessage> _messagesSource = new();
    private readonly IEnumerable<IAppMessageSource<AppMessage>> _messageSources;
    private IDisposable? _updateMessagesSubscription;

    public AppMessagingCenter(IEnumerable<IAppMessageSource<AppMessage>> messageSources,
        IAppLogger<AppMessagingCenter> logger)
    {
        _logger = logger;
        _messageSources = messageSources;
    }

    /// <summary>
    /// The subscription is kept so Dispose can end it.
    /// </summary>
    public void Start() =>
        _updateMessagesSubscription = _messageSources
            .Select(ToTypedMessage)
            .Merge()
            .Do(UpdateMessages)
            .Subscribe();

    public void Dispose()
    {
        _messagesSource.Dispose();
        _updateMessagesSubscription?.Dispose();
    }

    public IObservableList<AppMessage> AllMessages => _messagesSource;

    /// <summary>
    /// The type comes from the source, so a later null, which has no type of its own, still tells
    /// UpdateMessages which entry to remove.
    /// </summary>
    private static IObservable<TypedMessage> ToTypedMessage(IAppMessageSource<AppMessage> source) =>
        source
            .DistinctUntilChanged()
            .Select(m =>
                new TypedMessage
                {
                    AppMessage = m, MessageType = source.MessageType,
                });

    private void UpdateMessages(TypedMessage message)
    {
        var newMessage = message.AppMessage;

        if (newMessage is not null)
        {
            // SingleOrDefault throws if two entries share this Id; adding only when none matches
            // keeps one entry per Id.
            var oldMessage = _messagesSource.Items.SingleOrDefault(m => m.Id == newMessage.Id);

            if (oldMessage is not null)
            {
                _logger.Debug("Replaced to {MessageLogInfo}", GetMessageLogInfo(message));
                _messagesSource.Replace(oldMessage, newMessage);
            }
            else
            {
                _logger.Debug("Added new {MessageLogInfo}", GetMessageLogInfo(message));
                _messagesSource.Add(newMessage);
            }
        }
        else
        {
            // Matches exact runtime type, not subclasses: a source typed HisStatusMessage clears
            // only a HisStatusMessage entry.
            var oldMessage = _messagesSource.Items.SingleOrDefault(m => m.GetType() == message.MessageType);

            if (oldMessage is not null)
            {
                _messagesSource.Remove(oldMessage);
                _logger.Debug("Removed {MessageLogInfo}", GetMessageLogInfo(message));
            }
        }
    }

    private static string GetMessageLogInfo(TypedMessage message)
    {
        if (message.AppMessage is HisStatusMessage hisMessage)
        {
            return $"AppMessage {message.MessageType.Name}, Left: {hisMessage.Left}, Right: {hisMessage.Right}";
        }

        return message.MessageType.Name;
    }

    private sealed class TypedMessage
    {
        public AppMessage? AppMessage { get; init; }

        public Type MessageType { get; init; } = null!;
    }
}
