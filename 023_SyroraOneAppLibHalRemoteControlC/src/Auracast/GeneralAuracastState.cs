/*
 * Pairs the left and right Auracast states, either of which may be null, and adds queries over
 * them. Every query except IsAuracastStatusOnBothSides is true when at least one side matches, and
 * IsAuracastStatusOnBothSides needs both sides to match.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

public sealed record GeneralAuracastState(AuracastState? Left, AuracastState? Right)
{
    /// <summary>
    /// Builds a new instance on each call with both sides null, so every query on it returns false.
    /// </summary>
    public static GeneralAuracastState None => new(null, null);
}

public static class GeneralAuracastStateExtensions
{
    public static bool IsAuracastConnectedOnAnySide(this GeneralAuracastState state) =>
        state.Left == AuracastState.Connected || state.Right == AuracastState.Connected;

    public static bool IsAuracastConnectingOnAnySide(this GeneralAuracastState state) =>
        state.Left == AuracastState.Connecting || state.Right == AuracastState.Connecting;
        
    public static bool IsAuracastReconnectingOnAnySide(this GeneralAuracastState state) =>
        state.Left == AuracastState.Reconnecting || state.Right == AuracastState.Reconnecting;

    public static bool IsAuracastPausedOnAnySide(this GeneralAuracastState state) =>
        state.Left == AuracastState.Paused || state.Right == AuracastState.Paused;

    public static bool IsAuracastScanningOnAnySide(this GeneralAuracastState state) =>
        state.Left == AuracastState.Scanning || state.Right == AuracastState.Scanning;

    public static bool IsAuracastStatusOnAnySide(this GeneralAuracastState state, AuracastState selectedState) =>
        state.Left == selectedState || state.Right == selectedState;

    /// <summary>
    /// With Left Connected and Right Paused, this returns false for Connected, while
    /// IsAuracastStatusOnAnySide returns true.
    /// </summary>
    public static bool IsAuracastStatusOnBothSides(this GeneralAuracastState state, AuracastState selectedState) =>
        state.Left == selectedState && state.Right == selectedState;
}
