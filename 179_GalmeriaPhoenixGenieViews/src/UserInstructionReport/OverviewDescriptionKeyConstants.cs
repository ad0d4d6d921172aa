namespace Galmeria.Phoenix.GenieViews.UserInstructionReport;

/// <summary>
/// Builds the resource key prefixes shared by the report overviews. Each prefix ends with a dot so
/// a suffix can be appended directly, e.g. the mute prefix gives
/// "String.UserInstructionReport.Mute." followed by the variant name.
/// </summary>
internal static class OverviewDescriptionKeyConstants
{
    /// <summary>
    /// Every key below starts with this root, so changing it moves all report keys at once.
    /// </summary>
    private const string UserInstructionReportPrefix = "String.UserInstructionReport.";
    private const string ProgramSwitchInfix = "ProgramChange.";
    private const string VolumeControlInfix = "VolumeControl.";
    private const string MuteInfix = "Mute.";
    private const string ShutdownInfix = "Shutdown.";
    private const string AnswerCallInfix = "AnswerCall.";
    private const string DeclineOrEndCallInfix = "DeclineOrEndCall.";
    /// <summary>
    /// Nested under the volume control infix, so tinnitus keys share the "VolumeControl." segment
    /// with the plain volume keys.
    /// </summary>
    private const string TinnitusVolumeControlInfix = "VolumeControl.Tinnitus.";

    /// <summary>
    /// Variant keys sit beside the control keys rather than under any one control, so all overviews
    /// share one set.
    /// </summary>
    private const string PushButtonVariantInfix = "PushButtonVariant.";

    /// <summary>
    /// The prefix of the resource key that is common for all possible descriptions of program change push buttons.
    /// </summary>
    public static string ProgramSwitchDescriptionKeyPrefix => $"{UserInstructionReportPrefix}{ProgramSwitchInfix}";

    /// <summary>
    /// The prefix of the resource key that is common for all possible descriptions of volume control push buttons.
    /// </summary>
    public static string VolumeControlDescriptionKeyPrefix => $"{UserInstructionReportPrefix}{VolumeControlInfix}";

    /// <summary>
    /// The prefix of the resource key that is common for all possible descriptions of mute push buttons.
    /// </summary>
    public static string MuteDescriptionKeyPrefix => $"{UserInstructionReportPrefix}{MuteInfix}";

    /// <summary>
    /// The prefix of the resource key that is common for all possible descriptions of shutdown push buttons.
    /// </summary>
    public static string ShutdownDescriptionKeyPrefix => $"{UserInstructionReportPrefix}{ShutdownInfix}";

    /// <summary>
    /// The prefix of the resource key that is common for all possible descriptions of answer phone push buttons.
    /// </summary>
    public static string AnswerCallDescriptionKeyPrefix => $"{UserInstructionReportPrefix}{AnswerCallInfix}";

    /// <summary>
    /// The prefix of the resource key that is common for all possible descriptions of decline or end call push buttons.
    /// </summary>
    public static string DeclineOrEndCallDescriptionKeyPrefix => $"{UserInstructionReportPrefix}{DeclineOrEndCallInfix}";

    /// <summary>
    /// The prefix of the resource key that is common for all possible descriptions of the tinnitus volume control push button overview.
    /// </summary>
    public static string TinnitusVolumeControlDescriptionKeyPrefix => $"{UserInstructionReportPrefix}{TinnitusVolumeControlInfix}";

    /// <summary>
    /// The prefix of the push button variant key.
    /// </summary>
    public static string PushButtonVariantKeyPrefifx => $"{UserInstructionReportPrefix}{PushButtonVariantInfix}";
}
