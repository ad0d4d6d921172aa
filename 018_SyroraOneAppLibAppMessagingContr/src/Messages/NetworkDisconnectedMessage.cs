/*
 * Message with only the NetworkDisconnected id, so all instances compare equal and share one hash.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class NetworkDisconnectedMessage : AppMessage
{
    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.NetworkDisconnected;

    protected override IEnumerable<object?> EqualityComponents => DefaultEqualityComponents;
}
