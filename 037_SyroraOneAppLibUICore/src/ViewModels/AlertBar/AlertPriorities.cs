using System.Collections;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;

/// <summary>
/// Priority list for ALERT BAR messages (<see cref="AppMessageId"/>)
/// The first messages have a higher priority than the latter ones
/// Reorder messages according to the individual ALERT BAR use case
/// </summary>
public sealed partial class AlertPriorities : IReadOnlyList<AppMessageId>
{
    /// <summary>
    /// Index 0 has the highest priority. Ids absent from this list never reach the alert bar.
    /// </summary>
    private readonly IReadOnlyList<AppMessageId> _alertPriorities;

    public AlertPriorities(IReadOnlyList<AppMessageId> alertPriorities)
    {
        _alertPriorities = alertPriorities;
    }

    public IEnumerator<AppMessageId> GetEnumerator()
    {
        return _alertPriorities.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _alertPriorities.GetEnumerator();
    }

    public int Count => _alertPriorities.Count;

    public AppMessageId this[int index] => _alertPriorities[index];
}
