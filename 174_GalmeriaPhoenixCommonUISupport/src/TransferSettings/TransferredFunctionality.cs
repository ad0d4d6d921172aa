namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
  public enum TransferredFunctionality
  {
    Brightness,
    SoftSound,
    AdaptationStep,
    Autophone,
    ShadowAttenuation,
    Buttons,
    Beeps,
    ConnectClipIndicators,
    BimodalFitting,
    DAIFM,
    VisualIndicators,
    ProgramAssignment,
    GainAndMpo,
    NoiseSupport,
    Feedback,
    SpeechRescue,
    Tinnitus,
    Accessories,
    /// <summary>
    /// Combined members stay after the split ones. Moving them would change the implicit values of
    /// later members such as CROS.
    /// </summary>
    ButtonsAndIndicators, // keep it for backward compatibility (as 4 features was previously joined).
    Decs, // keep it for backward compatibility (as 4 features was previously joined).
    CROS,
    Other, // keep it for backward compatibility (as 4 features was previously joined).
  }
}
