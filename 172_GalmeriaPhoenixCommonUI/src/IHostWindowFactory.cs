/*
 * Creates a host window for a given host view name.
 */
namespace Galmeria.Phoenix.CommonUI
{
    internal interface IHostWindowFactory
    {
        IPhoenixWindow CreateHostByName(string hostViewName);
    }
}
