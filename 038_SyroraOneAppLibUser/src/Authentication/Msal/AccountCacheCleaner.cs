/*
 * On the first launch after installation, removes the cached MSAL tokens of every account returned
 * by the provider; on any other launch Start returns at once. Start wraps the lookup and removal
 * in Observable.FromAsync and subscribes, so the work runs after Start returns. The subscription
 * is kept for Dispose to end, and Order schedules this service after storage item migration.
 */
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Storage.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Microsoft.Identity.Client;

namespace Syrora.OneApp.Lib.User.Authentication.Msal;

internal sealed class AccountCacheCleaner : IAppStartService, IDisposable
{
    private readonly IVersionTrackingWrapper _versionTrackingWrapper;
    private readonly IPublicClientApplicationProvider _publicClientApplicationProvider;
    
    /// <summary>
    /// Stays null when Start returns early, hence the null-conditional call in Dispose.
    /// </summary>
    private IDisposable _disposable;

    public AccountCacheCleaner(IVersionTrackingWrapper versionTrackingWrapper, IPublicClientApplicationProvider publicClientApplicationProvider)
    {
        _versionTrackingWrapper = versionTrackingWrapper;
        _publicClientApplicationProvider = publicClientApplicationProvider;
    }

    public InitializationOrder Order => InitializationOrder.AfterStorageItemMigration;

    public void Start()
    {
       if (!_versionTrackingWrapper.IsFirstEverLaunch)
        {
            return;
        }

        _disposable = Observable.FromAsync(async () =>
                {
                    // A null Value skips ToList and leaves accounts null, so no removal is
                    // attempted.
                    List<IAccount> accounts = (await _publicClientApplicationProvider.GetAccountsAsync()).Value?.ToList();

                    if (accounts is not null)
                    {
                        // Each account is passed in turn to RemoveTokensFromCacheAsync through the
                        // ForEachAsync extension.
                        await accounts.ForEachAsync(_publicClientApplicationProvider.RemoveTokensFromCacheAsync);
                    }
                }).Subscribe();
    }

    public void Dispose()
    {
        _disposable?.Dispose();
        GC.SuppressFinalize(this);
    }
}
