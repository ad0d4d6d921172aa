/*
 * Shows a notification's view in a host window created by name, either modal or modeless, and
 * owned by the innermost open dialog or else by the root window. Before the window is shown,
 * one-shot handlers are attached that announce the first render, optionally hide and center the
 * window, and on close reactivate the owner, clear the window and run the caller's callback.
 * Modeless windows are tracked so that a view about to open can close those whose view models ask
 * for it. Subclasses can change how windows are found or created and can hook in before and after
 * showing.
 */
namespace Galmeria.Phoenix.CommonUI;

using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

[Export("DefaultPopupHandler", typeof(IPopupWindowAction), IsSingleton = true)]
internal class PopupWindowAction : IPopupWindowAction, ILoggable
{
    /// <summary>
    /// Static, so it is shared by every instance; only its NativeThreadId values are read, when a
    /// modal window closes with no owner.
    /// </summary>
    protected static readonly Dictionary<int, NewUIThreadInfo> additionalUIThreadsInfo = new();
    /// <summary>
    /// Holds modeless windows from Show until their Closed handler runs, and modal windows are
    /// never added.
    /// </summary>
    private readonly List<IPhoenixWindow> activeModelessWindows = new();
    private readonly IEventAggregator eventAggregator;
    private readonly IHostWindowFactory hostWindowFactory;
    private readonly IWindowInteroperabilityHelper windowHelper;

    private readonly Lazy<ILogging<PopupWindowAction>>? logging;
    /// <summary>
    /// The optional logger is resolved on first access, and this is null when none was supplied.
    /// </summary>
    public ILogging? Logging => logging?.Value;

    [ImportingConstructor]
    internal PopupWindowAction(IEventAggregator eventAggregator,
                              IHostWindowFactory hostWindowFactory,
                              IWindowInteroperabilityHelper windowHelper,
                              [Instance(IsOptional = true)] Lazy<ILogging<PopupWindowAction>>? logging = null)
    {
        this.logging = logging;
        this.eventAggregator = eventAggregator;
        this.hostWindowFactory = hostWindowFactory;
        this.windowHelper = windowHelper;
    }

    public void OptionallyCloseExistingNotificationsBeforeOpeningNewOne(BeforeNewViewActivatedEvent e)
    {
        // Closes the tracked modeless windows that ask to close before the view named in the event
        // opens.
        OnNewViewOpening(e);
    }

    public virtual void CleanupOnApplicationShutdown()
    {

    }

    public virtual void Show(IPhoenixNotification phoenixNotification, Action? callback)
    {
        // A view that already has a dialog result gets no window, but the callback still runs.
        if (IsAlreadyClosed(phoenixNotification))
        {
            callback?.Invoke();
            return;
        }

        IPhoenixWindow wrapperWindow = GetWindow(phoenixNotification);

        // Handlers are attached before the window is shown, so the close and render events are
        // caught for modal windows too.
        PrepareWindow(wrapperWindow, callback, phoenixNotification.IsModal, phoenixNotification.CenterToShell);

        ShowWindow(wrapperWindow, phoenixNotification.IsModal);
    }

    private static bool IsAlreadyClosed(IPhoenixNotification context)
    {
        if (DialogExtensions.GetDialogResult((DependencyObject)context.Content) != null)
        {
            //window was closed via FlowService. Dont need to create it.
                return true;
            }
        return false;
    }

    private void PrepareWindow(IPhoenixWindow wrapperWindow, Action? callback, bool isModal, bool center)
    {
        wrapperWindow.Closed += OnWrapperWindowClosed;

        // Declared before it is assigned so the lambda can unsubscribe itself, which publishes the
        // rendered event only once per window.
        EventHandler? notifyOnRendered = null;
        notifyOnRendered = (s, e) =>
        {
            if (((IPhoenixWindow)s).Content is IView view)
            {
                eventAggregator.Publish(new NotificationRenderedToUserEvent { ViewName = view.Name });
            }

            ((IPhoenixWindow)s).ContentRendered -= notifyOnRendered;
        };
        wrapperWindow.ContentRendered += notifyOnRendered;

        // Centering happens on the first size change and again on the first render, and the window
        // stays transparent until that render.
        if (center)
        {
            wrapperWindow.SizeChanged += OnWrapperWindowSizeChanged;
            HideWindowUntilRendered(wrapperWindow, true);
        }

        IPhoenixWindow wrapperWindowOwner = FindWindowOwner();
        // A minimized owner is restored first, so the popup does not open over a hidden parent.
        if (wrapperWindowOwner.WindowState == WindowState.Minimized)
        {
            wrapperWindowOwner.WindowState = WindowState.Normal; //restore parent if minimized.
        }
        wrapperWindow.Owner = wrapperWindowOwner;

        PopupWindowActionDiagnostics.AfterWindowOwnerAttached(this.Log(), wrapperWindow.AsWindow);

        void OnWrapperWindowClosed(object o, EventArgs e)
        {
            wrapperWindow.Closed -= OnWrapperWindowClosed;
            IPhoenixWindow owner = wrapperWindow.Owner;
            if (owner != null)
            {
                // Activating the owner's owner and then the owner leaves the direct owner in front
                // once the popup is gone.
                owner.Owner?.Activate();
                owner.Activate();

            }
            else
            {
                if (isModal)
                {
                    // With multiple popops active, and they shut in a different order than they where opened, our window owners might be closed. In that case we will default to bring the visible popup window to the front
                    windowHelper.MoveActiveOrAppWindowToForeground(additionalUIThreadsInfo.Values.Select(x => x.NativeThreadId));
                }
            }

            // Content and DataContext are cleared before the callback, so the closed window no
            // longer refers to the view or the notification.
            wrapperWindow.Content = null;
            wrapperWindow.DataContext = null;
            activeModelessWindows.Remove(wrapperWindow);
            callback?.Invoke();
        }

        void OnWrapperWindowSizeChanged(object o, SizeChangedEventArgs e)
        {
            PopupWindowActionDiagnostics.CenteringDueToSizeChanged(this.Log(), wrapperWindow.AsWindow);
            wrapperWindow.SizeChanged -= OnWrapperWindowSizeChanged;
            CenterWindowToParent(wrapperWindow);
        }
    }

    protected void HideWindowUntilRendered(IPhoenixWindow wrapperWindow, bool callCenterWindowToParent)
    {
        // The current opacity, for example 0.9, is kept, set to 0, and restored to 0.9 on the
        // first render.
        var windowOpacity = wrapperWindow.Opacity;
        wrapperWindow.Opacity = 0;
        wrapperWindow.ContentRendered += OnContentRendered;

        void OnContentRendered(object? s, EventArgs e)
        {
            wrapperWindow.ContentRendered -= OnContentRendered;
            wrapperWindow.Opacity = windowOpacity;
            if (callCenterWindowToParent)
            {
                PopupWindowActionDiagnostics.CenteringDueToContentRendered(this.Log(), wrapperWindow.AsWindow);
                CenterWindowToParent(wrapperWindow);
            }
        }
    }

    protected void ShowWindow(IPhoenixWindow wrapperWindow, bool isModal)
    {
        OnPreShowWindow(wrapperWindow);

        if (isModal)
        {
            wrapperWindow.ShowDialog();
        }
        else
        {
            wrapperWindow.Show();
            // Tracked only after Show, so OnNewViewOpening can close it later.
            this.activeModelessWindows.Add(wrapperWindow);
        }

        this.OnPostShowWindow(wrapperWindow);
    }

    protected virtual void OnPreShowWindow(IPhoenixWindow wrapperWindow)
    {

    }

    protected virtual void OnPostShowWindow(IPhoenixWindow wrapperWindow)
    {

    }

    protected IPhoenixWindow FindWindowOwner()
    {
        var windowList = FindAllWindows();

        PopupWindowActionDiagnostics.StartedFindingPopupWindowOwner(this.Log(), windowList.Select(x => x.AsWindow));

        // Only windows that are also WPF Window instances shown as dialogs count here, and casting
        // back to IPhoenixWindow works because each one came from the IPhoenixWindow list.
        var dialogWindows = windowList.OfType<Window>().Where(DialogExtensions.IsShownAsDialog).ToArray();
        // With no dialog open, the root window owns the popup. Otherwise the chosen dialog is the
        // one no other dialog names as its owner, so with dialog B owned by dialog A, B is
        // returned; Single throws if zero or several dialogs qualify.
        if (dialogWindows.Length == 0)
        {
            return FindRootWindow();
        }

        // Find the root dialog window
        return dialogWindows.Single(dialogWindow => !dialogWindows.Any(w => w.Owner == dialogWindow)) as IPhoenixWindow;
    }

    protected virtual IPhoenixWindow[] FindAllWindows()
    {
        return windowHelper.FindAllWindows();
    }

    protected virtual IPhoenixWindow FindRootWindow()
    {
        return windowHelper.FindRootWindow();
    }

    protected IntPtr AppWindowHandle => windowHelper.AppWindowHandle;

    private void CenterWindowToParent(IPhoenixWindow wrapperWindow)
    {
        windowHelper.CenterWindowToMain(wrapperWindow);
    }

    private void OnNewViewOpening(BeforeNewViewActivatedEvent e)
    {
        // A copy is filtered because Close raises the Closed handler, which removes the window
        // from activeModelessWindows.
        var r = this.activeModelessWindows.ToList().Where(w => IWantToBeClosedBeforeOpeningNewView(w, e));
        foreach (var window in r)
        {
            window.Close();
        }
    }

    private static bool IWantToBeClosedBeforeOpeningNewView(IPhoenixWindow window, BeforeNewViewActivatedEvent e)
    {
        // Each window's content is cast to IView, and a view model that is not ITransitionAware
        // keeps its window open.
        return ((IView)window.Content).ViewModel is ITransitionAware viewModel
               && viewModel.ShouldICloseBeforeOpeningNewView(e.ViewName, e.TargetRegion, e.IsPopupView);
    }

    protected IPhoenixWindow GetWindow(IPhoenixNotification notification)
    {
        IPhoenixWindow wrapperWindow = GetWrapperWindow(notification);
        // When the content is null, the host window keeps whatever content it was created with.
        if (notification.Content != null)
        {
            wrapperWindow.Content = notification.Content;
        }
        return wrapperWindow;
    }

    protected virtual IPhoenixWindow GetWrapperWindow(IPhoenixNotification notification)
    {
        return GetDefaultWindow(notification);
    }

    protected IPhoenixWindow GetDefaultWindow(IPhoenixNotification notification)
    {
        IPhoenixWindow wrapperWindow = CreateDefaultWindow(notification.HostViewName);

        // The notification itself becomes the window's DataContext.
        wrapperWindow.DataContext = notification;

        return wrapperWindow;
    }

    private IPhoenixWindow CreateDefaultWindow(string hostViewName) => hostWindowFactory.CreateHostByName(hostViewName);

    /// <summary>
    /// Groups a window with its owner handle, native thread id and callback.
    /// </summary>
    protected class NewUIThreadInfo
    {
        public NewUIThreadInfo(IPhoenixWindow window, IntPtr ownerHandle, IntPtr nativeThreadId, Action callback)
        {
            Window = window;
            OwnerHandle = ownerHandle;
            Callback = callback;
            NativeThreadId = nativeThreadId;
        }

        public IPhoenixWindow Window { get; }

        public IntPtr OwnerHandle { get; }

        public Action Callback { get; }

        public IntPtr NativeThreadId { get; }
    }
}
