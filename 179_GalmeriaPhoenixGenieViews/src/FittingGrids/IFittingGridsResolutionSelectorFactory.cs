using System;
using System.Collections.Generic;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FittingGrids;

/// <summary>
/// Factory to build fitting grid resolution selector objects
/// </summary>
/// <typeparam name="T">build with a real return type from the build function</typeparam>
public interface IFittingGridsResolutionSelectorFactory<T>
{
    /// <summary>
    /// Gets the resolution commands
    /// </summary>
    /// <param name="onCommandExecute">
    /// The action that should be executed when a selection is performed
    /// for a resolution.
    /// </param>
    /// <returns>The resolution related commands</returns>
    IEnumerable<UICommand> GetResolutionCommands(Action onCommandExecute);

    /// <summary>
    /// Gets a value indicating whether to show 6 extended fitting grids
    /// </summary>
    bool UseExtendedFittingBands { get; }

    /// <summary>
    /// Gets a value indicating whether to show 3 collapsed fitting grids
    /// instead of 4 always (% = 24, % = 12 and dB = 12)
    /// For CustomFitting rationale and for a non supported FW % = 24 para 3 reducedGrids
    /// 3 collapsed = [fc, 2 * fc], 4 = [fc / 2, fc, 2 * fc, MPO]
    /// </summary>
    bool Show3CollapsedFittingBands { get; }

    /// <summary>
    /// When the fitting is in OneScreen layout, the values should be reduced by ResolutionDefinitions.ReducedGridsReductionFactor
    /// when the values come from ExpandedGridsPossibleValues or UncomfortableValues property instead of CollapsedGridsPossibleValues
    /// </summary>
    bool ShowReducedFittingBands { get; }

    /// <summary>
    /// In some specific fittings (cross fitting as receiver | transposition scenarios), all grids should
    /// use the total of 12 bands available instead of 24.
    /// Since by design, 24 bands are divided in 2, we have 12 instead
    /// of 6. WE NEED TO REDUCE MORE by this condition.
    /// The gain value should be reduced regarding the resolution
    /// </summary>
    /// <param name="reduced">
    /// If the result is due to the reduced fitting layout, it needs to be included in the reduction
    /// </param>
    int GetNumberOfBands(bool reduced);

    /// <summary>
    /// Subscribes to events.
    /// </summary>
    void SubscribeToEvents();

    /// <summary>
    /// Unsubscribes from events.
    /// </summary>
    void UnsubscribeFromEvents();
}
