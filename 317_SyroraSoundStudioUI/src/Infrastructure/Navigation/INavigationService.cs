/*
 * Declares navigation of the page and side-pane areas. Each area's current view model is exposed
 * as an observable. Navigation takes an optional LifetimeAwareViewModel and returns a
 * NavigationResult, which is also carried by NavigateToPageProcessed for pages.
 */
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Autofac;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Infrastructure.Navigation
{
    public interface INavigationService
    {
        event EventHandler<EventArgs<NavigationService.NavigationResult>> NavigateToPageProcessed;

        IObservable<ViewModel> PaneVm { get; }

        IObservable<ViewModel> PageVm { get; }

        Task<NavigationService.NavigationResult> NavigateToPage<TViewModel>(TViewModel viewModel = null) where TViewModel : LifetimeAwareViewModel;

        Task<NavigationService.NavigationResult> NavigateToPane<TViewModel>(TViewModel viewModel = null) where TViewModel : LifetimeAwareViewModel;

        Task<NavigationService.NavigationResult> NavigateToEmptyPane();

    }
}
