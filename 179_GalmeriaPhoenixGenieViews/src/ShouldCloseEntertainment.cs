using System;
using System.Linq;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support.Entertainment;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// Implements IShouldClose interface based on connection status changes
/// </summary>
public class ShouldCloseEntertainment : IShouldClose
{
    private readonly IEventAggregator eventAggregator;
    private readonly IProvideFittingSession provideFittingSession;
    private readonly IUiSynchronizationContext uiSynchronizationContext;
    private readonly IConnectManager connectManager;
    /// <summary>
    /// Guards ShouldClose and isForcedToClose. Force-close and connection updates can arrive from
    /// different threads.
    /// </summary>
    private readonly object lockObject = new ();
    /// <summary>
    /// Once set by a force-close or shutdown it stays set, so any later connection update keeps the
    /// screen closing.
    /// </summary>
    private bool isForcedToClose;
    private bool useWaitIndicator;
    private InstrumentConnectionStatus[] closeOnConnectionStatuses;

    /// <summary>
    /// Property used to determine whether the application should close
    /// </summary>
    public bool ShouldClose { get; protected set; }

    /// <summary>
    /// Event triggered when the UseWaitIndicator property changes
    /// </summary>
    public event EventHandler UseWaitIndicatorChanged;

    /// <summary>
    /// Event triggered when the ShouldClose property updates
    /// </summary>
    public event EventHandler ShouldCloseChanged;

    /// <summary>
    /// Method to clean up the subscriptions once they are not needed
    /// </summary>
    public void Cleanup()
    {
        // Called from HandleNewShouldCloseState as soon as closing is decided, so no further
        // events reach this instance after that. Calling it more than once is expected.
        this.UnsubscribeFromEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
        this.UnsubscribeFromEvent<ApplicationStatusChangedEvent>(this.OnApplicationStatusChanged);
        this.UnsubscribeFromEvent<ForceCloseEntertainmentEvent>(this.OnForceClose);
    }

    /// <summary>
    /// Property that indicates whether the loading animation is shown
    /// </summary>
    public bool UseWaitIndicator
    {
        get
        {
            return this.useWaitIndicator;
        }

        set
        {
            // The event fires only on a real change. Setting the same value twice raises nothing.
            if (value != this.useWaitIndicator)
            {
                this.useWaitIndicator = value;
                this.UseWaitIndicatorChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Constructor for ShouldCloseEntertainment
    /// </summary>
    /// <param name="uiSynchronizationContext">An object for the synchronization context in ui thread</param>
    /// <param name="eventAggregator">An event aggregator to subscribe and receive ConnectionStatusChanged event</param>
    /// <param name="provideFittingSession">An object that provides the session id</param>
    /// <param name="connectManager">An object that can provide the ConnectInfo against session id</param>
    /// <param name="closeOnConnectionStatuses">Statuses that should cause a close</param>
    public ShouldCloseEntertainment(
        IUiSynchronizationContext uiSynchronizationContext,
        IEventAggregator eventAggregator,
        IProvideFittingSession provideFittingSession,
        IConnectManager connectManager,
        params InstrumentConnectionStatus[] closeOnConnectionStatuses)
    {
        this.uiSynchronizationContext = uiSynchronizationContext;
        this.eventAggregator = eventAggregator;
        this.provideFittingSession = provideFittingSession;
        this.connectManager = connectManager;
        this.closeOnConnectionStatuses = closeOnConnectionStatuses;

        // Subscriptions start in the constructor, so events published before Evaluate is called
        // are already handled.
        this.SubscribeToEvent<ConnectionStatusChangedEvent>(this.OnConnectionStatusChanged);
        this.SubscribeToEvent<ApplicationStatusChangedEvent>(this.OnApplicationStatusChanged);
        this.SubscribeToEvent<ForceCloseEntertainmentEvent>(this.OnForceClose);

        // The backing field is set directly so no UseWaitIndicatorChanged fires before any handler
        // can be attached.
        this.useWaitIndicator = true;
    }

    /// <summary>
    /// Public method to evaluate ConnectInfo
    /// </summary>
    public void Evaluate()
    {
        // Pulls the current state on demand. This covers a connection that settled before the
        // subscriptions could see its event.
        var connectInfo = this.connectManager.GetConnectInfo(this.provideFittingSession.SessionId);
        ApplyConnectionInfo(connectInfo);
    }

    private void OnForceClose(ForceCloseEntertainmentEvent obj)
    {
        lock (lockObject)
        {
            this.Logger().Debug(
                $"{nameof(this.OnForceClose)}");
            this.isForcedToClose = true;
            this.ShouldClose = true;
            // Raises ShouldCloseChanged synchronously on the calling thread instead of posting it,
            // so shutdown does not wait for the UI queue.
            this.HandleNewShouldCloseState(false);
        }
    }

    private void OnConnectionStatusChanged(ConnectionStatusChangedEvent e)
    {
        // Events from other fitting sessions are ignored. Only the session id captured from the
        // provider at call time counts.
        if (!this.IsValidSession(e.FittingSessionId))
        {
            this.Logger().Info("Received ConnectionStatusChanged from different session than expected.");
            return;
        }

        ApplyConnectionInfo(e.ConnectionInfo);
    }

    private void ApplyConnectionInfo(Sideable<ConnectInfo> connectInfo)
    {
        // Both sides are evaluated outside the lock, since SideShouldClose may be overridden and
        // do extra work or logging.
        var left = SideShouldClose(connectInfo, StrictSide.Left);
        var right = SideShouldClose(connectInfo, StrictSide.Right);

        lock (this.lockObject)
        {
            this.Logger().Debug(
                $"{nameof(this.ApplyConnectionInfo)} " +
                $"left: [{connectInfo.Left?.ConnectionStatus}; {left}], " +
                $"right: [{connectInfo.Right?.ConnectionStatus}; {right}], " +
                $"isForcedToClose: {isForcedToClose}");

            // The flag is sticky. A later update where a side falls back from a closable status
            // cannot reopen the screen. Both sides must agree unless a force-close is pending.
            this.ShouldClose |= this.isForcedToClose || (left && right);
            // ShouldCloseChanged is posted to the UI thread on this path, so handlers run there
            // even when the status event came from elsewhere.
            this.HandleNewShouldCloseState(this.ShouldClose);
        }
    }

    /// <summary>
    /// Method to determine whether the application should close
    /// </summary>
    /// <param name="connectInfo">The connectInfo object filled with the sides to be handled</param>
    /// <param name="side">current side</param>
    /// <returns>A boolean value to determine whether the application should close</returns>
    protected virtual bool SideShouldClose(Sideable<ConnectInfo> connectInfo, StrictSide side)
    {
        // A side that is missing from the info returns true, so a one-sided fitting closes once
        // the present side qualifies. For example, left Connected and right absent closes.
        if (connectInfo.HasSide(side))
        {
            // An error on the info keeps the side open unless this side is Incompatible. In that
            // case the Incompatible status is judged on its own terms.
            if (connectInfo.IsInStatus(side, InstrumentConnectionStatus.Incompatible)
                || !connectInfo.HasError())
            {
                // Any status listed at construction counts as finished, such as Disconnected from
                // the factory. Otherwise only Connected does.
                if (!this.closeOnConnectionStatuses.Any(x => connectInfo.IsInStatus(side, x)))
                {
                    return connectInfo.IsInStatus(side, InstrumentConnectionStatus.Connected);
                }
            }
        }

        return true;
    }

    private void OnApplicationStatusChanged(ApplicationStatusChangedEvent e)
    {
        if (e.Status == ApplicationStatus.ShuttingDown)
        {
            // Shutdown reuses the force-close path, passing null because OnForceClose does not
            // read its argument.
            this.OnForceClose(null);
        }
    }

    private void HandleNewShouldCloseState(bool invokeShouldCloseChanged)
    {
        this.Logger().Debug(
            $"{nameof(this.HandleNewShouldCloseState)}, " +
            $"{nameof(this.ShouldClose)}: {this.ShouldClose}, " +
            $"{nameof(invokeShouldCloseChanged)}: {invokeShouldCloseChanged}");

        if (this.ShouldClose)
        {
            // Unsubscribes before notifying, so handlers that react to the close cannot trigger
            // another evaluation through these events.
            this.Cleanup();
            if (invokeShouldCloseChanged)
            {
                // Normal dispatcher priority puts the notification after already queued UI work.
                // ShouldClose is already true when the handler runs.
                this.uiSynchronizationContext.Post(() =>
                {
                    this.Logger().Debug($"{nameof(this.HandleNewShouldCloseState)}[Post]");
                    ShouldCloseChanged?.Invoke(this, EventArgs.Empty);
                }, DispatcherPriority.Normal);
            }
            else
            {
                ShouldCloseChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    private void SubscribeToEvent<TEventType>(Action<TEventType> action)
        where TEventType : PhoenixEvent<TEventType>, new()
    {
        // Handlers run on the creator thread, so the instance must be created on the thread that
        // should receive the events.
        this.eventAggregator.Subscribe(action, EventThread.CreatorThread);
    }

    private void UnsubscribeFromEvent<TEventType>(Action<TEventType> action)
        where TEventType : PhoenixEvent<TEventType>, new()
    {
        this.eventAggregator.Unsubscribe(action);
    }

    /// <summary>
    /// Uses an ordinal string comparison. A null id matches only a null session id.
    /// </summary>
    private bool IsValidSession(string id)
        => id == this.provideFittingSession.SessionId;
}
