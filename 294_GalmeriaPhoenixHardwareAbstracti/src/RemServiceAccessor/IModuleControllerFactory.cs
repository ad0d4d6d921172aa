/*
 * Builds an IModuleController from a callback, a standalone flag and a show mode.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor
{
    public interface IModuleControllerFactory
    {
        IModuleController Create(IRemServiceCallback remServiceCallback, bool isStandalone, RemShowMode remShowMode);
    }
}
