/*
 * Events raised when a view is rendered to the user, or closed before rendering.
 */
using System;
namespace Galmeria.Phoenix.CommonUI
{
    public interface IRenderNotifier
    {
        event EventHandler RenderedToUser;

        event EventHandler ClosedBeforeRendered;
    }
}
