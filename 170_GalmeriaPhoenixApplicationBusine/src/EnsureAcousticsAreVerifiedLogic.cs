/*
 * Marks acoustics as verified for the current fitting session when they are not already verified.
 * It does nothing when there is no current context or the session id is null or empty.
 */
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public sealed class EnsureAcousticsAreVerifiedLogic
    {
        private readonly IFittingContextController fittingContextController;
        private readonly IAcousticsManager acousticsManager;
        private readonly ISessionManager sessionManager;

        public EnsureAcousticsAreVerifiedLogic(IFittingContextController fittingContextController,
            IAcousticsManager acousticsManager,
            ISessionManager sessionManager)
        {
            this.fittingContextController = fittingContextController;
            this.acousticsManager = acousticsManager;
            this.sessionManager = sessionManager;
        }

        public void Execute()
        {
            string currentSessionId = fittingContextController.GetCurrentContext()?.FittingSessionId;

            // The check first skips the set call when the session is already verified, so an
            // already verified session is left untouched.
            if (!string.IsNullOrEmpty(currentSessionId) && !acousticsManager.AreAcousticsVerified(currentSessionId))
            {
                acousticsManager.SetAcousticsVerified(currentSessionId, true);
            }
        }
    }
}
