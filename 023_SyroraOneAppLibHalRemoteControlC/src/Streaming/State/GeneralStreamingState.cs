/*
 * Combines optional per-side streaming states with a binaural-session flag and answers aggregate
 * questions by applying the single-state predicates of StreamingStateExtensions to Left and Right.
 * A null side means disconnected. Those predicates are pattern tests on a nullable state, so a
 * null side gives false instead of throwing.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;

public sealed record GeneralStreamingState(StreamingState? Left, StreamingState? Right, bool IsSessionBinaural)
{
    /// <summary>
    /// Returns a new empty instance on each access, with both sides null and the session not
    /// binaural.
    /// </summary>
    public static GeneralStreamingState None => new(default, default, false);

    /// <summary>
    /// Get <see cref="StreamingState"/> by <see cref="Side"/>
    /// </summary>
    /// <param name="side">side</param>
    /// <returns>StreamingState</returns>
    public StreamingState? GetBySide(Side side) => side switch
    {
        Side.Left => Left,
        _ => Right
    };

    /// <summary>
    /// Gets the first non-null StreamingState, prioritizing Left over Right
    /// </summary>
    public StreamingState? Any => Left ?? Right;
}

public static class GeneralStreamingStateExtensions
{
    /// <summary>
    /// A disconnected side has no state (null).
    /// </summary>
    public static bool AtLeastOneSideIsConnected(this GeneralStreamingState state) => state.Left != null || state.Right != null;

    /// <summary>
    /// Also true when a side is merely idle or pairing, because IsAnyStreamingActive includes those
    /// states.
    /// </summary>
    public static bool IsAnyStreamingActiveOnAnySide(this GeneralStreamingState model) =>
        model.Left.IsAnyStreamingActive() || model.Right.IsAnyStreamingActive();

    /// <summary>
    /// A binaural session needs device streaming on both sides, otherwise one side suffices.
    /// Example: Left SomethingPlaying with Right null gives true only when IsSessionBinaural is
    /// false.
    /// </summary>
    public static bool IsDeviceStreamingActiveOnAllSides(this GeneralStreamingState model) =>
        model.IsSessionBinaural
            ? model.IsDeviceStreamingActiveOnBothSides()
            : model.IsDeviceStreamingActiveOnAnySide();

    public static bool IsDeviceStreamingActiveOnAnySide(this GeneralStreamingState model) =>
        model.Left.IsDeviceStreamingActive() || model.Right.IsDeviceStreamingActive();

    public static bool IsDeviceStreamingActiveOnBothSides(this GeneralStreamingState model) =>
        model.Left.IsDeviceStreamingActive() && model.Right.IsDeviceStreamingActive();

    public static bool IsPhoneStreamingActiveOnAnySide(this GeneralStreamingState model) =>
        model.Left.IsPhoneStreamingActive() || model.Right.IsPhoneStreamingActive();

    /// <summary>
    /// Loading is true for any device, phone or Auracast streaming state, so it overlaps the other
    /// active checks.
    /// </summary>
    public static bool IsStreamingLoadingOnAnySide(this GeneralStreamingState model) => model.Left.IsLoading() || model.Right.IsLoading();

    public static bool IsAuracastStreamingActiveOnAnySide(this GeneralStreamingState model) =>
        model.Left.IsAuracastStreamingActive() || model.Right.IsAuracastStreamingActive();

    /// <summary>
    /// A null side counts as idle, so both sides null yields true. A connected side passes only
    /// with AudioIdle or SomethingPlaying.
    /// </summary>
    public static bool IsStreamingIdleOnAllConnectedSides(this GeneralStreamingState model) =>
        (!model.Left.HasValue || model.Left.IsStreamingIdle()) && (!model.Right.HasValue || model.Right.IsStreamingIdle());

    /// <summary>
    /// AuracastSearching satisfies both the searching and the streaming check.
    /// </summary>
    public static bool IsAuracastActiveOnAnySide(this GeneralStreamingState state) =>
        state.IsAuracastSyncingActiveOnAnySide() || state.IsAuracastStreamingActiveOnAnySide();

    public static bool IsDeviceStreamingSearchingOnAnySide(this GeneralStreamingState state) =>
        state.Left.IsDeviceStreamingSearching() || state.Right.IsDeviceStreamingSearching();


    [ExcludeFromCodeCoverage(Justification = "This is an early 1:1 adoption so this method wont be used")]
    private static bool IsAuracastSyncingActiveOnAnySide(this GeneralStreamingState model) =>
        model.Left.IsAuracastSearchingActive() || model.Right.IsAuracastSearchingActive();
}
