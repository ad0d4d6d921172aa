using System.Threading.Tasks;

namespace Galmeria.Phoenix.ModuleApi
{
    /// <summary>
    /// Represents launch info for a module.
    /// </summary>
    public interface ILaunchInfo
    {
        /// <summary>
        /// Retrieves the action associated with the launch info.
        /// </summary>
        /// <returns>The action.</returns>
        Task<IAction> GetAction();
    }
}
