/*
 * Keeps one AutoFitData instance behind a Lazy. Both setters write into that instance and Data
 * returns the same object, so a read after a set sees the value just assigned.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit;

/// <summary>
/// Manages autofit data.
/// </summary>
[Export(typeof(IAutoFitDataManager), IsSingleton = true)]
public class AutoFitDataManager: IAutoFitDataManager
{
    /// <summary>
    /// Created on first use by Data or by either setter. The default Lazy mode makes that first
    /// creation thread-safe.
    /// </summary>
    private readonly Lazy<AutoFitData> data = new Lazy<AutoFitData>(() => new AutoFitData());

    /// <inheritdoc/> 
    public IAutoFitData Data
    {
        get
        {
            return this.data.Value;
        }
    }

    /// <inheritdoc/> 
    public void SetSelectedInputLevels(IEnumerable<int> inputLevels)
    {
        // Stores the caller's sequence reference as given, without copying or enumerating it.
        this.data.Value.SelectedInputLevels = inputLevels;
    }

    /// <inheritdoc/>
    public void SetLayoutToRestore(Sideable<CloseStatus> layoutToRestore)
    {
        this.data.Value.LayoutToRestore = layoutToRestore;
    }
}
