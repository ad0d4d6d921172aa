namespace Syrora.MpConfig.Core;

/// <summary>
/// This interface is used in development mode to switch model sanity checks on or off.
/// </summary>
public interface IDevelopmentModelChecksProvider
{
    /// <summary>
    /// Acts as an on-off switch for sanity checks during development. 
    /// We want to state wether or not we should be conducting the sanity checks.
    /// </summary>
    bool DisableDevelopmentModelCheck { get; }
}
