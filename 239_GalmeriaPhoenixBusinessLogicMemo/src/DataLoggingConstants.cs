/*
 * Central string identifiers shared by the memory data code: accessory ids, time-use bucket ids,
 * program ids, advice ids and tab ids, plus a map from zero-based program index to program id.
 * Each property is expression-bodied, so every read returns the same literal.
 * AdviceParameterResolver matches the bucket and program ids against session data point ids, and
 * FilterVcAdvices compares advice ids against VCDataNotRepresentative.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    public static class DataLoggingConstants
    {
        public static string AutoPhoneId => "AutoPhoneId";

        public static string TVBoxId => "TVBoxId";

        public static string IPhoneId => "IPhoneId";

        public static string SoftId => "SoftId";

        public static string ModerateId => "ModerateId";

        public static string LoudId => "LoudId";

        /// <summary>
        /// Ids of TimeUseDistribution data points; AdviceParameterResolver reads only the
        /// Less05Hours, From05To2Hours and MoreThan20Hours buckets.
        /// </summary>
        public static string Less05Hours => "Less05Hrs";

        public static string From05To2Hours => "From05To2Hrs";

        public static string From2To4Hours => "From2To4Hrs";

        public static string From4To8Hours => "From4To8Hrs";

        public static string From8To12Hours => "From8To12Hrs";

        public static string From12To20Hours => "From12To20Hrs";

        public static string MoreThan20Hours => "MoreThan20Hrs";

        /// <summary>
        /// Ids of ProgramUseDistribution data points, reached by index through ProgramNames.
        /// </summary>
        public static string Program1Id => "Program1Id";

        public static string Program2Id => "Program2Id";

        public static string Program3Id => "Program3Id";

        public static string Program4Id => "Program4Id";

        public static string AccessoriesId => "AccessoriesId";

        /// <summary>
        /// One id for each listed combination of P2, P3 and P4.
        /// </summary>
        public static string SummaryP2P3P4UserProgramsNotUsedId => "SummaryP2P3P4UserProgramsNotUsedId";

        public static string SummaryP3P4UserProgramsNotUsedId => "SummaryP3P4UserProgramsNotUsedId";

        public static string SummaryP4UserProgramsNotUsedId => "SummaryP4UserProgramsNotUsedId";

        public static string SummaryP2UserProgramsNotUsedId => "SummaryP2UserProgramsNotUsedId";

        public static string SummaryP2P3UserProgramsNotUsedId => "SummaryP2P3UserProgramsNotUsedId";

        public static string SummaryP3UserProgramsNotUsedId => "SummaryP3UserProgramsNotUsedId";

        public static string SummaryP2P4UserProgramsNotUsedId => "SummaryP2P4UserProgramsNotUsedId";

        public static string DataNotRepresentativeId => "DataNotRepresentativeId";

        public static string P1UserProgramsNotUsedId => "P1UserProgramsNotUsedId";

        public static string P2UserProgramsNotUsedId => "P2UserProgramsNotUsedId";

        public static string P3UserProgramsNotUsedId => "P3UserProgramsNotUsedId";

        public static string P4UserProgramsNotUsedId => "P4UserProgramsNotUsedId";

        public static string UserForgetTurnoffId => "UserForgetTurnoffId";

        public static string UserTurnoffFrequentlyId => "UserTurnoffFrequentlyId";

        /// <summary>
        /// When a VC advice list contains this id, FilterVcAdvices returns it alone and drops the
        /// rest.
        /// </summary>
        public static string VCDataNotRepresentative => "VCDataNotRepresentative"; 

        public static string VCAverageUsage => "VCAverageUsage";

        public static string SummaryTabId => "SummaryTabId";

        public static string UsageTabId => "UsageTabId";

        public static string VolumeControlTabId => "VolumeControlTabId";

        public static string EnvironmentTabId => "EnvironmentTabId";

        /// <summary>
        /// The property name and its value differ: it returns "SpeechActivityTabId", so any
        /// comparison must use that text.
        /// </summary>
        public static string ConversationActivityTabId => "SpeechActivityTabId";

        public static string SoundEqualizerTabId => "SoundEqualizerTabId";

        public static string WearingTimeCounterAvailableId => "WearingTimeCounterAvailableId";

        /// <summary>
        /// Keys 0 to 3 map to Program1Id through Program4Id; any other key makes the indexer throw
        /// KeyNotFoundException, so callers must keep program indexes within 0 to 3.
        /// </summary>
        internal static IDictionary<int, string> ProgramNames = new Dictionary<int, string>
        {
            { 0, Program1Id },
            { 1, Program2Id },
            { 2, Program3Id },
            { 3, Program4Id }
        };
    }
}
