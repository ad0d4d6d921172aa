using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Re-prescribes the current session from the latest audiogram and then moves the workflow to the
    /// fitting step.
    /// </summary>
    internal class ReprescribeAndSwitchToTuning : BusinessCommandBase
    {
        public override string Id { get { return "ReprescribeAndSwitchToTuning"; } }

        public override void Execute(object parameter)
        {
            string sessionId = CurrentContext?.FittingSessionId;
            if (string.IsNullOrEmpty(sessionId))
            {
                return;
            }

            Get<ISessionManager>().UseLatestAudiogram(sessionId);

            IPhoenixCommand toFitting;
            if (Get<ICommandCatalog>().TryGetCommand("To_FittingStep", out toFitting) && toFitting.CanExecute(null))
            {
                toFitting.Execute(null);
            }
        }
    }
}
