/*
 * Holds the services Noah event handlers need and wraps the calls they make. It builds and
 * publishes represcription-suggested events after audiogram or ACT changes, publishes
 * new-audiogram-handled events, forwards subscriptions and in-situ confirmation requests, and
 * evaluates named conditions from the condition catalog. Each dependency is Lazy and is resolved
 * on first use.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers
{
    [Export(typeof(INoahEventHandlerSupport), IsSingleton = true)]
    internal class NoahEventHandlerSupport : INoahEventHandlerSupport
    {
        public Lazy<IEventAggregator> EventAggregator { get; }
        public Lazy<IInsituConfirmationService> InsituConfirmationService { get; }
        public Lazy<IConditionCatalog> ConditionCatalog { get; }

        [ImportingConstructor]
        internal NoahEventHandlerSupport(
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IInsituConfirmationService> insituConfirmationService,
            Lazy<IConditionCatalog> conditionCatalog)
        {
            EventAggregator = eventAggregator;
            InsituConfirmationService = insituConfirmationService;
            ConditionCatalog = conditionCatalog;
        }



        /// <summary>
        /// Builds one represcription case for the user programs and, when isActImpacted is true, a
        /// second case for AOP_P3. For example, sides [Left] with isActImpacted true and
        /// actSpecificReprescription false give two cases: AudiometricScreening on Left's user
        /// programs, and HiSideActDependentDueToAct on Left's AOP_P3.
        /// </summary>
        public void RaiseReprescriptionSuggestedDueToChangedAudiogram(string fittingSessionId, StrictSide[] sides, bool isActImpacted, bool changedInOffice, bool actSpecificReprescription)
        {
            var userPrg = new Sideable<ProgramSlot[]>();
            var hiProg = new Sideable<ProgramSlot[]>();
            // Sides that are not listed remain unassigned in both Sideables.
            foreach (var side in sides)
            {
                userPrg.Assign(side, ProgramSlots.AllUserPrograms);
                hiProg.Assign(side, new[] { ProgramSlot.AOP_P3 });                
            }

            var normal = new ReprescriptionCase(ReprescriptionCause.AudiometricScreening, userPrg); // user programs
            // The flag selects a side-specific or an ACT-dependent cause; the case is always built
            // but is published only when the ACT is impacted.
            var actSpecific = new ReprescriptionCase(actSpecificReprescription ? ReprescriptionCause.HiSideSpecificDueToAct : ReprescriptionCause.HiSideActDependentDueToAct, hiProg); // hi side program

            var cases = new ReprescriptionCases()
            {
                Represcriptions = isActImpacted ? new[] { normal, actSpecific } : new[] { normal }
            };

            EventAggregator.Value.Publish(new ReprescriptionSuggestedEvent()
            {
                FittingSessionId = fittingSessionId,
                ReprescriptionCases = cases,
                OriginatesInNoah = changedInOffice
            }); ;
        }

        /// <summary>
        /// Always publishes a single HiSideSpecificDueToAct case for AOP_P3 on each listed side.
        /// </summary>
        public void RaiseReprescriptionSuggestedDueToChangedAct(string fittingSessionId, StrictSide[] sidesToReprescribe, bool changedInOffice)
        {
            var hiProg = new Sideable<ProgramSlot[]>();
            foreach (var side in sidesToReprescribe)
            {
                hiProg.Assign(side, new[] { ProgramSlot.AOP_P3 });
            }

            var actSpecific = new ReprescriptionCase(ReprescriptionCause.HiSideSpecificDueToAct, hiProg); // hi side program

            EventAggregator.Value.Publish(new ReprescriptionSuggestedEvent()
            {
                FittingSessionId = fittingSessionId,
                ReprescriptionCases = new ReprescriptionCases()
                {
                    Represcriptions = new[] { actSpecific }
                },
                OriginatesInNoah = changedInOffice
            });
        }

        /// <summary>
        /// Announces that a new audiogram was handled, with flags saying whether the audiogram and
        /// the ACT count as changed.
        /// </summary>
        public void RaiseNewAudiogramHandled(OfficeClientId officeClientId, bool countAudiogramAsChanged, bool countActAsChanged)
        {
            EventAggregator.Value.Publish(new NewAudiogramHandledEvent()
            { 
                ClientId = officeClientId, 
                AudiogramImpacted = countAudiogramAsChanged, 
                ActImpacted = countActAsChanged
            });
        }

        /// <summary>
        /// The subscription is selected by the type argument T, and the action is delivered on
        /// EventThread.Other.
        /// </summary>
        public void Subscribe<T>(Type eventType, Action<T> action) where T : PhoenixEvent<T>, new()
        {
            EventAggregator.Value.Subscribe(action, EventThread.Other);
        }

        public void RequestInSituConfirmation(bool blockingDialog)
        {
            InsituConfirmationService.Value.RequestConfirmation(blockingDialog);
        }

        public bool IsInSituAudiogramSelected()
        {
            return EvaluateCondition("IsInSituAudiogramSelected");
        }

        public bool IsInSituViewActive()
        {
            return EvaluateCondition("IsInSituActive");
        }

        /// <summary>
        /// An unknown condition name yields false. A found condition is invoked with a null
        /// payload.
        /// </summary>
        private bool EvaluateCondition(string conditionName)
        {
            return ConditionCatalog.Value.TryGetCondition(conditionName, out var condition)
                && condition!(null);
        }
    }
}
