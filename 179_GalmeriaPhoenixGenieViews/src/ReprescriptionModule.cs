/*
 * Handles represcription suggestions for this module and declares an empty ReprescriptionDone
 * event. Initialize builds a default helper from DefaultAllowList. When base default handling does
 * not claim an event, the module either asks the user with a dialog that cannot be cancelled or
 * represcribes automatically through that helper. Represcribe builds a fresh helper from the
 * current subscription's known causes. AskUserForReprescription passes on only cases with a
 * default known cause and returns Cancel when there are no cases. Initialize must run before
 * default handling, since the default helper is only assigned there.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Carries no payload, so only the event type itself has meaning.
    /// </summary>
    public class ReprescriptionDone : PhoenixEvent<ReprescriptionDone> { }

    [Export(new[] { typeof(IReprescriptionModule), typeof(IPhoenixModule) }, IsSingleton = true)]
    public class ReprescriptionModule : ReprescriptionModuleBase, ILoggable
    {
        private readonly ReprescriptionHelper.Factory represcriptionHelperFactory;
        protected readonly Lazy<ISettingsReprescriber> SettingsReprescriber;
        private readonly Lazy<ILogging<ReprescriptionModule>?>? logging;

        // Stays unset until Initialize runs; the automatic branch of DefaultEventHandling depends
        // on it.
        protected ReprescriptionHelper DefaultReprescriptionHelper { get; private set; }
        // Subclasses may override this to change which causes the default helper handles.
        protected virtual ReprescriptionCause[] DefaultAllowList => DefaultKnownCauses;

        public ILogging? Logging => logging?.Value;

        [ImportingConstructor]
        public ReprescriptionModule(
            Lazy<ISettingsReprescriber> settingsReprescriber,
            ReprescriptionHelper.Factory represcriptionHelperFactory,
            IModuleSupport moduleSupport,
            Lazy<IApplicationUsageLogging> applicationUsageLogging,
            [Instance(IsOptional = true)] Lazy<ILogging<ReprescriptionModule>?>? logging = null)
            : base(moduleSupport, applicationUsageLogging)
        {
            this.logging = logging;
            SettingsReprescriber = settingsReprescriber;
            this.represcriptionHelperFactory = represcriptionHelperFactory;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Built after base.Initialize, so any base setup is already done when the factory
            // runs.
            DefaultReprescriptionHelper = represcriptionHelperFactory(DefaultAllowList);
        }

        protected override void Represcribe(ReprescriptionSuggestedEvent e)
        {
            // A new helper is made for each suggestion, scoped to the subscriber's causes rather
            // than the default allow list.
            represcriptionHelperFactory(CurrentSubscription.KnownCauses)
                .Represcribe(e.FittingSessionId, e.ReprescriptionCases, false);
        }

        protected override ReprescribeSettingsConfirmationResult AskUserForReprescription(ReprescriptionSuggestedEvent e)
        {
            // Represcribe all represcription cases with a known cause:
            if (e.ReprescriptionCases?.Represcriptions?.Any() ?? false)
            {
                // Cases are filtered against DefaultKnownCauses. For example, with known causes
                // {A, B} and cases A, C, B, the user is asked about A and B only.
                ReprescriptionCause[] causesForAsking = DefaultKnownCauses;
                return SettingsReprescriber.Value.AskUserForReprescription(new ReprescribeConfirmationConfig
                {
                    Cases = new ReprescriptionCases
                    {
                        Represcriptions = e.ReprescriptionCases.Represcriptions.Where(x => causesForAsking.Contains(x.Cause)).ToArray()
                    }
                });
            }

            // Reached when the cases, or their list of represcriptions, are null or empty.
            this.Log().Error("The represcription causes must be set in this scenario.");
            return ReprescribeSettingsConfirmationResult.Cancel;
        }

        /// <param name="e">ReprescriptionSuggestedEvent parameter.</param>
        /// <returns>True means event handled.</returns>
        protected override bool DefaultEventHandling(ReprescriptionSuggestedEvent e)
        {
            // A true result from the base means the event is already handled, so neither asking
            // nor automatic represcription happens.
            if (base.DefaultEventHandling(e))
            {
                return true;
            }

            // TRUE when requesting represcribing done by user consent
            if (ShouldAskForReprescription(e))
            {
                // Represcription done by user consent.
                SettingsReprescriber.Value.AskUserForReprescription(new ReprescribeConfirmationConfig
                {
                    CanCancel = false,
                    Cases = e.ReprescriptionCases
                });
            }
            else
            {
                // No represcription consent. Represcription done automated.
                DefaultReprescriptionHelper.Represcribe(e.FittingSessionId, e.ReprescriptionCases, false);
            }

            // Returns true on both paths, and the result of the user prompt is discarded.
            return true;
        }
    }
}
