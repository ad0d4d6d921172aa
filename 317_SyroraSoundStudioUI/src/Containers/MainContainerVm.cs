/*
 * Acts as the view model of the main window shell. It mirrors the navigation service's current
 * page and pane into presenter wrappers and raises change notifications for the matching
 * "Is…Current" flags. It also exposes menu commands that navigate and log the user's activity. A
 * page change triggers a close of any open pane. Closing the window first asks the current page,
 * then offers to save dirty edited scenes, and only then calls the view's close callback. OnOpen
 * and OnClose attach and detach the navigation-processed handler and open or close the calibration
 * indicator.
 */
namespace Syrora.SoundStudio.UI.Containers
{
    #region Imports

    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Syrora.SoundStudio.Contracts;
    using Syrora.SoundStudio.Logging;
    using Syrora.SoundStudio.Registration;
    using Syrora.SoundStudio.UI.Dialogs;
    using Syrora.SoundStudio.UI.Infrastructure;
    using Syrora.SoundStudio.UI.Infrastructure.Dialogs;
    using Syrora.SoundStudio.UI.Infrastructure.Navigation;
    using Syrora.SoundStudio.UI.Panes.Scenes;
    using Syrora.SoundStudio.UI.Pages.AddSound;
    using Syrora.SoundStudio.UI.Pages.Help;
    using Syrora.SoundStudio.UI.Pages.Scenes;
    using Syrora.SoundStudio.UI.Pages.Scenes.Editor;
    using Syrora.SoundStudio.UI.Pages.Settings;
    using Syrora.SoundStudio.UI.Services;
    using Syrora.SoundStudio.UI.Views.Player;

    using ReactiveUI;

    #endregion


    [Component(Lifecycle.Transient, Ownership.Internal)]
    public sealed class MainContainerVm: LifetimeAwareViewModel
    {
        /// <summary>
        /// Raised after the navigation service reports a processed page navigation, once the pane
        /// has been emptied; it carries no data of its own.
        /// </summary>
        public event EventHandler NavigationToPageProcessed;

        /// <summary>
        /// Callback handed to OnClosing by the view; it is invoked only when every check passes, so
        /// not calling it keeps the window open.
        /// </summary>
        public delegate void Close();
        #region Fields

        /// <summary>
        /// Static, so one logger is shared by all instances; each menu command uses it to trace
        /// activity under the current user id.
        /// </summary>
        private static readonly Logger<MainContainerVm> Logger = new NLogLogger<MainContainerVm>();

        private readonly ISceneDialogFactory sceneDialogs;

        private readonly IUserTrackingInfo userInfo;

        private readonly IEditedScenesManager editedSceneManager;

        private readonly INavigationService navigationService;

        /// <summary>
        /// Null until the navigation service first emits a page; after that it is replaced only
        /// when the underlying view model changes.
        /// </summary>
        private ViewModelPresenterContract currentPageVm;

        private ViewModelPresenterContract currentPaneVm;

        #endregion
        #region Constructors and Destructors

        /// <summary>
        /// Stores the dependencies and subscribes to the page and pane streams before building the
        /// commands, so the handlers have their state when a stream emits. These subscriptions are
        /// not kept or disposed here.
        /// </summary>
        public MainContainerVm(
            INavigationService navigationService,
            IEditedScenesManager editedSceneManager,
            IDialogService dialogService,
            SearchPaneVm searchPaneVm,
            PlayerVm playerVm,
            CalibratedIndicatorVm calibratedIndicatorVm,
            ISceneDialogFactory sceneDialogs,
            IUserTrackingInfo userInfo)
        {
            this.sceneDialogs = sceneDialogs;
            this.userInfo = userInfo;
            this.navigationService = navigationService;
            this.editedSceneManager = editedSceneManager;

            this.DialogService = dialogService;

            SearchPaneVm = searchPaneVm;
            this.PlayerVm = playerVm;
            this.CalibratedIndicatorVm = calibratedIndicatorVm;


            this.navigationService.PageVm.Subscribe(OnNavigationServicePageVmChanged);
            this.navigationService.PaneVm.Subscribe(OnNavigationServicePaneVmChanged);

            // Created without a can-execute condition, so each command is always enabled; its work
            // is done in the attached subscription.
            this.NavigateToScenesPageCommand = ReactiveCommand<object>.Create();
            this.NavigateToScenesPageCommand.Subscribe(
                _ =>
                    {
                        this.navigationService.NavigateToPage<ScenesPageVm>();
                        Logger.TraceUser(this.userInfo.UserId,"Menu","MyScenes", "UserActivity");
                    });

            this.NavigateToSoundAddPageCommand = ReactiveCommand<object>.Create();
            this.NavigateToSoundAddPageCommand.Subscribe(
                _ =>
                    {
                        this.navigationService.NavigateToPage<AddSoundPageVm>();
                        Logger.TraceUser(this.userInfo.UserId, "Menu", "Add sounds", "UserActivity");
                    });

            this.NavigateToSceneAddPageCommand = ReactiveCommand<object>.Create();
            this.NavigateToSceneAddPageCommand.Subscribe(
                _ =>
                    {
                        // Logging happens right after the call returns, which may be before the
                        // asynchronous navigation to the scenes page has finished.
                        this.OnNavigateToSceneAddCommand();
                        Logger.TraceUser(this.userInfo.UserId, "Menu", "Add new scene", "UserActivity");
                    });

            this.NavigateToSettingsPageCommand = ReactiveCommand<object>.Create();
            this.NavigateToSettingsPageCommand.Subscribe(
                _ =>
                    {
                        this.navigationService.NavigateToPage<SettingsPageVm>();
                        Logger.TraceUser(this.userInfo.UserId, "Menu", "Settings", "UserActivity");
                    });

            this.NavigateToSearchPaneCommand = ReactiveCommand<object>.Create();
            // Throttled by 10 ms so that rapid repeated invocations open or toggle the search pane
            // only once, for the last of them; the handler is then moved back to the UI thread.
            this.NavigateToSearchPaneCommand.Throttle(TimeSpan.FromMilliseconds(10)).ObserveOn(RxApp.MainThreadScheduler).Subscribe(
                _ =>
                {
                    // Passes the injected search pane instance so the same view model is reused
                    // each time; the scenes pane below passes null and leaves the view model to
                    // the navigation service.
                    this.OpenPane(SearchPaneVm);
                    Logger.TraceUser(this.userInfo.UserId, "Menu", "Search pane", "UserActivity");
                });

            this.NavigateToScenesPaneCommand = ReactiveCommand<object>.Create();
            this.NavigateToScenesPaneCommand.Subscribe(
                _ =>
                    {
                        this.OpenPane<ScenesPaneVm>();
                        Logger.TraceUser(this.userInfo.UserId, "Menu", "Scenes pane", "UserActivity");
                    });

            // Navigating always closes every pane
            this.
                WhenAnyValue(v => v.CurrentPageVm)
                .Subscribe(_ => this.ClosePanes());
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Has no setter; the page-change handler updates the field and raises the notification
        /// itself.
        /// </summary>
        public ViewModelPresenterContract CurrentPageVm => this.currentPageVm;

        public ViewModelPresenterContract CurrentPaneVm => this.currentPaneVm;

        public IDialogService DialogService { get; set; }

        /// <summary>
        /// Each flag is false when no page or pane is set, because the null-conditional makes the
        /// type test fail.
        /// </summary>
        public bool IsScenesPageCurrent => this.CurrentPageVm?.ViewModel is ScenesPageVm;

        public bool IsHelpPageCurrent => this.CurrentPageVm?.ViewModel is HelpPageVm;

        public bool IsSettingsPageCurrent => this.CurrentPageVm?.ViewModel is SettingsPageVm;

        public bool IsSoundAddPageCurrent => this.CurrentPageVm?.ViewModel is AddSoundPageVm;

        public bool IsScenesPaneCurrent => this.CurrentPaneVm?.ViewModel is ScenesPaneVm;

        public bool IsSearchPaneCurrent => this.CurrentPaneVm?.ViewModel is SearchPaneVm;

        // Commands

        public ReactiveCommand<object> NavigateToScenesPageCommand { get; }

        public ReactiveCommand<object> NavigateToSettingsPageCommand { get; }

        public ReactiveCommand<object> NavigateToSoundAddPageCommand { get; }

        public ReactiveCommand<object> NavigateToSceneAddPageCommand { get; }

        public ReactiveCommand<object> NavigateToScenesPaneCommand { get; }

        public ReactiveCommand<object> NavigateToSearchPaneCommand { get; }

        public PlayerVm PlayerVm { get; }

        public CalibratedIndicatorVm CalibratedIndicatorVm { get; }

        public SearchPaneVm SearchPaneVm { get; }

        public INavigationService NavigationService => this.navigationService;

        #endregion
        #region Public Methods and Operators

        public void ClosePanes()
        {
            // A pane is closed by navigating to the empty pane rather than by clearing
            // currentPaneVm directly.
            this.navigationService.NavigateToEmptyPane();
        }

        /// <summary>
        ///     Called when a user wants to close the application. Should call 'close' when the view model is up for closing
        ///     when the main window is done. MainContainerVm will e.g. ask for confirmation when a scene is unsaved. If
        /// 'close' is not called when returning, the application should not close.
        /// </summary>
        public async void OnClosing(Close close)
        {
            // The page gets the first veto; if CanClose returns false, no dialog is shown and
            // close is not called.
            var lifetimeAwarePage = this.CurrentPageVm.ViewModel as LifetimeAwareViewModel;
            if (lifetimeAwarePage != null)
            {
                if (!await lifetimeAwarePage.CanClose())
                {
                    return;
                }
            }

            // The dialog appears only when at least one edited scene is dirty; otherwise Ignore is
            // used, which matches no case and goes straight on to closing.
            DialogResult result = this.editedSceneManager.Scenes.Any(x => x.IsDirty)
                                      ? await this.sceneDialogs.ShowCloseAllScenesDialog()
                                      : await Task.FromResult(DialogResult.Ignore);

            // Cancel aborts. OK saves. Any other result closes without saving. Example: with two
            // dirty scenes where the first saves and the second fails, the first is removed, the
            // second is activated in the editor, and the method returns without closing.
            switch (result)
            {
                case DialogResult.Cancel:
                    return; // abort 
                case DialogResult.OK:
                    // The dirty scenes are copied to an array first because Remove changes the
                    // Scenes collection during the loop.
                    foreach (ISceneEditorVm scene in this.editedSceneManager.Scenes.Where(x => x.IsDirty).ToArray())
                    {
                        bool success = await scene.SaveScene(withWarning: true);
                        if (!success)
                        {
                            this.editedSceneManager.Edit(scene.Scene, SceneEditOptions.Activate);
                            return;
                        }

                        this.editedSceneManager.Remove(scene.Scene);
                    }

                    break;
            }

            // Handle the lifetime-aware page (again)
            lifetimeAwarePage?.OnClose();

            // Tell the view that the I am now ready to close
            close();
        }

        /// <summary>
        /// Requires the injected dialog service to be the concrete DialogService; any other
        /// implementation makes this cast throw.
        /// </summary>
        public void SetDialogHost(DialogHost dialogHost)
        {
            ((DialogService)this.DialogService).SetDialogHost(dialogHost);
        }

        public override void OnOpen()
        {
            base.OnOpen();
            // Subscribed here and removed in OnClose, so the pair must be called in matching order
            // to avoid a leftover or duplicate handler.
            this.navigationService.NavigateToPageProcessed += this.OnNavigationServiceNavigateToPageProcessed;
            this.CalibratedIndicatorVm.OnOpen();
        }

        public override void OnClose()
        {
            // Teardown runs in reverse order of OnOpen, with the base call last.
            this.CalibratedIndicatorVm.OnClose();
            this.navigationService.NavigateToPageProcessed -= this.OnNavigationServiceNavigateToPageProcessed;
            base.OnClose();
        }

        #endregion
        #region Methods

        private void OnNavigationServicePaneVmChanged(ViewModel newPaneVm)
        {
            // Skips repeated emissions of the same view model, so no new wrapper is made and no
            // redundant notifications are raised.
            if (this.currentPaneVm?.ViewModel == newPaneVm)
            {
                return;
            }

            this.currentPaneVm = new ViewModelPresenterContract(newPaneVm);

            // All pane flags are re-raised together because a single pane change can flip more
            // than one of them.
            this.RaisePropertyChanged(nameof(CurrentPaneVm));
            this.RaisePropertyChanged(nameof(IsScenesPaneCurrent));
            this.RaisePropertyChanged(nameof(IsSearchPaneCurrent));
        }

        private void OnNavigationServicePageVmChanged(ViewModel newPageVm)
        {
            if (this.currentPageVm?.ViewModel == newPageVm)
            {
                return;
            }

            // Raising CurrentPageVm also fires the WhenAnyValue subscription set up in the
            // constructor, which closes the panes.
            this.currentPageVm = new ViewModelPresenterContract(newPageVm);

            this.RaisePropertyChanged(nameof(CurrentPageVm));
            this.RaisePropertyChanged(nameof(IsScenesPageCurrent));
            this.RaisePropertyChanged(nameof(IsSettingsPageCurrent));
            this.RaisePropertyChanged(nameof(IsSoundAddPageCurrent));
            this.RaisePropertyChanged(nameof(IsHelpPageCurrent));
        }

        /// <summary>
        ///     When creating a new scene the expected behavior is to navigate to page if required, and then open a new storyboard
        ///     (empty scene in editor mode)
        /// </summary>
        private void OnNavigateToSceneAddCommand()
        {
            // If we are on the scenes page, then we want to activate the storyboard and open a new scene for editing
            if (this.IsScenesPageCurrent)
            {
                // On the scenes page no navigation is needed, so the new scene is opened and
                // activated at once.
                this.editedSceneManager.EditNewScene(SceneEditOptions.Activate);

                // Page is no longer in editor mode after saving
                ((ScenesPageVm)this.CurrentPageVm.ViewModel).IsEditor = true;
                return;
            }

            // When another page is current, the new scene is opened only after the scenes page
            // navigation succeeds; on failure nothing is edited. The continuation runs on the
            // calling UI thread's synchronization context.
            this.navigationService.NavigateToPage<ScenesPageVm>().ContinueWith(
                task =>
                    {
                        // Nothing is edited when the navigation does not succeed, and the page
                        // keeps its current mode.
                        if (!task.Result.Succeded)
                        {
                            return;
                        }

                        this.editedSceneManager.EditNewScene(SceneEditOptions.Activate);

                        // Page is no longer in editor mode after saving
                        ((ScenesPageVm)task.Result.NewViewModel).IsEditor = true;
                    },
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        ///     Opens or closes a pane. If there is no view model for this pane, a new one is created and assigned.
        /// </summary>
        private async void OpenPane<TViewModel>(TViewModel viewModel = null) where TViewModel : PaneViewModel
        {
            // Makes the command a toggle. Example: while the search pane is open, invoking the
            // search command again closes it instead of reopening it.
            if (this.CurrentPaneVm?.ViewModel is TViewModel)
            {
                // Close if already active
                this.ClosePanes();
                return;
            }

            // Open if not, open with given viewmodel or 
            NavigationService.NavigationResult result = await this.navigationService.NavigateToPane(viewModel);
            ((PaneViewModel)result.NewViewModel).IsOpen = true;
        }

        private void OnNavigationServiceNavigateToPageProcessed(object sender, EventArgs<NavigationService.NavigationResult> e)
        {
            // Every processed page navigation empties the pane before the event is forwarded to
            // this view model's own listeners.
            this.navigationService.NavigateToEmptyPane();
            this.NavigationToPageProcessed?.Invoke(this, EventArgs.Empty);

        }

        #endregion
    }
}
