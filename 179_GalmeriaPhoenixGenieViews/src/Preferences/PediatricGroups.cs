using System;

namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Represents the different pediatric groups in the application.
/// </summary>
[Flags]
public enum PediatricGroups
{
    /// <summary>
    /// First group of pediatric panels.
    /// </summary>
    First = 1,

    /// <summary>
    /// Second group of pediatric panels.
    /// </summary>
    Second = 2,

    /// <summary>
    /// Third group of pediatric panels.
    /// </summary>
    Third = 4,

    /// <summary>
    /// First and second group of pediatric panels.
    /// </summary>
    FirstSecond = First | Second,

    /// <summary>
    /// First and third group of pediatric panels.
    /// </summary>
    FirstThird = First | Third,

    /// <summary>
    /// Second and third group of pediatric panels.
    /// </summary>
    SecondThird = Second | Third,

    /// <summary>
    ///  All three pediatric group of panels.
    /// </summary>
    All = First | Second | Third
}
