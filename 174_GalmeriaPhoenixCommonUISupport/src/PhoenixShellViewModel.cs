/*
 * Provides the abstract base view model for the application shell. Initialize sets the target
 * folder, runs base initialization, loads UI resource assemblies found in that folder, applies the
 * logging settings and then starts the wait indicator. The command to close the application exists
 * only once a ready UserFlowReadyEvent arrives, and that same event reveals the menu, toolbar and
 * task pane. Interactivity events switch the toolbar and the close button on and off.
 * IsDimLayerVisible is recomputed whenever the modal flag changes or a view is activated or
 * deactivated. On application shutdown the main window's work area is logged.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows;

// using Syrora.MpConfig.Contracts;

// using Prism.Commands;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Core;

using IEventAggregator = Galmeria.Phoenix.Application.ApplicationCore.IEventAggregator;
using UICommand = Galmeria.Phoenix.CommonUI.UICommand;
using UiDataItem = Galmeria.Phoenix.CommonUI.UIDataItem;
using IUiSynchronizationContext = Galmeria.Phoenix.CommonUI.IUiSynchronizationContext;
using IPhoenixStringResolver = Galmeria.Phoenix.CommonUI.IPhoenixStringResolver;
using IDropDownPanelViewController = Galmeria.Phoenix.CommonUI.IDropDownPanelViewController;

namespace Galmeria.Phoenix.CommonUI.Support
{
  public abstract class PhoenixShellViewModel : PhoenixViewModelBase
  {
    private readonly Lazy<IProvideFittingSession> provideFittingSession;
    private readonly Lazy<Shell.IWaitIndicator> waitIndicator;
    private readonly Lazy<IActiveViewProvider> activeViewProvider;
    /// <summary>
    /// These three lazies are nullable, but LogWorkArea dereferences each of them with no null
    /// check. Shutdown cleanup therefore needs all three to be supplied.
    /// </summary>
    private readonly Lazy<IUsageLoggingCommon>? usageLoggingCommon;
    private readonly Lazy<IScreenResolutionProvider>? screenResolutionProvider;
    private readonly Lazy<Shell.IMainWindowProvider>? mainWindowProvider;

    private readonly ILoggingConfigurationSupport loggingConfigurationSupport;
    private readonly Lazy<Core.IUiResourceManager> uiResourceManager;

    protected Lazy<IDropDownPanelViewController> DropDownPanelViewController { get; }

    protected PhoenixShellViewModel(
      Lazy<Core.IUiResourceManager> uiResourceManager,
      Lazy<Shell.IWaitIndicator> waitIndicator,
      Lazy<IDropDownPanelViewController> dropDownPanelViewController,
      Lazy<IActiveViewProvider> activeViewProvider,
      Lazy<IUsageLoggingCommon>? usageLoggingCommon,
      Lazy<IScreenResolutionProvider>? screenResolutionProvider,
      Lazy<Shell.IMainWindowProvider>? mainWindowProvider,
      IViewModelSupport viewModelSupport,
      ILoggingConfigurationSupport loggingConfigurationSupport)
      : base(viewModelSupport)
    {
      // Checked here because ProvideFittingSession is read from this argument below. The base
      // constructor has already run with the same argument.
      if (viewModelSupport is null)
      {
        throw new ArgumentNullException(nameof(viewModelSupport));
      }

      this.uiResourceManager = uiResourceManager;
      this.waitIndicator = waitIndicator;
      this.loggingConfigurationSupport = loggingConfigurationSupport;

      // Only the Lazy is stored, so ActiveFittingSessionId reads SessionId anew on every access.
      provideFittingSession = viewModelSupport.ProvideFittingSession;

      DropDownPanelViewController = dropDownPanelViewController;
      this.activeViewProvider = activeViewProvider;
      this.usageLoggingCommon = usageLoggingCommon;
      this.screenResolutionProvider = screenResolutionProvider;
      this.mainWindowProvider = mainWindowProvider;
    }

    public UICommand? CloseCommand
    {
      get => GetBackingValue<UICommand?>();
      private set => SetBackingValue(value);
    }

    /// <summary>
    /// Gets or sets the Collapse drop-down panel command.
    /// </summary>
    /// <value>The Collapse drop-down panel command.</value>
    public UICommand? CollapseDropDownPanelCommand
    {
      get => GetBackingValue<UICommand?>();
      private set => SetBackingValue(value);
    }

    /// <summary>
    /// Gets or sets the Expand drop-down panel command.
    /// </summary>
    /// <value>The Expand drop-down panel command.</value>
    public IUICommand? ExpandDropDownPanelCommand
    {
      get => GetBackingValue<IUICommand?>();
      set
      {
        SetBackingValue(value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the file handling ribbon panel and menu overview.
    /// This will be displayed after initialization when the main window has been shown.
    /// </summary>
    /// <value>
    /// <c>true</c> to display the file handling ribbon panel and menu overview; otherwise, <c>false</c>.
    /// </value>
    public bool ShowMenuAndToolBar
    {
      get => GetBackingValue<bool>();
      private set => SetBackingValue(value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the TaskPane should be shown.
    /// </summary>
    /// <value><c>true</c> if the TaskPane should be shown; otherwise, <c>false</c>.</value>
    public bool ShowTaskPane
    {
      get => GetBackingValue<bool>();
      private set => SetBackingValue(value);
    }

    public bool IsToolBarInteractive
    {
      get => GetBackingValue<bool>();
      private set => SetBackingValue(value);
    }

    /// <summary>
    /// Gets or sets the ability to close the application by user (X) button.
    /// </summary>
    /// <value><c>true</c> if the close application button should accept user input; otherwise, <c>false</c>.</value>
    public bool ApplicationCloseInteractive
    {
      get => GetBackingValue<bool>();
      private set => SetBackingValue(value);
    }

    public bool IsModalDialogOpened
    {
      get => GetBackingValue<bool>();
      protected set
      {
        // Notification for IsDimLayerVisible is raised only when SetBackingValue returns true,
        // because that computed property reads this flag.
        if (SetBackingValue(value))
        {
          RaisePropertyChanged(nameof(IsDimLayerVisible), nameof(IsModalDialogOpened));
        }
      }
    }

    public virtual bool IsDimLayerVisible
    {
      // This value has no backing store and is computed on every read. Bindings see it change only
      // through the explicit RaisePropertyChanged calls in the IsModalDialogOpened setter and in
      // the view activation and deactivation handlers.
      get => IsModalDialogOpened
        || activeViewProvider.Value.GetActiveViewsByRegion("BigModalWindowRegion").Any()
        || activeViewProvider.Value.GetActiveViewsByRegion("OverlayModalDialogRegion").Any();
    }

    public UICommand<SizeChangedEventArgs>? SizeChangedCommand
    {
      get => GetBackingValue<UICommand<SizeChangedEventArgs>?>();
      private set => SetBackingValue(value);
    }

    public string TargetFolder
    {
      get => GetBackingValue<string>();
      protected set => SetBackingValue(value);
    }

    /// <summary>
    /// Defaults to the application's base directory. Derived classes can override it so that
    /// Initialize scans a different folder for resource assemblies.
    /// </summary>
    protected virtual string InitialTargetFolder => AppDomain.CurrentDomain.BaseDirectory;

    protected Core.IUiResourceManager UiResourceManager => uiResourceManager.Value;

    protected override string ActiveFittingSessionId => provideFittingSession.Value.SessionId;

    public override void Initialize()
    {
      // TargetFolder must be set before base.Initialize runs and before the directory scan below
      // reads it.
      TargetFolder = InitialTargetFolder;

      base.Initialize();

      // The search covers only the top level of the folder. It returns an empty array when nothing
      // matches, and it throws if the folder does not exist.
      var uiResourcesAssemblies = Directory.GetFiles(TargetFolder, "*Resources.*Library.*.dll");
      UiResourceManager.Initialize(uiResourcesAssemblies);

      // Set logging configuration. Make sure this is done once in the initialize.
      using (this.Logger().CreatePerformanceSensor("LoggingConfigurationSupport", "Logging LogLevel Configuration Performance"))
      {
        // Re-/setting the LoggingConfiguration when shell is initialized. Only up until now has logging been available for the application.
        loggingConfigurationSupport.SetLoggingConfigurationFromPreferences();
        // Both calls sit inside the performance sensor's using block, so the measured time covers
        // the preference load and the expiry check together.
        loggingConfigurationSupport.ChangeLoggingLevelIfExpired();
      }

      // The wait indicator is started only after resources and logging are set up.
      waitIndicator.Value.Start();
    }

    protected override void RegisterConditions()
    {
      // The condition ignores its command arguments and uses the same check as the collapse
      // command's can-execute delegate.
      RegisterCondition("CanCollapseDropDownPanel", commandArgs => CanExecuteCollapseDropDownPanel());

      base.RegisterConditions();
    }

    protected override void AddCommands()
    {
      base.AddCommands();

      CollapseDropDownPanelCommand = new UICommand(ExecuteCollapseDropDownPanel, CanExecuteCollapseDropDownPanel)
      {
        Id = "DropDownPanel.Collapse",
        GraphicKey = "Arrow.Up",
      };

      // Unlike the collapse command, Expand has no can-execute delegate. Its property is typed
      // IUICommand with a public setter, so other code can replace it.
      ExpandDropDownPanelCommand = new UICommand(
        () => DropDownPanelViewController.Value.ExpandDropDownPanel())
      {
        Id = "DropDownPanel.Expand",
        GraphicKey = "Arrow.Down",
      };
      SizeChangedCommand = new UICommand<SizeChangedEventArgs>(ExecuteSizeChanged)
      {
        Id = "ShellViewModel_SizeChanged",
      };
    }

    protected override void SubscribeToEvents()
    {
      base.SubscribeToEvents();

      SubscribeToEvent<UserFlowReadyEvent>(OnUserFlowReady);
      SubscribeToEvent<ApplicationShutdownEvent>(OnApplicationShutdown);
      // Only the interactivity handler is marshalled to the main thread, because it writes
      // properties that bindings read.
      SubscribeToEvent<ViewInteractivityChangedEvent>(OnViewInteractivityChanged, EventThread.MainThread);
      SubscribeToEvent<AfterNewViewActivated>(OnAfterNewViewActivated);
      SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivatedEvent);
    }

    protected override void UnsubscribeFromEvents()
    {
      base.UnsubscribeFromEvents();

      // Each unsubscribe mirrors a subscription above. A handler left subscribed would keep
      // receiving events after the view model is torn down.
      UnsubscribeFromEvent<UserFlowReadyEvent>(OnUserFlowReady);
      UnsubscribeFromEvent<ApplicationShutdownEvent>(OnApplicationShutdown);
      UnsubscribeFromEvent<ViewInteractivityChangedEvent>(OnViewInteractivityChanged);
      UnsubscribeFromEvent<AfterNewViewActivated>(OnAfterNewViewActivated);
      UnsubscribeFromEvent<ViewDeactivatedEvent>(OnViewDeactivatedEvent);
    }

    private void OnApplicationShutdown(ApplicationShutdownEvent e)
    {
      // Shutdown goes through CleanupAfterClosing, which logs the work area before the base
      // cleanup runs.
      CleanupAfterClosing();
    }

    public override void CleanupAfterClosing()
    {
      LogWorkArea();

      base.CleanupAfterClosing();
    }

    /// <summary>
    /// Collapses the DropDownPanel.
    /// </summary>
    protected virtual void ExecuteCollapseDropDownPanel()
    {
      DropDownPanelViewController.Value.CollapseDropDownPanel();
    }

    /// <summary>
    /// Determines whether the CollapseDropDownPanelCommand can be executed.
    /// </summary>
    /// <returns>
    /// <c>true</c>, if the command can be executed; otherwise, <c>false</c>.
    /// </returns>
    protected virtual bool CanExecuteCollapseDropDownPanel()
    {
      return true;
    }

    protected virtual void OnUserFlowReady(UserFlowReadyEvent eventArgs)
    {
      // An event that is not ready leaves the close command null and keeps the menu and task pane
      // hidden. Each ready event builds and registers a fresh close command.
      if (!eventArgs.IsReady)
      {
        return;
      }

      CloseCommand = new CloseUiCommand(ApplicationClose, CanCloseApplication);
      RegisterCommand(CloseCommand);

      ShowMenuAndToolBar = true;
      ShowTaskPane = true;
    }

    private void OnViewInteractivityChanged(ViewInteractivityChangedEvent e)
    {
      // A view that is not interactive always blocks both the toolbar and the close button.
      if (!e.IsInteractive)
      {
        // Always disable interactivity when view is not interactive
        IsToolBarInteractive = false;
        ApplicationCloseInteractive = false;
        return;
      }

      // Only enable when view is allowed to be interactive - some views are not
      if (!e.ViewName.Contains("SaveSettings"))
      {
        IsToolBarInteractive = true;
        ApplicationCloseInteractive = true;
      }
    }

    private void OnAfterNewViewActivated(AfterNewViewActivated e)
    {
      // A view activation may add a view to one of the two modal regions, so the computed
      // dim-layer value is re-announced.
      RaisePropertyChanged(nameof(IsDimLayerVisible), nameof(OnAfterNewViewActivated));
    }

    private void OnViewDeactivatedEvent(ViewDeactivatedEvent e)
    {
      // Same re-announcement on deactivation, since a view leaving a modal region can clear the
      // dim layer.
      RaisePropertyChanged(nameof(IsDimLayerVisible), nameof(OnViewDeactivatedEvent));
    }

    protected virtual void ApplicationClose(object? payload)
    {
      // CanCloseApplication always returns true, so every click reaches this method. The close is
      // performed by the catalog's To_End command, and the method throws if that command is
      // missing. When closing is not interactive, the click is only logged at debug level.
      if (ApplicationCloseInteractive)
      {
        var endCommand = GetCommand("To_End")
          ?? throw new InvalidOperationException("There is no 'To_End' command in the catalog");

        endCommand.Execute(payload);
        return;
      }

      this.Logger().Debug("Application close button (X) was clicked by user but execution is skipped");
    }

    protected virtual bool CanCloseApplication(object? payload)
    {
      return true;
    }

    /// <summary>
    /// Wraps the supplied execute and can-execute delegates in a RelayCommand under the fixed id
    /// ApplicationClose.
    /// </summary>
    private sealed class CloseUiCommand : UICommand
    {
      public CloseUiCommand(Action<object?> execute, Predicate<object?> canExecute)
      {
        this.Id = "ApplicationClose";

        this.RegisterAction(new RelayCommand<object?>(execute, canExecute));
      }
    }

    private void ExecuteSizeChanged(SizeChangedEventArgs args)
    {
      // Copies the size-change arguments into a ShellSizeChangedEvent, so subscribers do not
      // depend on the WPF event arguments.
      PublishEvent(new ShellSizeChangedEvent()
      {
        NewSize = args.NewSize,
        PreviousSize = args.PreviousSize,
        WidthChanged = args.WidthChanged,
        HeightChanged = args.HeightChanged,
      });
    }

    private void LogWorkArea()
    {
      // GetScreenResolution returns a nullable value, and .Value throws when it is empty. The
      // window size is truncated to integers, so an actual width of 1280.6 is logged as 1280. The
      // last argument records whether the window is maximized.
      var mainWindow = mainWindowProvider!.Value.MainWindow;

      usageLoggingCommon!.Value.LogWorkArea(
        screenResolutionProvider!.Value.GetScreenResolution().Value,
        screenResolutionProvider!.Value.GetScreenScale(),
        (
          (int)mainWindow.ActualWidth,
          (int)mainWindow.ActualHeight
        ),
        (mainWindow.WindowState == WindowState.Maximized)
      );
    }
  }
}
