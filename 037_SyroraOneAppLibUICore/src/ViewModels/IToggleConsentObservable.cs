/*
 * Contract for one consent toggle: display text, key, observed state and enabled flag, plus async
 * grant, withdraw and refresh flows.
 */
namespace Syrora.OneApp.Lib.UI.Core.ViewModels;

public interface IToggleConsentObservable : IDisposable
{
    string Title { get; }
    string? Description { get; }
    Guid Key { get; }
    IObservable<ConsentObservedState> ConsentState { get; }
    IObservable<bool> IsEnabled { get; }

    Task StartGrantFlowAsync();

    Task StartWithdrawFlowAsync();

    Task CheckAndRefreshAsync();
}

public enum ConsentObservedState
{
    NotSet,
    Granted,
    NotGranted,
    Unknown
}
