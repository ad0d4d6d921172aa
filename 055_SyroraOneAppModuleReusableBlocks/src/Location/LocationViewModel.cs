/*
 * Base for location screens that binds Allow, Skip and Back to the shared location flow's next,
 * skip and back steps. HandleInputParameter stores the request source on arrival. Derived screens
 * read Flow and LocationInfo and may override the two navigation hooks, which do nothing here.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Location;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Location;

/// <summary>
/// Base of the location screens: the flow's next/skip/back commands and the source that asked for location,
/// which the flow passes when it navigates here.
/// </summary>
public abstract class LocationViewModel : ReactiveObject, IContainBackButton, INavigationAware<LocationRequestSource>
{
    private LocationRequestSource _requestSource;

    protected LocationViewModel(ILocationFlow flow, ILocationInfo locationInfo)
    {
        Flow = flow;
        LocationInfo = locationInfo;
        AllowCommand = ReactiveCommand.CreateFromTask(flow.GoNextAsync);
        SkipCommand = ReactiveCommand.CreateFromTask(flow.SkipAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    protected ILocationFlow Flow { get; }

    protected ILocationInfo LocationInfo { get; }

    /// <summary>
    /// Derived screens can set this to replace the default go-next action.
    /// </summary>
    public ICommand AllowCommand { get; protected set; }

    public ICommand SkipCommand { get; }

    public ICommand GoBackCommand { get; }

    public LocationRequestSource RequestSource
    {
        get => _requestSource;
        private set => this.RaiseAndSetIfChanged(ref _requestSource, value);
    }

    public bool IsPairingScenario => RequestSource == LocationRequestSource.Pairing;

    public void HandleInputParameter(LocationRequestSource param)
    {
        RequestSource = param;
        // IsPairingScenario is computed from RequestSource, so it needs its own change notice.
        // This notice fires even when the source was unchanged and the setter above raised
        // nothing.
        this.RaisePropertyChanged(nameof(IsPairingScenario));
    }

    public virtual void OnNavigatedTo()
    {
    }

    public virtual void BeforeNavigatedFrom()
    {
    }
}
