/*
 * Closes a fitting session's action pools when a SessionClosedEvent is published, handling it on
 * the publisher's thread. Both the session's own pool and its callback pool are closed.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.Application.BusinessTierFacade;

[Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
internal class SessionClosedEventHandler : IBusinessLogicEventHandler
{
    private readonly IEventAggregator eventAggregator;
    private readonly IActionQueue actionQueue;

    [ImportingConstructor]
    public SessionClosedEventHandler(IEventAggregator eventAggregator, IActionQueue actionQueue)
    {
        this.eventAggregator = eventAggregator;
        this.actionQueue = actionQueue;
    }

    public void Initialize(Func<FittingContext> fittingContext)
    {
        eventAggregator.Subscribe<SessionClosedEvent>(OnSessionClosed, EventThread.PublisherThread);
    }

    private void OnSessionClosed(SessionClosedEvent e)
    {
        actionQueue.CloseActionPool(e.FittingSessionId);
        // The callback pool id is the session id with "/CALLBACK" appended, so a session "abc"
        // gives "abc/CALLBACK".
        actionQueue.CloseActionPool(e.FittingSessionId + "/CALLBACK");
    }
}
