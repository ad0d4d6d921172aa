/*
 * A view that exposes a notifier for its render and close events.
 */
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public interface INotifiableView : IView
    {
        IRenderNotifier RenderNotifier { get; }
    }
}
