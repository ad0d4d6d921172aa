/*
 * Reacts to smart speaker module change events for the current fitting session by recording the
 * affected sides, notifying registered callbacks and asking the connect manager to disconnect
 * those sides. DisconnectedSides accumulates sides across events and shrinks when a
 * ConnectedSidesChangedEvent reports a side as newly connected, which also re-arms that side's
 * one-shot guard. IsSpecialHandling stops the per-side path from disconnecting automatically,
 * leaving that to DisconnectInstruments, and lets events from other sessions still record their
 * side. Initialize must run before events arrive, because it assigns the empty array the side
 * bookkeeping builds on.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect;

[Export(typeof(ISmartSpeakerModuleEventHandler), typeof(IPhoenixModule), IsSingleton = true)]
public class SmartSpeakerModuleEventHandler : Module, ISmartSpeakerModuleEventHandler
{
    /// <summary>
    /// Multicast delegates: the same callback can be added twice and is then invoked twice, and
    /// removal takes out its last occurrence.
    /// </summary>
    private Action<SmartSpeakerModuleChangedEvent> subscriptions;
    private Action<SmartSpeakerModuleChangedBinauralEvent> binauralSubscriptions;
    private readonly Lazy<IFittingSupport> fittingSupport;
    private readonly Lazy<IConnectManager> connectManager;
    /// <summary>
    /// Per-side guard: once a side's event has been handled it stays true until that side
    /// reconnects, so repeated events for the side are ignored.
    /// </summary>
    private Sideable<bool> wasEventRaised;

    public StrictSide[] DisconnectedSides { get; set; }

    public bool IsSpecialHandling { get; set; }

    [ImportingConstructor]
    public SmartSpeakerModuleEventHandler(IModuleSupport moduleSupport, Lazy<IFittingSupport> fittingSupport, Lazy<IConnectManager> connectManager) : base(moduleSupport)
    {
        this.fittingSupport = fittingSupport;
        this.connectManager = connectManager;
        wasEventRaised = new Sideable<bool>();
    }

    public override void Initialize()
    {
        SubscribeToEvent<SmartSpeakerModuleChangedEvent>(OnSmartSpeakerModuleChangedEvent, EventThread.Background);
        SubscribeToEvent<SmartSpeakerModuleChangedBinauralEvent>(OnSmartSpeakerModuleChangedBinauralEvent, EventThread.Background);
        SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent, EventThread.Background);

        DisconnectedSides = Array.Empty<StrictSide>();
    }

    public void Subscribe(Action<SmartSpeakerModuleChangedEvent> subscriptionAction)
    {
        if (subscriptionAction == null)
        {
            throw new ArgumentNullException(nameof(subscriptionAction), "Subscription data missing");
        }

        subscriptions += subscriptionAction;
    }

    public void Subscribe(Action<SmartSpeakerModuleChangedBinauralEvent> subscriptionAction)
    {
        if (subscriptionAction == null)
        {
            throw new ArgumentNullException(nameof(subscriptionAction), "Subscription data missing");
        }

        binauralSubscriptions += subscriptionAction;
    }

    public void Unsubscribe(Action<SmartSpeakerModuleChangedEvent> subscriptionAction)
    {
        if (subscriptionAction == null)
        {
            throw new ArgumentNullException(nameof(subscriptionAction), "Subscription data missing");
        }

        subscriptions -= subscriptionAction;
    }

    public void Unsubscribe(Action<SmartSpeakerModuleChangedBinauralEvent> subscriptionAction)
    {
        if (subscriptionAction == null)
        {
            throw new ArgumentNullException(nameof(subscriptionAction), "Subscription data missing");
        }

        binauralSubscriptions -= subscriptionAction;
    }

    public void DisconnectInstruments()
    {
        // Uses the accumulated sides and the current session, the same call the per-side handler
        // makes when special handling is off.
        connectManager.Value.Disconnect(fittingSupport.Value.SessionId, DisconnectedSides, false, false, false);
    }

    private void OnSmartSpeakerModuleChangedEvent(SmartSpeakerModuleChangedEvent e)
    {
        // Events from another session never reach callbacks or trigger a disconnect; with special
        // handling their side is still recorded and so included in the next disconnect.
        if (e.FittingSessionId != fittingSupport.Value.SessionId)
        {
            if (IsSpecialHandling)
            {
                AddSides(e.Side);
            }

            return;
        }

        if (wasEventRaised.Value(e.Side))
        {
            return;
        }

        AddSides(e.Side);
        wasEventRaised.Assign(e.Side, true);
        // Callbacks run before the disconnect, which covers every recorded side, not only this
        // one: a left event followed by a right event disconnects [Left] and then [Left, Right].
        subscriptions?.Invoke(e);
        
        if (!IsSpecialHandling)
        {
            connectManager.Value.Disconnect(e.FittingSessionId, DisconnectedSides, false, false, false);
        }
    }

    private void OnSmartSpeakerModuleChangedBinauralEvent(SmartSpeakerModuleChangedBinauralEvent e)
    {
        if (e.FittingSessionId != fittingSupport.Value.SessionId)
        {
            return;
        }

        // Replaces the recorded sides instead of merging, leaves the per-side guards untouched and
        // disconnects regardless of IsSpecialHandling.
        DisconnectedSides = e.Sides;
        binauralSubscriptions?.Invoke(e);
        connectManager.Value.Disconnect(fittingSupport.Value.SessionId, DisconnectedSides, false, false, false);
    }

    private void OnConnectedSidesChangedEvent(ConnectedSidesChangedEvent e)
    {
        foreach (var side in e.NewlyConnectedSides())
        {
            wasEventRaised.Assign(side, false);
            // Dropping the side lets the next event for it be handled and keeps it out of later
            // disconnect requests.
            DisconnectedSides = DisconnectedSides.Where(s => !s.Equals(side)).ToArray();
        }
    }

    private void AddSides(StrictSide side)
    {
        if (!DisconnectedSides.Contains(side))
        {
            // Keeps the list free of duplicates; a new array is assigned, so a previously read
            // DisconnectedSides reference keeps its old contents.
            DisconnectedSides = DisconnectedSides.Concat(new[] { side }).ToArray();
        }
    }
}
