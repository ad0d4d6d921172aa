namespace Syrora.OneApp.Lib.User.Contracts.UserLocalization;

/// <summary>
/// The user's country: the one of the signed-in account, else the device's; ticks when it changes.
/// </summary>
public interface IUserLocalizationTracker : IObservable<string?>
{
    Task<string> GetUserLocalization();
}
