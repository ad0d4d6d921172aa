/*
 * Builds a VerifyAcousticsLogic from five services in the service locator on each execution; this
 * command runs the during-navigation check, and VerifyAcousticsAfterConnection reuses the same
 * construction for the after-connection check.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Asks to verify the acoustics while navigating (VerifyAcousticsLogic).
    /// </summary>
    internal class VerifyAcousticsCommand : BusinessCommandBase
    {
        public override string Id { get { return "VerifyAcousticsCommand"; } }

        public override void Execute(object parameter)
        {
            CreateLogic().VerifyAcousticsDuringNavigation();
        }

        /// <summary>
        /// Protected and static so the subclass builds the logic the same way; the services are
        /// resolved again on every call.
        /// </summary>
        protected static VerifyAcousticsLogic CreateLogic()
        {
            return new VerifyAcousticsLogic(Get<IFittingContextController>(), Get<IAcousticsManager>(), Get<IConfirmationService>(), Get<IConditionCatalog>(), Get<ISessionManager>());
        }
    }
}
