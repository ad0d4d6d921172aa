/*
 * Drives the remote assistance toggle command and tracks its UI state (Off, Initializing, On,
 * UIStateOff) by reacting to state-controller, window, visibility and lock events. ExecuteToggle
 * either turns the session off, or checks WebView availability and turns it on, possibly after a
 * modal prompt to install WebView2. Each change to State publishes a
 * RemoteAssistanceToggleStateChangedEvent, and the module's own handler for that event rewrites
 * the command's checked flag, label and graphic. Initialize must run before any event arrives,
 * because the handlers use toggleCommand, which is created there.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.Application.RemoteAssistance.ToggleLock;
using Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging;
using Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;
using Galmeria.Phoenix.Application.RemoteAssistance.VisibilityProvider;
using Galmeria.Phoenix.Application.RemoteAssistance.Window;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.RemoteAssistance.WebViewAvailability;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Toggle;

[Export(
    typeof(IRemoteAssistanceToggle),
    typeof(IPhoenixModule),
    IsSingleton = true)]
public class RemoteAssistanceToggleModule : Module, IRemoteAssistanceToggle, ILoggable
{
    private readonly Lazy<IRemoteAssistanceWindowController> remoteAssistanceWindow;
    private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;

    /// <summary>
    /// Backing field for State; write it through State so that changes are logged and published.
    /// </summary>
    private RemoteAssistanceToggleState remoteAssistanceToggleState;
    private readonly Lazy<IRemoteAssistanceToggleLock> remoteAssistanceToggleBlockade;
    private readonly Lazy<IRemoteAssistanceVisibilityProvider> remoteAssistanceVisibilityProvider;
    private readonly Lazy<IConfirmationService> confirmationService;
    private readonly Lazy<IWebViewAvailabilityChecker> webViewAvailabilityChecker;
    private readonly Lazy<IPreferenceProvider> preferenceProvider;
    private readonly Lazy<IPhoenixStringResolver> stringResolver;
    private readonly Lazy<IRemoteAssistanceUsageLogger> usageLogger;
    /// <summary>
    /// Assigned in InitializeCommands; every event handler dereferences it, so they rely on
    /// Initialize having run first.
    /// </summary>
    private UICommand toggleCommand = null!;
    /// <summary>
    /// Evaluated once in Initialize and never refreshed, so IsToggleAvailable keeps the value it
    /// had at startup.
    /// </summary>
    private bool isTelririaProgrammerInRemote;

    private readonly Lazy<ILogging<RemoteAssistanceToggleModule>> logging;
    /// <summary>
    /// Set to false before the WebView2 prompt and set to true by the "Continue" command, so after
    /// the modal call returns it records whether the user chose to install.
    /// </summary>
    private bool openWebsite;
    public ILogging? Logging => logging?.Value;
    /// <summary>
    /// Resource key resolved through stringResolver to the address that OpenExternalBrowser opens.
    /// </summary>
    private readonly string installerWebsiteAdressKey = "String.Ra.WebView2Missing.InstallerWebsiteAdress";

    [ImportingConstructor]
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling",
        Justification = "Needs to access many external classes.")]
    public RemoteAssistanceToggleModule(
        Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController,
        Lazy<IRemoteAssistanceWindowController> remoteAssistanceWindow,
        Lazy<IRemoteAssistanceToggleLock> remoteAssistanceToggleBlockade,
        Lazy<IRemoteAssistanceVisibilityProvider> remoteAssistanceVisibilityProvider,
        Lazy<IConfirmationService> confirmationService,
        Lazy<IWebViewAvailabilityChecker> webViewAvailabilityChecker,
        Lazy<IPreferenceProvider> preferenceProvider,
        Lazy<IPhoenixStringResolver> stringResolver,
        IModuleSupport moduleSupport,
        Lazy<IRemoteAssistanceUsageLogger> remoteAssistanceUsageLogger,
        [Instance(IsOptional = true)] Lazy<ILogging<RemoteAssistanceToggleModule>>? logging = null)
        : base(moduleSupport)
    {
        this.logging = logging!;
        this.remoteAssistanceStateController = remoteAssistanceStateController;
        this.remoteAssistanceWindow = remoteAssistanceWindow;
        this.remoteAssistanceToggleBlockade = remoteAssistanceToggleBlockade;
        this.remoteAssistanceVisibilityProvider = remoteAssistanceVisibilityProvider;
        this.confirmationService = confirmationService;
        this.webViewAvailabilityChecker = webViewAvailabilityChecker;
        this.preferenceProvider = preferenceProvider;
        this.stringResolver = stringResolver;
        this.usageLogger = remoteAssistanceUsageLogger;
    }

    public RemoteAssistanceToggleState State
    {
        get => remoteAssistanceToggleState;
        set
        {
            // Assigning the same value is a no-op, so no log line and no event are produced and
            // subscribers only see real transitions.
            if (remoteAssistanceToggleState == value)
            {
                return;
            }

            remoteAssistanceToggleState = value;
            Log($"State = {State}");

            // OnRemoteAssistanceToggleStateChanged, subscribed in Initialize, receives this event
            // and updates the command's appearance.
            PublishEvent(new RemoteAssistanceToggleStateChangedEvent { NewRemoteAssistanceToggleState = value });
        }
    }

    public override void Initialize()
    {
        // Read before the command is created, because IsToggleAvailable uses it as soon as the
        // command is evaluated.
        isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
        InitializeCommands();
        // The lock's predicates start reporting from here, and CanToggle reads the lock's
        // IsLocked.
        remoteAssistanceToggleBlockade.Value.Initialize();
        RegisterViewFactory<RemoteAssistanceToggleView, RemoteAssistanceToggleViewModel>("RemoteAssistanceToggleView", "ReusablePartRegion");
        SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
        SubscribeToEvent<RemoteAssistanceWindowClosedEvent>(OnRemoteAssistanceWindowClosed);
        SubscribeToEvent<RemoteAssistanceWindowOpenedEvent>(OnRemoteAssistanceWindowOpened);
        // Both RefreshCommand overloads run on the dispatcher thread, because they change the UI
        // command; the other handlers use the default thread.
        SubscribeToEvent<RemoteAssistanceVisibilityChangedEvent>(RefreshCommand, EventThread.Dispatcher);
        SubscribeToEvent<RemoteAssistanceToggleLockStateChangedEvent>(RefreshCommand, EventThread.Dispatcher);
        SubscribeToEvent<RemoteAssistanceToggleStateChangedEvent>(OnRemoteAssistanceToggleStateChanged);
    }

    private void InitializeCommands()
    {
        // ExecuteToggle runs the command, CanToggle enables it only while the lock is open, and
        // IsToggleAvailable controls whether it is offered at all.
        toggleCommand = new UICommand(ExecuteToggle, CanToggle, IsToggleAvailable)
        {
            Id = "RemoteAssistanceMode.ExecuteToggle",
            LabelKey = "String.Command.MenuAndToolBar.RemoteAssistance.Toggle.TurnOn",
            DescriptionKey = "String.Command.MenuAndToolBar.RemoteAssistance.Toggle.TurnOn",
            GraphicKey = "Action.RemoteAssistance",
        };

        RegisterCommand(toggleCommand);
    }

    /// <summary>
    /// Acts as a switch: from any state other than Off it asks the controller to turn off. From Off
    /// it either shows the WebView2 prompt or sets Initializing and starts the session.
    /// </summary>
    private void ExecuteToggle()
    {
        Log($"State = {State}");

        if (State != RemoteAssistanceToggleState.Off)
        {
            remoteAssistanceStateController.Value.TurnOff();
            return;
        }
        
        // Clears any choice left from an earlier prompt, so the check after ShowModal sees only
        // this prompt's result.
        openWebsite = false;

        // When WebView2 is missing, the session is not started. The user may only choose to open
        // the installer website, and State stays Off.
        if (!webViewAvailabilityChecker.Value.IsAvailable())
        {
            confirmationService.Value.Builder()
                .WithCommands(CreateDisclaimerCommands())
                .UseConfirmationView("WebViewAvailabilityView")
                .ShowModal();

            if (openWebsite)
            {
               OpenExternalBrowser();
            }

            LogLibraryUsed();
            return;
        }

        // Initializing is set before TurnOn, because OnRemoteAssistanceWindowOpened throws unless
        // the state is already Initializing.
        State = RemoteAssistanceToggleState.Initializing;
        LogLibraryUsed();
        remoteAssistanceStateController.Value.TurnOn();
    }

    private void LogLibraryUsed()
    {
        string? webViewVersion = webViewAvailabilityChecker.Value.GetVersion();
        // A null version means WebView2 was not found, so this logs WindowsMediaPlayer; any
        // version string logs WebView2 along with that version.
        VideoLibraryUsed videoLibrary = webViewVersion == null ? VideoLibraryUsed.WindowsMediaPlayer : VideoLibraryUsed.WebView2;
        usageLogger.Value.LogVideoLibraryUsedEvent(videoLibrary, webViewVersion);
    }

    /// <summary>
    /// Both buttons are always enabled; only "Continue" has an effect, by setting openWebsite,
    /// while "Cancel" does nothing and leaves openWebsite false.
    /// </summary>
    private List<IUICommand> CreateDisclaimerCommands()
    {
        return new List<IUICommand>
        {
            new UICommand(ShowWebView2Info, () => true)
            {
                Id = "Continue",
                IsPreferred = true,
                LabelKey = "String.Ra.WebView2Missing.Install",
            },
            new UICommand(() => { }, () => true)
            {
                Id = "Cancel",
                LabelKey = "String.Ra.WebView2Missing.Cancel",
            },
        };
    }

    private void ShowWebView2Info()
    {
        openWebsite = true;
    }

    private void OpenExternalBrowser()
    {
        string webViewInstallerWebsiteAddress = stringResolver.Value.GetString(installerWebsiteAdressKey);
        // Runs the command registered under "OpenWebsite" with the resolved address as its
        // parameter.
        GetCommand("OpenWebsite").Execute(webViewInstallerWebsiteAddress);
    }

    private bool CanToggle()
    {
        return !remoteAssistanceToggleBlockade.Value.IsLocked;
    }
    
    private bool IsToggleAvailable()
    {
        // The command is available only while remote assistance is visible and
        // isTelririaProgrammerInRemote was false at Initialize.
        return remoteAssistanceVisibilityProvider.Value.IsVisible && !isTelririaProgrammerInRemote;
    }
 
    private void RefreshCommand(RemoteAssistanceVisibilityChangedEvent e)
    {
        toggleCommand.Refresh();
    }
    /// <summary>
    /// When the lock engages, the description is cleared. It is set again only when
    /// OnRemoteAssistanceToggleStateChanged next runs, not when the lock is released.
    /// </summary>
    private void RefreshCommand(RemoteAssistanceToggleLockStateChangedEvent e)
    {
        if (e.IsLocked)
        {
            toggleCommand.DescriptionKey = null;
        }

        toggleCommand.Refresh();
    }

    private void OnRemoteAssistanceWindowOpened(RemoteAssistanceWindowOpenedEvent e)
    {
        // The window may only open after ExecuteToggle has set Initializing; in any other state
        // this throws, for example "RemoteAssistanceWindowOpenedEvent when in state=Off. Expected
        // state=Initializing".
        ThrowIfNotInState(RemoteAssistanceToggleState.Initializing, nameof(RemoteAssistanceWindowOpenedEvent));
        Log(string.Empty);
        State = RemoteAssistanceToggleState.On;
    }

    private void OnRemoteAssistanceToggleStateChanged(RemoteAssistanceToggleStateChangedEvent e)
    {
        // Checked for Initializing, On and UIStateOff. The TurnOff text and the active graphic
        // apply only to On, so Initializing shows as checked but still labelled TurnOn.
        toggleCommand.IsChecked = e.NewRemoteAssistanceToggleState != RemoteAssistanceToggleState.Off;

        toggleCommand.DescriptionKey = e.NewRemoteAssistanceToggleState == RemoteAssistanceToggleState.On
            ? "String.Command.MenuAndToolBar.RemoteAssistance.Toggle.TurnOff"
            : "String.Command.MenuAndToolBar.RemoteAssistance.Toggle.TurnOn";

        toggleCommand.LabelKey = toggleCommand.DescriptionKey;
        toggleCommand.GraphicKey = e.NewRemoteAssistanceToggleState == RemoteAssistanceToggleState.On
            ? "Action.RemoteAssistance.Active"
            : "Action.RemoteAssistance";

        toggleCommand.Refresh();
    }

    private void OnRemoteAssistanceWindowClosed(RemoteAssistanceWindowClosedEvent e)
    {
        // A closed window moves the toggle to UIStateOff rather than Off; Off is reached only when
        // the controller reports OffState.
        this.State = RemoteAssistanceToggleState.UIStateOff;
    }

    private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
    {
        // Cleanup with the window already closed goes straight to UIStateOff. If the window is
        // still open, OnRemoteAssistanceWindowClosed sets UIStateOff later.
        if (e.NewState is CleanupState && !remoteAssistanceWindow.Value.IsOpened)
        {
            this.State = RemoteAssistanceToggleState.UIStateOff;
            // The State setter publishes only on a change, while this publish always runs, so
            // subscribers get a UIStateOff event even if State was already UIStateOff.
            PublishEvent(new RemoteAssistanceToggleStateChangedEvent
            {
                NewRemoteAssistanceToggleState = RemoteAssistanceToggleState.UIStateOff
            });
        }
        else if (e.NewState is OffState)
        {
            this.State = RemoteAssistanceToggleState.Off;
        }
    }

    private void ThrowIfNotInState(RemoteAssistanceToggleState state, string errorMessage = "")
    {
        if (State != state)
        {
            throw new InvalidOperationException($"{errorMessage} when in state={State}. Expected state={state}");
        }
    }

    private void Log(string message, [CallerMemberName] string methodName = "")
    {
        // CallerMemberName fills in the calling method's name, giving lines such as
        // "[RemoteAssistanceToggleModule::ExecuteToggle] State = Off".
        this.Log().Debug($"[{nameof(RemoteAssistanceToggleModule)}::{methodName}] {message}");
    }
}
