using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Module.RemoteControl.Core.Common;

/// <summary>
/// Opens the remote control's sheets and their instruction pages under one navigation tag, so the whole flow can
/// be closed at once.
/// </summary>
public sealed class BottomSheetFlow : ICleanableFlow
{
    private readonly INavigationService _navigationService;
    private readonly NavigationTag _tag = new(nameof(BottomSheetFlow));

    public BottomSheetFlow(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    public Task OpenAsync<TViewModel>() => _navigationService.NavigateToAsync<TViewModel>(_tag, true);

    public Task OpenAsync<TViewModel, TParam>(TParam parameter)
        where TViewModel : INavigationAware<TParam> => _navigationService.NavigateToAsync<TViewModel, TParam>(_tag, parameter);

    public Task GoBackAsync() => _navigationService.GoBackAsync(_tag);

    public Task CleanupAsync() => _navigationService.RemovePagesAsync(_tag);
}
