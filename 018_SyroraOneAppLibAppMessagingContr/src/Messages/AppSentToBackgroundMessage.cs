/*
 * Message carrying only the AppSentToBackground id, so all instances compare equal to each other.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class AppSentToBackgroundMessage: AppMessage
{
    public override AppMessageId Id => AppMessageId.AppSentToBackground;

    protected override IEnumerable<object?> EqualityComponents => DefaultEqualityComponents;
}
