namespace Galmeria.Phoenix.GenieViews.Logging;

/// <summary>
/// string constants for the UI continuity data logging
/// </summary>
public static class DataLoggingStringConstants
{
    // SpeechActivity per Environment
    /// <summary>
    /// Constant for the speech activity in percent - new name is microphone sector usage (last one = false)
    /// </summary>
    public const string YAxisSpeechActivityPerEnvironmentLabelKey = "String.DataLogging.SpeechActivity.YAxis.PerEnvironment.Label";

    /// <summary>
    /// Constant for the speech activity tooltip header - renamed to microphone sector usage info
    /// </summary>
    public const string SpeechActivityToolPerEnvironmentOldLabelKey = "String.DataLogging.SpeechActivity.PerEnvironment.ToolDescription.Label";
    
    /// <summary>
    /// Constant for the speech activity tooltip header
    /// </summary>
    public const string SpeechActivityToolPerEnvironmentLabelKey = "String.ZENTATRA.DataLogging.SpeechActivity.PerEnvironment.ToolDescription.Label";

    /// <summary>
    /// Constant for the speech activity tooltip description
    /// </summary>
    public const string SpeechActivityToolPerEnvironmentDescriptionKey = "String.DataLogging.SpeechActivity.PerEnvironment.ToolDescription.Description";

    // SpeechActivity Total
    /// <summary>
    /// Constant for the speech activity total in percent
    /// </summary>
    public const string YAxisSpeechActivityTotalLabelKey = "String.DataLogging.SpeechActivity.YAxis.Total.Label";

    /// <summary>
    /// Constant for the speech activity total tooltip header - renamed to microphone sector usage info
    /// </summary>
    public const string SpeechActivityToolTotalOldLabelKey = "String.DataLogging.SpeechActivity.Total.ToolDescription.Label";

    /// <summary>
    /// Constant for the speech activity total tooltip header
    /// </summary>
    public const string SpeechActivityToolTotalLabelKey = "String.ZENTATRA.DataLogging.SpeechActivity.Total.ToolDescription.Label";

    /// <summary>
    /// Constant for the speech activity total tooltip description
    /// </summary>
    public const string SpeechActivityToolTotalDescriptionKey = "String.DataLogging.SpeechActivity.Total.ToolDescription.Description";

    /// <summary>
    /// Constant for the environment tooltip header - renamed to environment classification history
    /// </summary>
    public const string EnvironmentsToolOldLabelKey = "String.DataLogging.Environment.ToolDescription.Label";

    /// <summary>
    /// Constant for the environment tooltip header
    /// </summary>
    public const string EnvironmentsToolLabelKey = "String.ZENTATRA.DataLogging.Environment.ToolDescription.Label";

    /// <summary>
    /// Constant for the environment tooltip description
    /// </summary>
    public const string EnvironmentsToolDescriptionKey = "String.DataLogging.Environment.ToolDescription.Description";

    /// <summary>
    /// Constant for the data logging conversation tracking y axis
    /// </summary>
    public const string YAxisLabelKey = "String.DataLogging.DataLoggingConversationTracking.YAxis";

    /// <summary>
    /// Constant for the data logging X axis value format
    /// </summary>
    public const string XAxisLabelFormatKey = "String.DataLogging.CategoryAxis.SessionId.Format(Value)";

    /// <summary>
    /// Constant for the header in the legend
    /// </summary>
    public const string SessionLegendHeaderKey = "String.ZENTATRA.DataLogging.SessionLegend.Header";

    /// <summary>
    /// Constant for the Date to/from session format
    /// </summary>
    public const string DateToFromFormatKey = "String.DataLogging.MemorySession.Label.Format(StartDate.EndDate)";

    /// <summary>
    /// Constant for the session id and Date from session format
    /// </summary>
    public const string SessionAndDateFormatKey = "String.DataLogging.SessionId.Value.Format(SessionId.Value.Days)";

    /// <summary>
    /// In case of normal session is today this key is used
    /// </summary>
    public const string TodayKey = "String.DataLogging.DateTime.Today";

    /// <summary>
    /// Constant for the speech colors
    /// </summary>
    public const string LegendComplexLabelKey = "String.DataLogging.Legend.Complex.Label";

    /// <summary>
    /// Constant for the speech colors
    /// </summary>
    public const string LegendComplexDescriptionKey = "String.DataLogging.Legend.Complex.Description";

    /// <summary>
    /// Constant for the speech colors
    /// </summary>
    public const string LegendModerateLabelKey = "String.DataLogging.Legend.Moderate.Label";

    /// <summary>
    /// Constant for the speech colors
    /// </summary>
    public const string LegendModerateDescriptionKey = "String.DataLogging.Legend.Moderate.Description";

    /// <summary>
    /// Constant for the speech colors
    /// </summary>
    public const string LegendSimpleLabelKey = "String.DataLogging.Legend.Simple.Label";

    /// <summary>
    /// Constant for the speech colors
    /// </summary>
    public const string LegendSimpleDescriptionKey = "String.DataLogging.Legend.Simple.Description";

    /// <summary>
    /// Constant for the speech colors
    /// </summary>
    public const string GraphBarValueFormatKey = "String.DataLogging.DataLoggingConversationTracking.Value.Format(Value)";
}
