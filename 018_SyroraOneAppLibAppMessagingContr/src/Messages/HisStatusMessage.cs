/*
 * Base for messages with nullable Left and Right flags; equality needs matching Id, Left and
 * Right, so (true, null) differs from (true, false).
 */
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public abstract class HisStatusMessage : AppMessage
{
    protected HisStatusMessage(bool? left, bool? right)
    {
        Left = left;
        Right = right;
    }

    public bool? Left { get; }
    public bool? Right { get; }

    protected override IEnumerable<object?> EqualityComponents => [Id, Left, Right];
}
