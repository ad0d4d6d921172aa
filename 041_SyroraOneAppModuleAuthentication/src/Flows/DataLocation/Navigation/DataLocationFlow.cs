/*
 * Drives the multi-screen data-location change, with each step chosen by the view-model type shown
 * last. Start either migrates straight to a predicted country or opens the country picker, and it
 * returns a hot observable of progress. Each screen calls GoNextAsync, which looks up the handler
 * for the current screen type and moves on. Migration pushes an in-progress page, then maps each
 * status from the data-location service to a sign-out followed by a result screen. Leaving a
 * result screen emits a ChangeDataLocationResult and completes the observable, and every page
 * shares one navigation tag.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;
using Syrora.OneApp.Module.Authentication.Core.Models;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using ReactiveUI;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation;

public class DataLocationFlow : IDataLocationFlow
{
    private readonly IAuthenticationManager _authenticationManager;
    private readonly INavigationService _navigationService;
    private readonly IDataLocationService _dataLocationService;
    private readonly INoInternetPopupFacade _noInternetPopupFacade;
    /// <summary>
    /// Maps the screen recorded in _currentViewModel to what its forward action does; a type with
    /// no entry makes the indexer throw KeyNotFoundException.
    /// </summary>
    private readonly IDictionary<Type, Func<DataLocationNavigationParameter, Task>> _goNextFactory;

    /// <summary>
    /// Recreated on every Start and null before the first one, hence the null-conditional calls
    /// when emitting results.
    /// </summary>
    private Subject<FlowProgress<ChangeDataLocationResult>>? _changeDataLocationSubject;
    private IDisposable? _changeDataLocationSubscription;
    private Type _currentViewModel = typeof(DataLocationViewModel);

    /// <summary>
    /// Every page this flow opens carries this tag, so the flow can pop or remove its pages as one
    /// group through the navigation service.
    /// </summary>
    private static readonly NavigationTag Tag = new("DataLocationFlow");

    public DataLocationFlow(
        INavigationService navigationService,
        IDataLocationService dataLocationService,
        INoInternetPopupFacade noInternetPopupFacade,
        IAuthenticationManager authenticationManager)
    {
        _navigationService = navigationService;
        _authenticationManager = authenticationManager;
        _dataLocationService = dataLocationService;
        _noInternetPopupFacade = noInternetPopupFacade;
        
        // The picker advances only when internet is available, and the confirm screen goes on to
        // migration or back. Each result screen signs in unless cancelled, except the transfer
        // screen, whose non-cancelled exit reports SomethingWentWrong.
        _goNextFactory = new Dictionary<Type, Func<DataLocationNavigationParameter, Task>>
        {
            { typeof(DataLocationViewModel), parameter => noInternetPopupFacade.RunIfInternetAvailable(() => GoNextToConfirmation(parameter)) },
            { typeof(ChangeDataLocationConfirmViewModel), GoNextToInProgressAsync },
            { typeof(ChangeDataLocationFailedViewModel), parameter => TryToSignInAfterChangeDataLocation(parameter.IsCancelled ? ChangeDataLocationResult.DontSignIn : ChangeDataLocationResult.SignInAfterChangeDataLocation) },
            { typeof(ChangeDataLocationSucceedViewModel), parameter => TryToSignInAfterChangeDataLocation(parameter.IsCancelled ? ChangeDataLocationResult.DontSignIn : ChangeDataLocationResult.SignInAfterChangeDataLocation) },
            { typeof(ChangeDataLocationNotFinishedYetViewModel), parameter => TryToSignInAfterChangeDataLocation(parameter.IsCancelled ? ChangeDataLocationResult.DontSignIn : ChangeDataLocationResult.SignInAfterChangeDataLocation) },
            { typeof(DataTransferInProgressViewModel), parameter => TryToSignInAfterChangeDataLocation(parameter.IsCancelled ? ChangeDataLocationResult.DontSignIn : ChangeDataLocationResult.SomethingWentWrong) }
        };
    }

    public IObservable<FlowProgress<ChangeDataLocationResult>> Start(CountryEntity? predictedCountry = null)
    {
        // Disposing the previous run's subscription keeps its pending start work from emitting
        // into the new subject; the old subject is dropped without being completed.
        _changeDataLocationSubscription?.Dispose();
        _changeDataLocationSubject = new Subject<FlowProgress<ChangeDataLocationResult>>();
        // Any exception in the start work is caught and routed to the error screen. FlowStarted is
        // emitted only after that work finishes, and because the subject is hot, only observers
        // already subscribed receive it.
        _changeDataLocationSubscription = Observable
            .FromAsync(async () =>
            {
                // A predicted country skips the picker and goes straight to migration.
                if (predictedCountry is not null)
                {
                    await TryToMigrateDataLocation(predictedCountry);
                    return;
                }

                var parameter = await TryToCreateDataLocationParameter();
                if (parameter is not null)
                {
                    await NavigateTo<DataLocationViewModel>(parameter);
                }
                else
                {
                    await SomethingWentWrong();
                }
            })
            .Catch((Exception _) => Observable.FromAsync(SomethingWentWrong))
            .Subscribe(_ => _changeDataLocationSubject.OnNext(new FlowStarted<ChangeDataLocationResult>()));

        return _changeDataLocationSubject.AsObservable();
    }

    public Task FinishAsync() => _navigationService.RemovePagesAsync(Tag);

    /// <summary>
    /// Dispatches on the screen last set by NavigateTo, so the same call means a different step
    /// depending on where the user is.
    /// </summary>
    public Task GoNextAsync(DataLocationNavigationParameter navigationParameter) => _goNextFactory[_currentViewModel].Invoke(navigationParameter);

    private Task GoNextToConfirmation(DataLocationNavigationParameter navigationParameter) => NavigateTo<ChangeDataLocationConfirmViewModel>(navigationParameter);

    private async Task GoNextToInProgressAsync(DataLocationNavigationParameter navigationParameter)
    {
        // Cancelling returns to the picker with the parameter and resets the current screen;
        // confirming pops the confirm page and migrates to the target country.
        if (navigationParameter.IsCancelled)
        {
            await _navigationService.GoBackAsync(navigationParameter, Tag);
            _currentViewModel = typeof(DataLocationViewModel);
        }
        else
        {
            await _navigationService.GoBackAsync(Tag);
            await TryToMigrateDataLocation(navigationParameter.TargetCountry);
        }
    }
    
    /// <summary>
    /// Pops the top tagged page and shows the transfer screen with a non-cancelled parameter, so
    /// leaving it reports SomethingWentWrong through that screen's dictionary entry.
    /// </summary>
    private async Task SomethingWentWrong()
    {
        await _navigationService.GoBackAsync(Tag);
        var navigationParameter = DataLocationNavigationParameter.CreateCancellation(false);
        await NavigateTo<DataTransferInProgressViewModel>(navigationParameter);
    }

    private async Task TryToMigrateDataLocation(CountryEntity newCountry)
    {
        // An empty country cannot be migrated to and is treated as a failure.
        if (newCountry == CountryEntity.Empty)
        {
            await SomethingWentWrong();
            return;
        }
        
        await _noInternetPopupFacade.RunIfInternetAvailable(
            async () =>
        {
            try
            {
                await StartMigrationAsync(newCountry);
            }
            catch (Exception )
            {
                // The error screen is pushed, then TryToSignInAfterChangeDataLocation pops one
                // page, emits SomethingWentWrong and completes the observable.
                await SomethingWentWrong();
                await TryToSignInAfterChangeDataLocation(ChangeDataLocationResult.SomethingWentWrong);
            }
        });
    }

    private async Task StartMigrationAsync(CountryEntity country)
    {
        // This page is pushed without NavigateTo, so _currentViewModel keeps its earlier value.
        await _navigationService.NavigateToAsync<ChangeDataLocationInProgressViewModel>(Tag);
        // Every recognised migration status signs the user out before its result screen.
        // NotStarted opens the transfer screen as cancelled, so leaving it yields DontSignIn, and
        // DataLocationNotStarted takes the error path. Unknown values do nothing, and ToTask waits
        // for the status sequence to complete.
        await _dataLocationService.SaveSelectedCountry(country)
            .SelectMany(IObservable<Unit> (status) => status switch
            {
                DataLocationError => WithSignOut(NavigateTo<ChangeDataLocationFailedViewModel>),
                DataLocationMigrationStatus migrationStatus => migrationStatus.OperationStatus switch
                {
                    MigrationOperationStatus.NotStarted => WithSignOut(async () =>
                    {
                        var parameter = DataLocationNavigationParameter.CreateCancellation(true);
                        await NavigateTo<DataTransferInProgressViewModel>(parameter);
                    }),
                    MigrationOperationStatus.NotFinishedYet or MigrationOperationStatus.InProgress => WithSignOut(NavigateTo<ChangeDataLocationNotFinishedYetViewModel>),
                    MigrationOperationStatus.Failed or MigrationOperationStatus.Error => WithSignOut(NavigateTo<ChangeDataLocationFailedViewModel>),
                    MigrationOperationStatus.Successful or MigrationOperationStatus.Completed => WithSignOut(NavigateTo<ChangeDataLocationSucceedViewModel>),
                    _ => Observable.Return(Unit.Default)
                },
                DataLocationNotStarted => Observable.FromAsync(_ => SomethingWentWrong()),
                _ => Observable.Return(Unit.Default)
            })
            .ToTask();
    }
    
    /// <summary>
    /// Signs out, then runs the navigation; with the void NavigateTo overload the navigation is
    /// only scheduled, not awaited.
    /// </summary>
    private IObservable<Unit> WithSignOut(Action func) => Observable.FromAsync(() => _authenticationManager.SignOutAsync()).Do(_ => func());

    private IObservable<Unit> WithSignOut(Func<Task> func) => Observable.FromAsync(() => _authenticationManager.SignOutAsync()).DoAsync(_ => func());

    /// <summary>
    /// Every result pops one tagged page first, and only DontSignIn also removes the remaining
    /// pages. The subject is completed in all cases, so a value outside the three cases ends the
    /// flow without a result.
    /// </summary>
    private async Task TryToSignInAfterChangeDataLocation(ChangeDataLocationResult result)
    {
        await _navigationService.GoBackAsync(Tag);
        switch (result)
        {
            case ChangeDataLocationResult.SignInAfterChangeDataLocation:
                _changeDataLocationSubject?.OnNext(ChangeDataLocationResult.SignInAfterChangeDataLocation);
                break;
            case ChangeDataLocationResult.DontSignIn:
                await _navigationService.RemovePagesAsync(Tag);
                _changeDataLocationSubject?.OnNext(ChangeDataLocationResult.DontSignIn);
                break;
            case ChangeDataLocationResult.SomethingWentWrong:
                _changeDataLocationSubject?.OnNext(ChangeDataLocationResult.SomethingWentWrong);
                break;
        }

        _changeDataLocationSubject?.OnCompleted();
    }

    private Task NavigateTo<T>(DataLocationNavigationParameter navigationParameter) where T : INavigationAware<DataLocationNavigationParameter>
    {
        _currentViewModel = typeof(T);
        return _navigationService.NavigateToAsync<T, DataLocationNavigationParameter>(Tag, navigationParameter);
    }

    private void NavigateTo<T>()
    {
        _currentViewModel = typeof(T);
        // Scheduled on the main-thread scheduler and not awaited; all flow pages are removed
        // first, so the result screen replaces the flow's stack.
        RxApp.MainThreadScheduler.ScheduleAsync(async (_, _) =>
        {
            await _navigationService.RemovePagesAsync(Tag);
            await _navigationService.NavigateToAsync<T>(Tag);
        });
    }

    private async Task<DataLocationNavigationParameter?> TryToCreateDataLocationParameter()
    {
        // Returns null when the country can't be changed or no current country is known, and Start
        // turns null into the error screen.
        if (!await _dataLocationService.CanChangeUserCountry())
        {
            return null;
        }

        var availableCountries = await _dataLocationService.LoadAvailableCountries();
        var currentCountry = await _dataLocationService.GetSelectedCountry();
        return currentCountry is null 
            ? null 
            : DataLocationNavigationParameter.CreateWithAvailableCountries(currentCountry, availableCountries);
    }
}
