using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;


/// <summary>
///   There is the possibility to create custom app message filters for the Alert Bar
///   App message filter functions require an <see cref="AppMessage"/> and <see cref="IEnumerable{AppMessage}"/> parameters
///   and return a boolean
/// </summary>
public sealed class AppMessageFilter
{
    /// <summary>
    /// Returns true to keep the message; the second argument is all currently active messages.
    /// </summary>
    private readonly Func<AppMessage, IEnumerable<AppMessage>, bool> _filter;

    public AppMessageFilter(Func<AppMessage, IEnumerable<AppMessage>, bool> filter)
    {
        _filter = filter;
    }

    public bool Filter(AppMessage messageToFilter, IEnumerable<AppMessage> allMessages)
    {
        return _filter(messageToFilter, allMessages);
    }

    /// <summary>
    /// Passes an empty list, so filters that depend on other messages see none.
    /// </summary>
    public bool Filter(AppMessage messageToFilter)
    {
        return _filter(messageToFilter, Enumerable.Empty<AppMessage>());
    }
}
