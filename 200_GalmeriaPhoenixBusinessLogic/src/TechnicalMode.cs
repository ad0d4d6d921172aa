using System;
using System.Reflection;

namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The technical modes an instrument can be put in. Off, the user (no technical) mode, is the default; Inactive is the
/// device layer's name for it (deactivating returns the instrument to the session's active program).
/// </summary>
public enum TechnicalMode
{
    Off,
    A,
    Activation,
    B,
    Hearingcross,
    HighSound,
    ITC,
    ITE,
    LowSound,
    N,
    Inactive = Off,
}

public static class TechnicalModeExtensions
{
    /// <summary>
    /// The mode's own name, the first declared for its value (Off for Inactive); ToString may give either name.
    /// </summary>
    public static string ToModeName(this TechnicalMode mode)
    {
        return Array.Find(typeof(TechnicalMode).GetFields(BindingFlags.Public | BindingFlags.Static),
            field => (TechnicalMode)field.GetValue(null) == mode)?.Name ?? mode.ToString();
    }
}
