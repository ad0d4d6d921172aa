/*
 * Runs a delegate as a Task, either with no result or returning its result.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common;

public interface ITaskService
{
    Task Run(System.Action action);

    Task<T> Run<T>(System.Func<T> func);
}
