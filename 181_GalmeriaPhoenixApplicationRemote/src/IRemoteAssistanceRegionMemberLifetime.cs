using System.Diagnostics.CodeAnalysis;
using Prism.Regions;

namespace Galmeria.Phoenix.Application.RemoteAssistance;

/// <summary>
///     Defines behavior of the RemoteAssistance regions lifetime resolver in the form of latch:
///     In case the UI was open to any RA end, any region navigated there will not be
///     activated and will not receive the IsNavigationTarget = true.
///     In case the UI was closed for any RA end, any region navigated there will be
///     activated once, received the IsNavigationTarget = true, and will not be activated
///     once UI is closed and reopened again.
/// </summary>
[type: SuppressMessage(
    "Minor Code Smell",
    "S101:Types should be named in PascalCase",
    Justification = "Longer name means more clear understanding")]
public interface IRemoteAssistanceRegionMemberLifetime : IRegionMemberLifetime
{
    /// <summary>
    /// Sets the latch that decides whether regions navigated to are kept alive.
    /// </summary>
    void SetAlive(bool value);
    /// <summary>
    /// Updates the latch after the UI returns, so a reopened UI does not activate a region a second
    /// time.
    /// </summary>
    void UpdateAfterReturn();
}
