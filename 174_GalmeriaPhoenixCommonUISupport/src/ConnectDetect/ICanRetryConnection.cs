/*
 * Offers a single parameterless method that retries a connection.
 */
namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    public interface ICanRetryConnection
    {
        void Retry();
    }
}
