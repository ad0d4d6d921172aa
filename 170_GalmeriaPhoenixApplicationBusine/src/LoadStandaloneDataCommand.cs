using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Loads the fitting data of the session given as parameter (the current session without one) for the
    /// current client and office connection; returns when the load has ended, since its callers read the
    /// session right after.
    /// </summary>
    internal class LoadStandaloneDataCommand : BusinessCommandBase
    {
        public override string Id { get { return CommandNames.LoadStandaloneDataCommand; } }

        public override void Execute(object parameter)
        {
            FittingContext context = CurrentContext;
            string sessionId = parameter as string ?? context?.FittingSessionId;

            if (!string.IsNullOrEmpty(sessionId))
            {
                Get<ISessionManager>().LoadFittingSessionDataAsync(sessionId, context?.ClientId?.ToString(), context?.OfficeConnection?.ToString()).GetAwaiter().GetResult();
            }
        }
    }
}
