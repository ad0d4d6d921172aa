/*
 * Abstracts creation of IModuleApi objects; each returned object is IDisposable.
 */
namespace Galmeria.Phoenix.ModuleApi
{
    public interface IModuleApiFactory
    {
        IModuleApi Create();
    }
}
