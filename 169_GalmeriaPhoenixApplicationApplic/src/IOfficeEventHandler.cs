/*
 * Handles an office event of any PhoenixEvent type through one generic method.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IOfficeEventHandler
    {
        void ProcessNoahEvent<T>(T officeEvent) where T : PhoenixEvent<T>;
    }
}
