/*
 * Forwards Noah disconnect requests to the office event handler. Initialize ignores the fitting
 * context and subscribes OnEvent to the event aggregator on the thread pool. ProcessEvent drops
 * null events and hands everything else to the office handler.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers
{
    [Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
    [Export(typeof(ILockableOfficeHandler), IsSingleton = true)]
    internal class NoahDisconnectRequestHandler : NoahEventHandlerBase<NoahDisconnectRequestEvent>, IBusinessLogicEventHandler
    {
        private readonly IOfficeEventHandler officeEventHandler;
        private readonly IEventAggregator eventAggregator;

        public override LockableOfficePriority LockableOfficePriority => LockableOfficePriority.Normal;
        protected override NoahEventType EventType => NoahEventType.DisconnectRequest;

        [ImportingConstructor]
        public NoahDisconnectRequestHandler(
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IOfficeEventHandler> officeEventHandler,
            [Instance(IsOptional = true)] ILogging<NoahDisconnectRequestHandler> logging)
            : base(logging)
        {
            // Both Lazy dependencies are resolved here in the constructor rather than on first
            // use, so creating this handler also creates the aggregator and the office handler.
            this.eventAggregator = eventAggregator.Value;
            this.officeEventHandler = officeEventHandler.Value;
        }

        public void Initialize(System.Func<FittingContext> fittingContext)
        {
            // EventThread.ThreadPool asks the aggregator to deliver events on the thread pool
            // rather than on the publisher's thread.
            this.eventAggregator.Subscribe<NoahDisconnectRequestEvent>(this.OnEvent, EventThread.ThreadPool);
        }

        protected override void ProcessEvent(NoahDisconnectRequestEvent e)
        {
            if (e == null)
            {
                return;
            }
            
            this.officeEventHandler.ProcessNoahEvent(e);
        }
    }
}
