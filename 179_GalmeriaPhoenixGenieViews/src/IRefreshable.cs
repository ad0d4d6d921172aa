/*
 * Declares a single parameterless Refresh operation for implementing objects to provide.
 */
namespace Galmeria.Phoenix.GenieViews
{
    public interface IRefreshable
    {
        void Refresh();
    }
}
