/*
 * Helpers for the finish step. One compares two per-side close layouts. The others derive the
 * automatic, manual and discard check states from which measurements are done.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public static class AutoFitFinishExtensions
    {
        /// <summary>
        /// This is false if either layout is null. Only the sides that layout1 reports are
        /// compared.
        /// </summary>
        public static bool ExistAndDiffersFrom(this Sideable<CloseStatus> layout1, Sideable<CloseStatus> layout2)
        {
            return layout1 != null && layout2 != null &&
                   layout1.StrictSides().Any(side => !layout1.Value(side).Equals(layout2.Value(side)));
        }

        public static bool IsAutomaticChecked(this AutoFitFinishState state)
        {
            // Automatic counts as checked when either measurement is done. As a result, discard is
            // checked only when neither is done.
            return state.IsAutomaticMeasurementDone || state.IsManualMeasurementDone;
        }

        public static bool IsManualChecked(this AutoFitFinishState state)
        {
            return state.IsManualMeasurementDone;
        }

        public static bool IsDiscardChecked(this AutoFitFinishState state)
        {
            return !state.IsAutomaticChecked();
        }
    }
}
