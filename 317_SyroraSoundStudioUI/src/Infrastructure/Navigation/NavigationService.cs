/*
 * Holds the current page and pane view models in two BehaviorSubjects that views observe, and
 * swaps them on request. Each swap asks the current model CanClose. Only on success does it call
 * OnClose, take the supplied model or resolve one from the container, call OnOpen and publish the
 * new model. A refusal leaves the old model in place. Page navigations also raise
 * NavigateToPageProcessed once the navigation task completes.
 */
using System;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Autofac;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.UI.Infrastructure.Navigation
{
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    public class NavigationService : INavigationService
    {
        private static readonly Logger<NavigationService> Logger = new NLogLogger<NavigationService>();

        private readonly ILifetimeScope container;
        /// <summary>
        /// Both subjects start as null, so the first navigation into each skips the CanClose step
        /// and always succeeds.
        /// </summary>
        private readonly BehaviorSubject<LifetimeAwareViewModel> paneVm;
        private readonly BehaviorSubject<LifetimeAwareViewModel> pageVm;

        public NavigationService(ILifetimeScope container)
        {
            this.container = container;
            this.paneVm = new BehaviorSubject<LifetimeAwareViewModel>(null);
            this.pageVm = new BehaviorSubject<LifetimeAwareViewModel>(null);
        }

        public event EventHandler<EventArgs<NavigationResult>> NavigateToPageProcessed;

        public IObservable<ViewModel> PaneVm => paneVm;
        public IObservable<ViewModel> PageVm => pageVm;

        public Task<NavigationResult> NavigateToPage<TViewModel>(TViewModel viewModel = null)
            where TViewModel : LifetimeAwareViewModel
        {
            var navigationTask = NavigateTo(pageVm, viewModel);

            // The event is raised in a continuation, not before the task is returned. If the
            // navigation itself faulted, reading Result throws inside that continuation, and the
            // second continuation logs the fault.
            navigationTask.ContinueWith(_ => NavigateToPageProcessed?.Invoke(this, new EventArgs<NavigationResult>(navigationTask.Result))).
            ContinueWith(t =>
            {
                if (t.IsFaulted) Logger.LogException(t.Exception);
            });

            return navigationTask;
        }

        public Task<NavigationResult> NavigateToPane<TViewModel>(TViewModel viewModel = null)
            where TViewModel : LifetimeAwareViewModel
        {
            return NavigateTo(paneVm, viewModel);
        }

        public Task<NavigationResult> NavigateToEmptyPane()
        {
            return NavigateTo<PaneViewModel>(paneVm, null, empty: true);
        }

        private async Task<NavigationResult> NavigateTo<TViewModel>(BehaviorSubject<LifetimeAwareViewModel> viewModelHolder, TViewModel viewModel, bool empty = false)
            where TViewModel : LifetimeAwareViewModel
        {
            if (viewModelHolder.Value != null)
            {
                var currentVm = viewModelHolder.Value;
                // Asking for the type already shown returns success with the existing instance and
                // ignores any supplied viewModel. The empty-pane request skips this check, so it
                // always asks the current model to close.
                if (!empty && currentVm.GetType() == typeof(TViewModel))
                    return new NavigationResult(true, currentVm);

                // The close decision is awaited before anything changes. Neither OnClose nor
                // OnOpen runs when it returns false.
                var succeded = await currentVm.CanClose();
                LifetimeAwareViewModel newVm = null;
                if (succeded)
                {
                    currentVm.OnClose();
                    // For an empty request, default(TViewModel) is null, so null is published and
                    // the holder is cleared. Otherwise an instance passed by the caller takes
                    // precedence over one resolved from the container.
                    newVm = (LifetimeAwareViewModel)(empty ? default(TViewModel) : viewModel ?? container.Resolve<TViewModel>());
                    newVm?.OnOpen();
                    viewModelHolder.OnNext(newVm);
                }

                // After a refusal, the result carries false with a null NewViewModel, even though
                // the old model is still current.
                return new NavigationResult(succeded, newVm);
            }

            var newViewmodel = (LifetimeAwareViewModel)(empty ? default(TViewModel) : viewModel ?? container.Resolve<TViewModel>());
            newViewmodel?.OnOpen();
            viewModelHolder.OnNext(newViewmodel);
            return new NavigationResult(true, newViewmodel);
        }

        public struct NavigationResult
        {
            public NavigationResult(bool succeded, ViewModel newViewModel)
            {
                Succeded = succeded;
                NewViewModel = newViewModel;
            }

            public bool Succeded { get; }
            public ViewModel NewViewModel { get; }
        }
    }
}
