namespace Galmeria.Phoenix.GenieViews.Shell
{
    using System;
    using System.Linq;
    using System.Windows;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Creates the brand's shell, the application's main window: a <see cref="ShellView"/> with a new, initialized
    /// <see cref="ShellViewModel"/> (the bootstrapper's CreateShell asks for it before the modules are initialized). The
    /// shell shows the regions' views, which the view controller and the notification service keep: the main region's
    /// active view in its scroll viewer, the active view of the overlay and dialog regions over it, the notification bar's
    /// views in its banner area; each time a view is activated or deactivated.
    /// </summary>
    [Export(typeof(IShellFactory), IsSingleton = true)]
    public class ShellFactory : IShellFactory
    {
        private static readonly string[] OverlayRegions =
            { "OverlayRegion", "ExclusiveOverlayRegion", "NonModalDialogRegion", RegionNames.ModalDialogRegion, CommonRegions.OverlayModalDialogRegion, CommonRegions.BigModalWindowRegion };

        private const string NotificationBarRegion = "NotificationBarRegion";

        private readonly ShellViewModel.Factory shellViewModelFactory;
        private readonly IEventAggregator eventAggregator;
        private readonly IActiveViewProvider activeViewProvider;
        private readonly IPhoenixRegionManager regionManager;

        [ImportingConstructor]
        public ShellFactory(ShellViewModel.Factory shellViewModelFactory, IEventAggregator eventAggregator, IActiveViewProvider activeViewProvider,
            IPhoenixRegionManager regionManager)
        {
            this.shellViewModelFactory = shellViewModelFactory;
            this.eventAggregator = eventAggregator;
            this.activeViewProvider = activeViewProvider;
            this.regionManager = regionManager;
        }

        public DependencyObject CreateShell()
        {
            var viewModel = this.shellViewModelFactory();
            viewModel.Initialize();
            var shell = new ShellView { ViewModel = viewModel };

            void ShowRegions()
            {
                shell.ScrollViewer.Content = this.activeViewProvider.GetActiveViewByRegion(RegionNames.MainRegion);
                shell.OverlayRegion.Content = this.activeViewProvider.GetActiveViewByRegions(OverlayRegions);
                shell.NotificationBannersArea.ItemsSource = this.regionManager.ContainsRegionWithName(NotificationBarRegion)
                    ? this.regionManager[NotificationBarRegion].Views.ToList()
                    : null;
            }

            // A notification is announced before it is in its region: the shell looks at the regions once the work at hand
            // on its thread is done. The subscriptions live as long as the shell (the handlers are this method's own).
            void ShowRegionsLater() => shell.Dispatcher.BeginInvoke(new Action(ShowRegions));
            this.eventAggregator.Subscribe<AfterNewViewActivated>(_ => ShowRegionsLater(), EventThread.Publisher, true);
            this.eventAggregator.Subscribe<BeforeNewViewActivatedEvent>(_ => ShowRegionsLater(), EventThread.Publisher, true);
            this.eventAggregator.Subscribe<ViewDeactivatedEvent>(_ => ShowRegionsLater(), EventThread.Publisher, true);
            return shell;
        }
    }
}
