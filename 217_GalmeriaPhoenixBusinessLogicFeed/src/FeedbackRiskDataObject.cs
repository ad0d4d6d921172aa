using System;
// using Galmeria.Phoenix.CoreContracts.ProcessStateServiceContract;
// using Galmeria.Phoenix.CoreContracts.ProcessStateServiceContract.DataObjectContracts;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

/// <summary>
/// A <see cref="IGenericDataObject"/> for feedback risk.
/// </summary>
public class FeedbackRiskDataObject : IGenericDataObject
{
    /// <inheritdoc/>
    public string GetPath()
    {
        // A path needs both side and program. If either one is unset, this throws instead of
        // building a partial key.
        if (!Side.HasValue || !Program.HasValue)
        {
            throw new ArgumentNullException("Side or Program cannot be null");
        }

        return GetPath(Side.Value, Program.Value);
    }

    /// <summary>
    /// Get the path in the <see cref="IGenericProcessStateService"/>
    /// for a specific type of <see cref="FeedbackRiskDataObject"/>.
    /// </summary>
    /// <param name="side">The <see cref="StrictSide"/>.</param>
    /// <param name="programId">The <see cref="ProgramId"/>.</param>
    public static string GetPath(StrictSide side, ProgramId programId)
    {
        // Side and program are formatted into the path with their default string form, so for each
        // pair of values this key stays the same between calls. Renaming a StrictSide member or
        // changing how ProgramId prints moves the key.
        return $"FeedbackRisk\\{side}\\{programId}";
    }

    /// <summary>
    /// Gets or sets the value for property <see cref="Program"/>.
    /// </summary>
    public ProgramId? Program { get; set; }

    /// <summary>
    /// Gets or sets the value for property <see cref="Side"/>.
    /// </summary>
    public StrictSide? Side { get; set; }

    /// <summary>
    /// Gets or sets the value for property <see cref="Risk"/>.
    /// </summary>
    public string? Risk { get; set; }

    /// <inheritdoc/>
    public IGenericDataObject Copy()
    {
        // This is a shallow field copy. Risk is a string, so the copy does not share any state it
        // could change.
        return new FeedbackRiskDataObject
        {
            Program = Program,
            Risk = Risk,
            Side = Side,
        };
    }
}
