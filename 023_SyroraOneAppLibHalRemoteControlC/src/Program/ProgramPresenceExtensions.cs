using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

public static class ProgramPresenceExtensions
{
    /// <summary>
    /// Both matches every side; Left or Right match only their own side.
    /// </summary>
    public static bool CheckIfSideMatches(this ProgramPresence presence, Side side) => presence switch
    {
        ProgramPresence.Both => true,
        ProgramPresence.Left when side == Side.Left => true,
        ProgramPresence.Right when side == Side.Right => true,
        _ => false
    };


    /// <summary>
    /// Converts the current side to the corresponding program presence value.
    /// Hacky but should work
    /// </summary>
    public static ProgramPresence ToPresence(this Side side) => side switch
    {
        Side.Left => ProgramPresence.Left,
        Side.Right => ProgramPresence.Right,
        _ => throw new ArgumentException($"Side: {side} could not be empty")
    };
}
