/*
 * Viewer states in order: Initial is 0, Applying is 1 and Applied is 2.
 */
namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    public enum TrialPeriodViewerState
    {
        Initial,
        Applying,
        Applied
    }
}
