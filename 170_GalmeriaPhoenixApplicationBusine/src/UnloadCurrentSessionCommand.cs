/*
 * Closes the session named by the current context, then replaces the context with one whose
 * session id is null; without a current context or session id nothing happens.
 */
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Closes the current fitting session and leaves the fitting context without a session.
    /// </summary>
    internal class UnloadCurrentSessionCommand : BusinessCommandBase
    {
        public override string Id { get { return "UnloadCurrentSessionCommand"; } }

        public override void Execute(object parameter)
        {
            // The controller is kept in a local because it both reads the context and later sets
            // the new one.
            var contextController = Get<IFittingContextController>();
            FittingContext context = contextController.GetCurrentContext();

            if (!string.IsNullOrEmpty(context?.FittingSessionId))
            {
                // The session is closed while the context still names it; the context change
                // follows.
                Get<ISessionManager>().CloseSession(context.FittingSessionId);
                contextController.SetNewContext(context.WithFittingSessionId(null));
            }
        }
    }
}
