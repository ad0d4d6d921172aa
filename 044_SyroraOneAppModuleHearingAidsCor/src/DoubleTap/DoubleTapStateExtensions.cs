/*
 * Converts double-tap settings between three forms: the per-side HiData<bool?> pair used by the
 * hearing aids, the four-value DoubleTapState, and a single on/off flag.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.DoubleTap;

public static class DoubleTapStateExtensions
{
    /// <summary>
    /// Any state with at least one active side counts as enabled. None, or any value outside the
    /// enum, gives false.
    /// </summary>
    public static bool ToBool(this DoubleTapState state)
        => state switch
        {
            DoubleTapState.Both or
                DoubleTapState.Left or
                DoubleTapState.Right => true,

            _ => false
        };

    /// <summary>
    /// A null pair counts as inactive, and so does a side that is false or null. For example, Left
    /// true with Right null gives Left.
    /// </summary>
    public static DoubleTapState ToDoubleTapState(this HiData<bool?>? data)
        => data switch
        {
            { Left: true, Right: true } => DoubleTapState.Both,
            { Left: true }              => DoubleTapState.Left,
            { Right: true }             => DoubleTapState.Right,
            _                           => DoubleTapState.None
        };
    
    /// <summary>
    /// None, and any value outside the enum, writes false for both sides.
    /// </summary>
    public static HiData<bool?> ToHiData(this DoubleTapState state)
        => state switch
        {
            DoubleTapState.Both  => new HiData<bool?>(true, true),
            DoubleTapState.Left  => new HiData<bool?>(true, false),
            DoubleTapState.Right => new HiData<bool?>(false, true),
            _                    => new HiData<bool?>(false, false)
        };
}
