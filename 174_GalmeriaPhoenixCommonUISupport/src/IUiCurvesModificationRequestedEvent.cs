/*
 * Carries a curve modification request: the session, graph, side and curve types, plus a settable
 * flag to apply it to all curves.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IUiCurvesModificationRequestedEvent
{
    string FittingSessionId { get; }

    string GraphId { get; }

    StrictSide Side { get; }

    bool ApplyToAllCurves { get; set; }
    UiCurveType[] CurveTypes { get; }
}
