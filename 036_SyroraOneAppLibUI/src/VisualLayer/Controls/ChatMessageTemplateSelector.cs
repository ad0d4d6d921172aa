/*
 * Picks one of four chat templates for each CollectionView item, by message direction and by
 * whether the message starts a run of that direction. OnSelectTemplate finds the item's
 * predecessor and passes the run-start flag to GetTemplateForChatMessage.
 */
using System;
using System.Linq;
using DynamicData.Binding;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed class ChatMessageTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Each template is built once per selector, and the same instance is returned for every
    /// matching item.
    /// </summary>
    private readonly DataTemplate _incomingMessageTemplate = new ChatIncomingMessageTemplate();
    private readonly DataTemplate _outgoingMessageTemplate = new ChatOutgoingMessageTemplate();
    private readonly DataTemplate _incomingFirstMessageTemplate = new ChatFirstIncomingMessageTemplate();
    private readonly DataTemplate _outgoingFirstMessageTemplate = new ChatFirstOutgoingMessageTemplate();

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        ChatMessageType? previousChatMessageType = null;
        ChatMessage chatModel = (ChatMessage)item;

        // Only a CollectionView fed by an IObservableCollection of ChatMessage yields a
        // predecessor; otherwise every message counts as first.
        if (container is CollectionView collectionView && 
            collectionView.ItemsSource is IObservableCollection<ChatMessage> sourceList)
        {
            // For the first item, or one not found, IndexOf gives 0 or -1, so the index is -1 or
            // -2 and the result is null. For example, with Incoming, Incoming, Outgoing, item 1
            // gets the plain incoming template and item 2 the first-outgoing one.
            ChatMessage previousChatModel = sourceList
                .ElementAtOrDefault(sourceList.IndexOf(chatModel) - 1);

            if (previousChatModel is not null)
            {
                previousChatMessageType = previousChatModel.Type;
            }
        }

        bool isFirstOfType = previousChatMessageType == null || previousChatMessageType.Value != chatModel.Type;

        return GetTemplateForChatMessage(chatModel, isFirstOfType);
    }

    private DataTemplate GetTemplateForChatMessage(ChatMessage chatModel, bool isFirstOfType)
    {
        // Any type other than Incoming or Outgoing throws.
        return chatModel.Type switch
        {
            ChatMessageType.Incoming => isFirstOfType ? _incomingFirstMessageTemplate : _incomingMessageTemplate,
            ChatMessageType.Outgoing => isFirstOfType ? _outgoingFirstMessageTemplate : _outgoingMessageTemplate,
            _ => throw new ArgumentOutOfRangeException(nameof(chatModel), chatModel.Type, "Not supported type of a message")
        };
    }
}
