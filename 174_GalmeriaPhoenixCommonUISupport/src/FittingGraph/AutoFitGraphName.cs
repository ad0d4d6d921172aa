using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    public class AutoFitGraphName : GraphName
    {
        /// <summary>
        /// Init the property with the appropirate strings based on the step and side.
        /// </summary>
        /// <param name="step">Current step</param>
        /// <param name="side">Current side</param>
        /// <param name="remProcedure">Current remProcedure</param>
        /// <param name="isPrint">Is it for printing</param>
        public AutoFitGraphName(AutoFitStep step, StrictSide side, RemProcedure? remProcedure = null, bool isPrint = false)
        {
            Id = GetGraphId(step, remProcedure, isPrint);
            View = GetGraphViewName(step, side, remProcedure, isPrint);
            HeaderView = GetGraphHeaderViewName(step, side, remProcedure);
            SetupFloatingGraph(side);
        }

        /// <summary>
        /// Gets the graph id.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="remProcedure">The remProcedure.</param>
        /// <param name="isPrint">if set to <c>true</c> [is print].</param>
        /// <returns>The Graph id.</returns>
        private static string GetGraphId(AutoFitStep step, RemProcedure? remProcedure = null, bool isPrint = false)
        {
            // With the Real procedure, Finish shares the Aided graph id, so both steps produce the
            // same view names.
            if (remProcedure == RemProcedure.Real && step == AutoFitStep.Finish)
            {
                step = AutoFitStep.Aided;
            }
            // A null remProcedure adds nothing to the string, so no procedure gives
            // "AutoFit{step}Graph", with "Print" put before "Graph" for printing.
            return $"AutoFit{remProcedure}{step}{(isPrint ? "Print" : string.Empty)}Graph";
        }

        /// <summary>
        /// Gets the name of the graph view.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="side">The side.</param>
        /// <param name="remProcedure">The remProcedure.</param>
        /// <param name="isPrint">if set to <c>true</c> [is print].</param>
        /// <returns>The Graph view name.</returns>
        private static string GetGraphViewName(AutoFitStep step, StrictSide side, RemProcedure? remProcedure = null, bool isPrint = false)
        {
            // A side is added to the id, for example "AutoFitRealAidedGraphLeftView".
            return $"{GetGraphId(step, remProcedure, isPrint)}{side}View";
        }

        /// <summary>
        /// Gets the name of the graph header view.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <param name="side">The side.</param>
        /// <param name="remProcedure">The remProcedure.</param>
        /// <returns>The Graph header view name.</returns>
        private static string GetGraphHeaderViewName(AutoFitStep step, StrictSide side, RemProcedure? remProcedure = null)
        {
            // The header name never includes "Print", so a print graph and a screen graph share
            // the same header view.
            return $"{GetGraphId(step, remProcedure)}Header{side}View";
        }
    }
}
