using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

/// <summary>
/// Left and Right are declared non-null but None stores null in both, so callers must still check
/// them.
/// </summary>
public sealed record ActivePrograms(HearingAidProgram Left, HearingAidProgram Right, Side? LastUpdatedSide)
{
    /// <summary>
    /// Instance representing an empty program state.
    /// Used as a default/fallback value where the field is defined as nullable and a null value would introduce additional error handling complexity.
    /// </summary>
    public static ActivePrograms None => new(null!, null!, null);

    /// <summary>
    /// Gets the active program based on the <see cref="LastUpdatedSide"/>.
    /// If no side was updated, then picks the <see cref="Left" /> one.
    /// In case only one is available, return that one regardless.
    /// Null in case neither present
    /// </summary>
    public HearingAidProgram Selected => GetCurrentProgram();

    /// <summary>
    /// Get <see cref="HearingAidProgram"/> by <see cref="Side"/>
    /// </summary>
    /// <param name="side"></param>
    /// <returns></returns>
    public HearingAidProgram GetBySide(Side side) => side switch
    {
        Side.Left => Left,
        _ => Right
    };

    /// <summary>
    /// Gets the active program based on the <see cref="LastUpdatedSide"/>.
    /// If no side was updated, then picks the <see cref="Left" /> one.
    /// In case only one is available, return that one regardless.
    /// Null in case neither present
    /// </summary>
    private HearingAidProgram GetCurrentProgram() => (Left, Right) switch
    {
        (null, {} right) => right,
        ({} left, null) => left,
        ({} left, {} right) when Left.Id == Right.Id => left,
        ({} left, {} right) => LastUpdatedSide == Side.Left ? left : right,
        _ => null!
    };
}


public static class ProgramMergedModelExtensions
{
    /// <summary>
    /// Return 1 of the ID's, since both sides has the same one in this case.
    /// If only one program is known, return that id.
    /// null in case none is known
    /// </summary>
    /// <param name="model"></param>
    /// <returns>int</returns>
    public static int? IdFromAnyHi(this ActivePrograms model) => model.Left?.Id ?? model.Right?.Id;


    /// <summary>
    /// False when either side is null; true only when both exist with different ids.
    /// </summary>
    public static bool AreDesynchronized(this ActivePrograms model) => model is { Left: not null, Right: not null } &&
                                                                       model.Left?.Id != model.Right?.Id;

    /// <summary>
    /// Falls back to the other side when the last updated one is null, e.g. LastUpdatedSide Left
    /// with Left null returns Right.
    /// </summary>
    public static HearingAidProgram LastUpdatedOrAny(this ActivePrograms model) => model.LastUpdatedSide switch
    {
        Side.Left when model.Left is not null => model.Left,
        Side.Right when model.Right is not null => model.Right,
        _ => model.Left ?? model.Right
    };
}
