/*
 * Closes the floating graph that belongs to an AutoFit graph name. It looks up the graph's close
 * command in the command catalog and runs it only when the command exists and can execute.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.GenieViews.AutoFit
{
    [ZENTATRAObsolete]
    class AutoFitHelper
    {
        internal static void CloseFloatingGraph(GraphName autoFitGraphName, ICommandCatalog commandCatalog)
        {
            // A null graph name means there is nothing to close, so the catalog is never queried.
            if (autoFitGraphName == null)
            {
                return;
            }
            var closePipGraphCommand = commandCatalog.GetCommand(autoFitGraphName.CloseFloatingGraphCommandId);
            // A missing or disabled close command is skipped without raising an error.
            if (closePipGraphCommand != null && closePipGraphCommand.CanExecute(null))
            {
                closePipGraphCommand.Execute(null);
            }
        }
    }
}
