using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    /// <summary>
    /// Exposes the data, hold by the <see cref="AutoFitDataDevice" />.
    /// </summary>
    public interface IAutoFitData
    {
        /// <summary>
        /// Gets the input levels, which are used by the AutoFit procedure.
        /// The order of the input levels is reflected in the corresponding AudioFitTables.
        /// </summary>
        /// <value>The selected input levels.</value>
        IEnumerable<int> SelectedInputLevels { get; }

        /// <summary>
        /// Set through IAutoFitDataManager.SetLayoutToRestore.
        /// </summary>
        Sideable<CloseStatus> LayoutToRestore { get; }
    }
}
