using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// When the current session reports a newer audiogram or ACT in the office, raises the new-audiogram
    /// event from the state machine, so NewAudiogramOrActHandler suggests the re-prescription.
    /// </summary>
    internal class CheckNewAudiogramAvailableCommand : BusinessCommandBase
    {
        public override string Id { get { return "CheckNewAudiogramAvailableCommand"; } }

        public override void Execute(object parameter)
        {
            FittingContext context = CurrentContext;
            if (string.IsNullOrEmpty(context?.FittingSessionId) || context.ClientId == null)
            {
                return;
            }

            SessionSummary summary = Get<ISessionManager>().GetSessionSummary(context.FittingSessionId);
            if (summary != null && (summary.NewAudiogramAvailable || summary.NewActAvailable))
            {
                Get<IEventAggregator>().Publish(new NewAudiogramAvailableEvent
                {
                    ClientId = context.ClientId,
                    IsFromStateMachine = true,
                    FswAct = summary.FswAct,
                    AudiogramChanged = summary.NewAudiogramAvailable,
                    ActChanged = summary.NewActAvailable
                });
            }
        }
    }
}
