/*
 * Saves instrument logging data for the current fitting session when the data is reported ready.
 * Initialize keeps the context accessor and subscribes to InstrumentLoggingDataReadyEvent on the
 * UI thread. The handler checks the event against the current context, builds a localized
 * description, and passes it with the session and client ids to the session manager.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
    internal class InstrumentDataLoggingDataReady : IBusinessLogicEventHandler
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ILocalizationTextProvider localizationTextProvider;
        private readonly ISessionManager sessionManager;

        /// <summary>
        /// Set in Initialize before the subscription is made, so it is assigned whenever the
        /// handler runs. It is invoked again at each use and gives the context as it is at that
        /// moment.
        /// </summary>
        private Func<FittingContext> CurrentContext { get; set; }

        [ImportingConstructor]
        public InstrumentDataLoggingDataReady(IEventAggregator eventAggregator, ILocalizationTextProvider localizationTextProvider,
            ISessionManager sessionManager)
        {
            this.eventAggregator = eventAggregator;
            this.localizationTextProvider = localizationTextProvider;
            this.sessionManager = sessionManager;
        }

        public void Initialize(Func<FittingContext> fittingContext)
        {
            CurrentContext = fittingContext;
            eventAggregator.Subscribe<InstrumentLoggingDataReadyEvent>(OnInstrumentLoggingDataReady, EventThread.UiThread);
        }

        private void OnInstrumentLoggingDataReady(InstrumentLoggingDataReadyEvent eventData)
        {
            // Events for another session are dropped. Events that arrive while no client is set
            // are dropped too, because the client id is part of what gets saved.
            if (!CurrentContext().FittingSessionId.Equals(eventData.FittingSessionId))
            {
                return;
            }

            if (CurrentContext().ClientId == null)
            {
                return;
            }

            LocalizedFittingInformation localizedFittingInformation = GetLocalizedFittingInformation();

            sessionManager.SaveInstrumentLoggingData(eventData.FittingSessionId, CurrentContext().ClientId.ToString(), localizedFittingInformation);
        }

        /// <summary>
        /// Only the common information is filled: a single DataLogging entry holding the localized
        /// text for the text id. The left and right side arrays are set empty rather than null.
        /// </summary>
        private LocalizedFittingInformation GetLocalizedFittingInformation()
        {
            string dataLoggingInfoTextId = "String.SaveSession.DataLoggingInformation";
            string dataLoggingInfoText = localizationTextProvider.GetText(dataLoggingInfoTextId);
            var  localizedFitting= new LocalizedFittingInformation();

            localizedFitting.CommonInformation = new[]
            {
                new LocalizedInformation
                {
                     InformationType = LocalizedInformationType.DataLogging,
                     Information = dataLoggingInfoText
                }
            };

            localizedFitting.Information = new Sideable<LocalizedInformation[]> { Left = Array.Empty<LocalizedInformation>(), Right = Array.Empty<LocalizedInformation>() };
            return localizedFitting;
        }

    }
}
