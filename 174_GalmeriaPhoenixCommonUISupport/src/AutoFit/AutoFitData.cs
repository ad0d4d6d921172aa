/*
 * Plain mutable holder for the selected input levels and the layout to restore, with no checks in
 * either setter.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit;

public class AutoFitData : IAutoFitData
{
    /// <inheritdoc/> 
    public IEnumerable<int> SelectedInputLevels { get; set; }

    /// <inheritdoc/> 
    public Sideable<CloseStatus> LayoutToRestore { get; set; }
}
