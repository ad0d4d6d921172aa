namespace Syrora.MpConfig.Core;

/// <summary>
/// The internal types of the activation state of the filtered portfolio.
/// </summary>
public enum ActivationStateInternal
{
    /// <summary>Model is selectable in HearingTrack - this is the only possibility in Scientific NOAH.</summary>
    Selectable,
    /// <summary>Model will be read from SmartDetector and turned into an equivalent model.</summary>
    Detectable,
    /// <summary>Delayed activation is enabled.</summary>
    DelayedActivated,
    /// <summary>Portfolio is filtered.</summary>
    Disabled
};
