namespace Galmeria.Phoenix.GenieViews.Tinnitus;

/// <summary>
/// Provides interface to create desired type of tinnitus description
/// </summary>
public interface ITinnitusControlFactory
{
    /// <summary>
    /// Create Tinnitus On/Off control
    /// </summary>
    /// <returns>Tinnitus On/Off tesc</returns>
    ITinnitusControl GetTinnitusOnOffControl();

    /// <summary>
    /// Create Tinnitus MuteMic control
    /// </summary>
    /// <returns>Tinnitus MuteMic tesc</returns>
    ITinnitusControl GetMuteMicrophoneControl();

    /// <summary>
    /// Create Tinnitus Level Steering control
    /// </summary>
    /// <returns>Tinnitus Level Steering tesc</returns>
    ITinnitusControl GetTinnitusLevelSteeringControl();

    /// <summary>
    /// Create Tinnitus Max Wearing Time control.
    /// </summary>
    /// <param name="side">Side of contorl.</param>
    /// <returns>Tinnitus Max Wearing Time tesc.</returns>
    ITinnitusControl GetTinnitusMaxWearingTimeControl(StrictSide side);
}
