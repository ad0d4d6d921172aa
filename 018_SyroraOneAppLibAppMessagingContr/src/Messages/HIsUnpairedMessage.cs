/*
 * Message with only the HIsUnpaired id and no left or right flags, so every instance equals every
 * other.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class HIsUnpairedMessage : AppMessage
{
    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.HIsUnpaired;

    /// <inherit-doc/>
    protected override IEnumerable<object?> EqualityComponents => DefaultEqualityComponents;
}
