/*
 * Request event to remove a UI curve from a graph; it adds nothing to its modification-request
 * base.
 */
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    public class RemoveUiCurveFromGraphRequestedEvent : UiCurvesModificationRequestedEvent<RemoveUiCurveFromGraphRequestedEvent>
    {
    }
}
