/*
 * Event requesting that a UI curve be added to a graph; all payload comes from the generic
 * curve-modification base.
 */
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    public class AddUiCurveToGraphRequestedEvent : UiCurvesModificationRequestedEvent<AddUiCurveToGraphRequestedEvent>
    {

    }
}
