/*
 * Builds a MarkerDrawing for the given marker series.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface ICustomMarkerDrawer
    {
        MarkerDrawing CreateMarker(MarkerSeriesImplementation series);
    }
}
