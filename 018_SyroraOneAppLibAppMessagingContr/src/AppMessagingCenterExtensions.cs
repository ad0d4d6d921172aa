/*
 * Query helpers over the messaging center's current message list: they test for a message by one
 * id or by any of several ids, and fetch the first message of a given type or id. Each call reads
 * AllMessages.Items as it stands at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts;

public static class AppMessagingCenterExtensions
{
    public static bool HasMessageWithId(this IAppMessagingCenter messagingCenter, AppMessageId id)
    {
        return messagingCenter.AllMessages.Items.ContainsId(id);
    }

    public static bool HasMessageWithAnyId(this IAppMessagingCenter messagingCenter, params AppMessageId[] ids)
    {
        // Returns false when no ids are passed.
        return messagingCenter.AllMessages.Items.Any(m => ids.Contains(m.Id));
    }

    public static T? GetMessage<T>(this IAppMessagingCenter messagingCenter)
        where T : AppMessage
    {
        return messagingCenter.AllMessages.Items.FirstOrDefault(m => m is T) as T;
    }

    public static bool ContainsId(this IEnumerable<AppMessage> messages, AppMessageId id)
    {
        return messages.Any(m => m.Id == id);
    }

    public static HisStatusMessage? GetHiStatusMessageById(
        this IEnumerable<AppMessage> messages,
        AppMessageId id
    )
    {
        // Only the first message with this id is checked; if it is not a HisStatusMessage, the
        // result is null.
        var message = messages.FirstOrDefault(m => m.Id == id) as HisStatusMessage;

        if (message is null)
        {
            return null;
        }

        return message;
    }
}
