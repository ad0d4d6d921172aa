using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;


namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    /// <summary>
    /// Writes AutoFit data. Reads go through Data.
    /// </summary>
    public interface IAutoFitDataManager
    {
        /// <summary>
        /// Gets the actual data device, which holds all AutoFit data.
        /// </summary>
        /// <value>The data.</value>
        IAutoFitData Data { get; }

        /// <summary>
        /// Sets the input levels, which are used in the AutoFit procedure.<br/>
        /// The order is reflected by the columns of the AutoFit tables.
        /// </summary>
        /// <remarks>The magic numbers are part of the HAECTA configuration for RemGain. The described order must be implicitly kept when the levels are updated.</remarks>
        void SetSelectedInputLevels(IEnumerable<int> inputLevels);

        /// <summary>
        /// Sets one close status per side, restored after AutoFit.
        /// </summary>
        void SetLayoutToRestore(Galmeria.Phoenix.Sideable<CloseStatus> layoutToRestore);
    }
}
