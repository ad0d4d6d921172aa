using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Base of the tool bar view models: a bar's items are the menu and toolbar commands that the command modules
    /// registered in the command catalog, looked up by the ids the bar lists.
    /// </summary>
    public abstract class ToolBarViewModelBase : PhoenixViewModelBase
    {
        protected ToolBarViewModelBase(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
        }

        /// <summary>
        /// The UI command registered as <paramref name="commandId"/> (null when none is: the catalog logs the miss).
        /// </summary>
        protected IUICommand CreateCommand(string commandId)
        {
            return GetCommand(commandId) as IUICommand;
        }

        /// <summary>
        /// The items of the registered UI commands among <paramref name="commandIds"/>, in their order.
        /// </summary>
        protected IEnumerable<IUIDataItem> CreateItems(IEnumerable<string> commandIds)
        {
            return commandIds.Select(CreateCommand).Where(command => command != null).ToList();
        }
    }
}
