/*
 * Handles switch-patient-completed events through the base class's lock-and-cache logic.
 * Initialize subscribes the base OnEvent, so events arriving while the handler is locked are held
 * until the last Unlock. ProcessEvent then passes the event to the office event handler. The
 * handler has medium priority and applies only to SwitchPatientCompleted office events.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers
{
    [Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
    [Export(typeof(ILockableOfficeHandler), IsSingleton = true)]
    internal class NoahSwitchPatientCompletedHandler : NoahEventHandlerBase<NoahSwitchPatientCompletedEvent>, IBusinessLogicEventHandler
    {
        private readonly IOfficeEventHandler officeEventHandler;
        private readonly IEventAggregator eventAggregator;

        public override LockableOfficePriority LockableOfficePriority => LockableOfficePriority.MEDIUM;

        protected override NoahEventType EventType => NoahEventType.SwitchPatientCompleted;

        [ImportingConstructor]
        public NoahSwitchPatientCompletedHandler(
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IOfficeEventHandler> officeEventHandler,
            ILogging<NoahSwitchPatientCompletedHandler> logger) : base(logger)
        {
            // Both Lazy dependencies are resolved as soon as the handler is constructed.
            this.eventAggregator = eventAggregator.Value;
            this.officeEventHandler = officeEventHandler.Value;
        }

        public void Initialize(Func<FittingContext> fittingContext)
        {

            // No events reach this handler until Initialize has run.
            eventAggregator.Subscribe<NoahSwitchPatientCompletedEvent>(OnEvent, EventThread.Other); ;
        }

        protected override void ProcessEvent(NoahSwitchPatientCompletedEvent e)
        {
            // Skips a null event, so nothing is forwarded to the office handler.
            if(e != null)
            {
                officeEventHandler.ProcessNoahEvent(e);
            }
        }
    }
}
