namespace Syrora.OneApp.Lib.InternalFramework;

/// <summary>
/// As configured when the device was paired.
/// </summary>
public enum Side
{
    /// <summary>
    /// Left bud.
    /// </summary>
    Left,

    /// <summary>
    /// Right bud.
    /// </summary>
    Right,

    /// <summary>
    /// The side is Unknown.
    /// </summary>
    Unknown,
    All = 3
}
