using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.AppMessages;

public abstract partial class ConnectionStatusMessageSource<TMessage, TConnectionStatus>
{
    /// <summary>
    /// Null when the side has no status (no instrument there); otherwise whether the side's status
    /// is the one this message reports.
    /// </summary>
    private bool? GetMessageStatus(ConnectionStatus status) =>
        status is null ? null : status is TConnectionStatus typed && StatusPredicate(typed);
}
