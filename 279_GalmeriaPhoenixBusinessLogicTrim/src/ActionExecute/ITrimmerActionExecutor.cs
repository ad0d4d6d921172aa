using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerAccess;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.ActionExecute
{
    /// <summary>
    /// The action is passed as object because it may be either a string or a TrimmerAction.
    /// </summary>
    internal interface ITrimmerActionExecutor
	{
		/// <summary>
		/// Execute an action, the action can be
		/// - String
		/// - TrimmerAction
		/// </summary>
		/// <param name="action">An action, the action can be a string or TrimmerAction</param>
		/// <param name="parameter">The trimmer action parameter</param>
		ExecuteActionReturnValues ExecuteAction(object action, TrimmerParameter parameter);
    }
}
