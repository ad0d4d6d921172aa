/*
 * Base for connection conflict handlers that can show conflict details before letting the flow go
 * on. It passes the handlers manager to ConnectionConflictHandlerBase and keeps a lazy command
 * catalog and a lazy common resolver. Derived classes reach the resolver through
 * CommonConnectionConflictResolver and open the conflict window with ShowOneDetectWindow.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;

namespace Galmeria.Phoenix.GenieViews.Connection.CustomConnectionHandlers
{
    public abstract class BlockingConnectionConflictHandlerBase : ConnectionConflictHandlerBase
    {
        private readonly Lazy<ICommandCatalog> commandCatalog;
        private readonly Lazy<ICommonConnectionConflictResolver> resolver;

        protected ICommonConnectionConflictResolver CommonConnectionConflictResolver => resolver.Value;

        public BlockingConnectionConflictHandlerBase(Lazy<ICommandCatalog> commandCatalog, Lazy<IConnectionConflictHandlersManager> connectionConflictHandlersManager, Lazy<ICommonConnectionConflictResolver> resolver)
            : base(connectionConflictHandlersManager)
        {
            this.commandCatalog = commandCatalog;
            this.resolver = resolver;
        }

        /// <summary>
        /// Opens the old selected instruments window with conflict details. Called when user tries to "Apply Settings" right after Connect.
        /// </summary>
        protected void ShowOneDetectWindow()
        {
            // The command is looked up by name on each call, and nothing runs if the catalog
            // returns null; the conflicts come from every entry of the resolver's ConnectionInfo,
            // and the empty ContinueCallback means continuing in that window triggers nothing
            // here.
            this.commandCatalog.Value.GetCommand("DetectConnect.OneWindow.ShowSelectedInstrumentsConflict")?.Execute(
                new ShowSelectedInstrumentsConflictCommandInput() { Conflicts = resolver.Value.ConnectionInfo.Select(x => x.Conflicts).ToReadOnly(), ContinueCallback = () => { } });
        }
    }
}
