/*
 * Starts an exclusivity context by running a caller action that receives the context and returns a
 * task.
 */
#region

using System;
using System.Threading.Tasks;

using Galmeria.Phoenix.ApplicationService.LoggingService;

#endregion

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue;

internal interface IStartableContext
{
    Task Start(Func<IQueueExclusivityContext, Task> action);
}
