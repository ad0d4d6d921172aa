/*
 * Two battery indicator sizes: Small (value 0) and Large (value 1).
 */
namespace Galmeria.Phoenix.GenieViews.BatteryIndicator
{
    public enum IndicatorSize
    {
        Small,
        Large
    }
}
