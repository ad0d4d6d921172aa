/*
 * Command that loads fitting-session data for the current context through the session manager and
 * exposes a "NoahDataLoaded" condition reporting whether a load has finished. Every service is
 * resolved through ServiceLocator rather than injected. The load time is measured with a stopwatch
 * and deferred as a performance usage event.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    internal class LoadNoahDataCommand : IPhoenixCommand
    {
        /// <summary>
        /// Set once a load completes and never reset in this class; the registered condition reads
        /// it through the captured instance.
        /// </summary>
        bool executed;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public bool IsAvailable()
        {
            return true;
        }


        public string Id { get { return "LoadNoahDataCommand"; } }

        public event EventHandler CanExecuteChanged = (object sender, EventArgs args) => { };


        public LoadNoahDataCommand()
        {
            ServiceLocator.Current.GetInstance<IConditionCatalog>().RegisterCondition("NoahDataLoaded", (o) => { return executed; });
        }

        /// <summary>
        /// As async void, Execute returns to its caller at the await. The logging, the flag and the
        /// stopwatch stop run later, when the load completes.
        /// </summary>
        public async void Execute(object parameter)
        {
            var usageLogging = ServiceLocator.Current.GetInstance<IApplicationUsageLogging>();
            // Timing starts before the remaining services are resolved, so the logged duration
            // includes those lookups as well as the load.
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            var sessionControler = ServiceLocator.Current.GetInstance<IFittingContextController>();

            FittingContext session = sessionControler.GetCurrentContext();
            string sessionId = session.FittingSessionId;
            string clientId = session.ClientId?.ToString();
            string officeConnection = session.OfficeConnection?.ToString();

            // Only the session and client ids are required; a missing office connection is passed
            // on as null.
            if (!string.IsNullOrEmpty(sessionId) && !string.IsNullOrEmpty(clientId))
            {
                await ServiceLocator.Current.GetInstance<ISessionManager>().LoadFittingSessionDataAsync(sessionId, clientId, officeConnection);
                usageLogging.DeferEvent(new ApplicationPerformanceEvent(ActionType.F5_SessionManager_LoadFittingSessionDataAsync, sw.ElapsedMilliseconds));

                // The condition turns true only after a load has completed; an execution without a
                // session or client leaves it unchanged.
                executed = true;
            }

            sw.Stop();
        }
    }
}
