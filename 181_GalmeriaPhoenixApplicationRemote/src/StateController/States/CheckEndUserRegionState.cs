/*
 * State that holds the session context while the end user's region is checked. It is entered from
 * BeforeConnectedState when the manager reports an assigned region, and a null context throws.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    public class CheckEndUserRegionState : RemoteAssistanceStateBase
    {
        public CheckEndUserRegionState(RemoteAssistanceSessionContext sessionContext)
        {
            SessionContext = sessionContext ?? throw new ArgumentNullException(nameof(sessionContext));
        }

        public RemoteAssistanceSessionContext SessionContext { get; }
        /// <summary>
        /// Not set by the constructor, so it keeps its default value until something assigns it.
        /// </summary>
        public EndUserRegion EndUserRegion { get; set; }

        public override string ToString()
        {
            return $"{nameof(CheckEndUserRegionState)}: [{nameof(SessionContext)}: {SessionContext}]";
        }
    }
}
