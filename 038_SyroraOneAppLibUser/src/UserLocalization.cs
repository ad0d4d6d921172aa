/*
 * Reports the user's country code, preferring the logged-in user's country over the device's.
 * Observers get a fresh value on subscription and after each completed user change.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.UserLocalization;

namespace Syrora.OneApp.Lib.User;

using System.Reactive;
using System.Reactive.Linq;

internal sealed class UserLocalization : IUserLocalizationTracker
{
    private IDeviceCountryProvider deviceCountryProvider;
    private IAuthenticationManager authenticationManager;

    public UserLocalization(IDeviceCountryProvider deviceCountryProvider,
        IAuthenticationManager authenticationManager)
    {
        this.deviceCountryProvider = deviceCountryProvider;
        this.authenticationManager = authenticationManager;
    }

    /// <summary>
    /// Falls back to the device's ISO alpha-2 code when there is no logged-in user or the user's
    /// country is null or empty.
    /// </summary>
    public async Task<string> GetUserLocalization()
    {
        var country = (await authenticationManager.GetLoggedUserAsync())?.Country;
        if (string.IsNullOrEmpty(country))
        {
            country = deviceCountryProvider.GetDeviceCountryCode().CodeIsoAlpha2;
        }

        return country;
    }

    /// <summary>
    /// StartWith gives each subscriber an immediate value. False values from UserChangeObservable
    /// are ignored, and each remaining trigger leads to a new GetUserLocalization call.
    /// </summary>
    public IDisposable Subscribe(IObserver<string?> observer) =>
        authenticationManager.UserChangeObservable
            .Where(completed => completed)
            .Select(_ => Unit.Default)
            .StartWith(Unit.Default)
            .SelectAsync(_ => GetUserLocalization())
            .Subscribe(observer);
}
