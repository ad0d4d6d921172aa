/*
 * Lets callers give a side's LocalControlUse values as a params list, forwarding them to
 * SideableExtensions.Assign.
 */
namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
    public static class OverviewExtensions
    {
        public static void Assign(this Sideable<LocalControlUse[]> sideableUsages, StrictSide side, params LocalControlUse[] usages)
        {
            SideableExtensions.Assign(sideableUsages, side, usages);
        }
    }
}
