/*
 * Builds an EnsureAcousticsAreVerifiedLogic from the context controller, acoustics manager and
 * session manager resolved through the service locator, and runs it; the parameter is ignored.
 */
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Marks the current session's acoustics as verified (EnsureAcousticsAreVerifiedLogic).
    /// </summary>
    internal class EnsureAcousticsAreVerifiedCommand : BusinessCommandBase
    {
        public override string Id { get { return CommandNames.EnsureAcousticsAreVerified; } }

        public override void Execute(object parameter)
        {
            // A new logic object is built on each execution and is not kept afterwards.
            new EnsureAcousticsAreVerifiedLogic(Get<IFittingContextController>(), Get<IAcousticsManager>(), Get<ISessionManager>()).Execute();
        }
    }
}
