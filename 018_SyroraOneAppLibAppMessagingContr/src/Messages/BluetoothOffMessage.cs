/*
 * Message carrying only the BluetoothOff id; since equality uses just that id, any two instances
 * are equal.
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class BluetoothOffMessage : AppMessage
{
    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.BluetoothOff;

    /// <inherit-doc/>
    protected override IEnumerable<object?> EqualityComponents => DefaultEqualityComponents;
}
