namespace Galmeria.Phoenix;

/// <summary> 
/// This enum describes an actors lock side when locking contexts in the strict mediator.
/// The implementation, default functionality, from the Paint software is that two different lock types are supported:
/// - Exclusive (both Left and Right)
/// - Shared (Left)
/// </summary>
public enum StrictSide
{
    /// <summary>
    /// Describes that lock is requested on the 'Left'side
    /// </summary>
    Left,

    /// <summary>
    /// Describes that lock is requested on the 'Right' side
    /// </summary> 
    Right,
}
