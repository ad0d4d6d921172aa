using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    /// <inheritdoc />
    public class AutoFitGraphSelectorName : GraphSelectorName
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AutoFitGraphSelectorName" /> class.
        /// </summary>
        /// <param name="remProcedure">The REM procedure.</param>
        public AutoFitGraphSelectorName(RemProcedure remProcedure) : base(GetConfigurationId(remProcedure))
        {
        }

        /// <summary>
        /// Builds the configuration id for an AutoFit graph selector. With no procedure the id is
        /// null, so the selector ids become "GraphSelector" and "GraphSelectorView".
        /// </summary>
        public static string GetConfigurationId(RemProcedure? remProcedure = null)
        {
            if (remProcedure == null)
            {
                return null;
            }

            // The plain AutoFit procedure keeps the bare "AutoFit" id. Every other procedure gets
            // its enum name appended to that prefix.
            return remProcedure == RemProcedure.AutoFit ? "AutoFit" : $"AutoFit{remProcedure.ToString()}";
        }
    }
}
