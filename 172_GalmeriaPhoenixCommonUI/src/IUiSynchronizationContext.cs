/*
 * Posts or sends an action to the UI context at a dispatcher priority that defaults to Normal.
 */
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IUiSynchronizationContext
    {
        void Post(System.Action action, DispatcherPriority priority = DispatcherPriority.Normal);

        void Send(System.Action action, DispatcherPriority priority = DispatcherPriority.Normal);
    }
}
