/*
 * Starts the core dump flow for a fitting session once a connection to that session completes.
 * Initialize subscribes to ConnectCompletedEvent on the UI thread, and the handler passes the
 * event's session id to the flow processor.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.RemoteAssistance.Api;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class CoreDumpLoggingModule : IPhoenixModule
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ICoreDumpFlowProcessor coreDumpFlowProcessor;
        private readonly IFittingContextController fittingContextController;

        [ImportingConstructor]
        public CoreDumpLoggingModule(IEventAggregator eventAggregator, ICoreDumpFlowProcessor coreDumpFlowProcessor, IFittingContextController fittingContextController)
        {
            this.eventAggregator = eventAggregator;
            this.coreDumpFlowProcessor = coreDumpFlowProcessor;
            this.fittingContextController = fittingContextController;
        }

        public void Initialize()
        {
            eventAggregator.Subscribe<ConnectCompletedEvent>(OnConnectCompleted, EventThread.UiThread);
        }

        private void OnConnectCompleted(ConnectCompletedEvent connectCompletedEventArgs)
        {
            // Only events for the session of the current fitting context start the flow; events
            // for other sessions are ignored. When there is no current context the left side
            // evaluates to null.
            if (fittingContextController.GetCurrentContext()?.FittingSessionId == connectCompletedEventArgs.FittingSessionId)
            {
                coreDumpFlowProcessor.StartCoreDumpFlow(connectCompletedEventArgs.FittingSessionId);
            }
        }
    }
}
