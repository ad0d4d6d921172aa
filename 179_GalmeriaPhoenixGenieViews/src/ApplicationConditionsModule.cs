/*
 * Registers named boolean conditions that other code looks up by string key, each computed from
 * the current selection, a stored preference, a cached flow flag, or by combining other registered
 * conditions. It also tracks the user flow. Each flow transition recomputes whether the QuickTools
 * step is active and publishes that value. Each remote assistance on/off change publishes a
 * suggestion to refresh application state transitions. The cached QuickTools flag is only written
 * by the transition handler, so the IsInQuickTools condition reads false until the first
 * transition arrives.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    internal class ApplicationConditionsModule : Module
    {
        /// <summary>
        /// Serves two roles: the preference category read for the QuickTools enable setting, and
        /// the value searched for in the user flow state.
        /// </summary>
        private const string QuickToolsStep = "QuickTools";

        [ImportingConstructor]
        public ApplicationConditionsModule(Lazy<IPreferenceManager> preferenceManager, 
            Lazy<ISelectionSupport> selectionSupport,
            IModuleSupport moduleSupport) : base(moduleSupport)
        {
            this.preferenceManager = preferenceManager;
            this.selectionSupport = selectionSupport;
        }

        public override void Initialize()
        {
            // Lookups use the registered string key, so callers query
            // "HcpSingleClientOrSingleSessionSelected", which maps to HcpSingleClientSelected.
            RegisterCondition("HcpSingleClientOrSingleSessionSelected", HcpSingleClientSelected);
            RegisterCondition("SessionHasInstruments", SessionHasInstruments);
            RegisterCondition("QuickToolsEnabledForClient", IsQuickToolEnabledForClient);
            RegisterCondition("IsInQuickTools", IsInQuickTools);
            RegisterCondition("IsTinnitusAvailable", IsTinnitusAvailable);

            SubscribeToEvent<UserFlowStateTransitionEvent>(OnUserFlowStateTransition);
			SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
		}

        /// <summary>
        /// The HCP condition's result wins whenever it can be evaluated, even if false.
        /// ClientSelected is consulted only when the HCP one cannot be evaluated, and false results
        /// when neither can.
        /// </summary>
        private bool HcpSingleClientSelected(object arg)
        {
            // First check if a session within a client, i.e. HCP context, is selected
            if (TryEvaluateCondition("HcpClientOrSessionSelected", arg, out bool hcpSessionSelected))
            {
                return hcpSessionSelected;
            }

            // If not we check if a client in general is selected
            if (TryEvaluateCondition("ClientSelected", arg, out bool clientSelected))
            {
                return clientSelected;
            }

            return false;
        }

        private bool SessionHasInstruments(object arg)
        {
            return selectionSupport.Value.HasAnyInstrument;
        }

        private bool IsQuickToolEnabledForClient(object arg)
        {
            bool isSessionDefined = EvaluateCondition("SessionDefined", arg, false);
            PreferencePath quicktoolDefaultIsOn = new PreferencePath() { Category = QuickToolsStep, Element = "QuickToolsEnable" };
            // The non-short-circuit & reads the preference even when no session is defined. The
            // result is true only when the preference is on and a session is defined.
            return preferenceManager.Value.GetPreference<bool>(quicktoolDefaultIsOn) & isSessionDefined;
        }

        private bool IsInQuickTools(object arg)
        {
            return isInQuickTools;
        }

        private bool IsTinnitusAvailable(object arg)
        {
            // Each lookup defaults to false when it cannot be evaluated, so any unavailable
            // condition makes the result false.
            bool remoteOff = EvaluateCondition("RemoteAssistanceDisabled", arg, false);
            bool remoteAvailable = EvaluateCondition("IsTinnitusSupportedAndEnabled", arg, false);
            bool isTelririaProgrammerInOffsiteSession = EvaluateCondition("IsTelririaProgrammerInOffsiteSession", arg, false);

            // For example, remote off, tinnitus supported and a Telriria programmer in an offsite
            // session gives true && true && !true, which is false.
            return remoteOff && remoteAvailable && !isTelririaProgrammerInOffsiteSession;
        }

        private void OnUserFlowStateTransition(UserFlowStateTransitionEvent e)
        {
            // The event is published on every transition, even when the flag keeps its previous
            // value.
            isInQuickTools = e.UserFlowState.Contains(ApplicationConditionsModule.QuickToolsStep);

            PublishEvent<IsInQuickToolsChangedEvent>(new IsInQuickToolsChangedEvent() { IsInQuickTools = isInQuickTools });
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent obj)
        {
            // Only a refresh suggestion is published; the event payload is not inspected.
            RefreshApplicationStateTransitions();
        }

        private void RefreshApplicationStateTransitions()
        {
            PublishEvent(new ApplicationStateTransitionsRefreshSuggestedEvent());
        }

        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Defaults to false and changes only in OnUserFlowStateTransition.
        /// </summary>
        private bool isInQuickTools;
    }
}
