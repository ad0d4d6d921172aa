/*
 * Holds the number of sessions to show, which is four, and the string names of the conversation
 * tracking environments.
 */
namespace Galmeria.Phoenix.CommonUI.Support.DataLogging
{
    public static class DataLoggingConversationTrackingConstants
    {
        public const int NumberOfSessionsToShow = 4;

        public const string EnvironmentSimple = "Simple";
        public const string EnvironmentSimpleSpeech = "SimpleSpeech";
        public const string EnvironmentModerate = "Moderate";
        public const string EnvironmentModerateSpeech = "ModerateSpeech";
        public const string EnvironmentComplex = "Complex";
        public const string EnvironmentComplexSpeech = "ComplexSpeech";
        /// <summary>
        /// Each of the three environment levels appears plainly and with a Speech suffix, and
        /// TotalSpeech stands alone as the seventh name.
        /// </summary>
        public const string EnvironmentTotalSpeech = "TotalSpeech";
    }
}
