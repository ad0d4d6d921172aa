using System;
using System.Threading;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// An action that can be cancelled through the token it is given when it runs.
/// </summary>
public class CancellableAction
{
    private readonly Action<CancellationToken> action;

    public CancellableAction(Action<CancellationToken> action)
    {
        this.action = action ?? throw new ArgumentNullException(nameof(action));
    }

    public void Execute(CancellationToken cancellationToken)
    {
        action(cancellationToken);
    }
}
