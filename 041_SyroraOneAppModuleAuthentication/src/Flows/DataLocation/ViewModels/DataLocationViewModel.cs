/*
 * Country picker of the data location flow. HandleInputParameter fills the list and preselects the
 * current country. Continue sends the current and the selected country to the flow through
 * CreateWithCountries, and Go back ends the flow through FinishAsync.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Models;
using Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.Navigation;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

/// <summary>
/// The country the account's data is kept in: the current one preselected, another one chosen goes to the
/// confirmation.
/// </summary>
public sealed class DataLocationViewModel : ReactiveObject, INavigationAware<DataLocationNavigationParameter>
{
    /// <summary>
    /// The country at navigation time, kept apart from SelectedCountry, which the user changes;
    /// CountryEntity.Empty until a parameter arrives.
    /// </summary>
    private CountryEntity _currentCountry = CountryEntity.Empty;

    public DataLocationViewModel(IDataLocationFlow dataLocationFlow)
    {
        // Both countries are sent even when they are equal; the flow compares them.
        ContinueCommand = ReactiveCommand.CreateFromTask(() =>
            dataLocationFlow.GoNextAsync(DataLocationNavigationParameter.CreateWithCountries(_currentCountry, SelectedCountry)));
        GoBackCommand = ReactiveCommand.CreateFromTask(dataLocationFlow.FinishAsync);
    }

    [Reactive] public IReadOnlyList<CountryEntity> AvailableCountries { get; private set; } = [];

    [Reactive] public CountryEntity SelectedCountry { get; set; } = CountryEntity.Empty;

    public ICommand ContinueCommand { get; }

    public ICommand GoBackCommand { get; }

    public void HandleInputParameter(DataLocationNavigationParameter param)
    {
        _currentCountry = param.CurrentCountry;
        // Preselecting the current country means Continue without a change sends the same country
        // twice.
        SelectedCountry = param.CurrentCountry;
        // ToList builds a new list from the parameter's countries for the binding.
        AvailableCountries = param.AvailableCountries.ToList();
    }
}
