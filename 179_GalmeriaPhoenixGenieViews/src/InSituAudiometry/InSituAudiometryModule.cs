/*
 * Generic base for modules that set up the in-situ audiometry screen for a given view model type.
 * Initialize registers the main view, the introduction dialog and a command, and subscribes to
 * connected side changes on the main thread. When a side that was expected drops out of the
 * current fitting session, the module asks the in-situ manager to leave in-situ mode for that
 * side. The fitting session and manager are lazy and are only resolved once an event arrives.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    public abstract class InSituAudiometryModule<TViewModel> : Module where TViewModel : InSituAudiometryViewModel
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<IInSituAudiometryManager> inSituAudiometryManager;

        protected InSituAudiometryModule(IModuleSupport moduleSupport,
            Lazy<IProvideFittingSession> provideFittingSession,
            Lazy<IInSituAudiometryManager> inSituAudiometryManager)
            : base(moduleSupport)
        {
            this.provideFittingSession = provideFittingSession;
            this.inSituAudiometryManager = inSituAudiometryManager;
        }

        public override void Initialize()
        {
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.MainThread);

            // Both branches register under the same view name and region, so callers stay the same
            // whichever view the feature toggle picks.
            if (IsFeatureEnabled(FeatureName.ModalFreezeAndSimulationStream))
                RegisterViewFactory<InSituAudiometryView, TViewModel>("InSituAudiometryView", "MainRegion");
            else
                RegisterViewFactory<InSituAudiometryOldView, TViewModel>("InSituAudiometryView", "MainRegion");

            RegisterViewFactory<InSituAudiometryIntroductionDialogView, InSituAudiometryIntroductionDialogViewModel>("InSituAudiometryIntroductionDialogView", "ModalDialogRegion");
            RegisterCommand(new PhoenixCommand(ExecuteCheckRemoteAssistanceUploadStateBeforeInSitu, o => true) { Id = "CheckRemoteAssistanceUploadStateBeforeInSitu" });
        }

        private void ExecuteCheckRemoteAssistanceUploadStateBeforeInSitu(object o)
        {
            // Forwards to the upload state check command with a title key, message key and
            // severity packed as one tuple.
            GetCommand("CheckRemoteAssistanceUploadState")
                .Execute((
                    "String.Ra.Communicator.CanPerformUploadBeforeInSitu.Title",
                    "String.Ra.Communicator.CanPerformUploadBeforeInSitu.Message",
                    Severity.Info));
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Events from other fitting sessions are ignored.
            if (e.FittingSessionId != provideFittingSession.Value.SessionId)
            {
                return;
            }

            foreach (StrictSide side in StrictSides.Both)
            {
                if (e.ExpectingSide(side) && !e.NewSides.Contains(side))
                {
                    inSituAudiometryManager.Value.ExitInSituMode(provideFittingSession.Value.SessionId, side,
                        ExitInSituModeReason.Manual);
                }
            }
        }
    }
}
