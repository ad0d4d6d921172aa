/*
 * Holds the program template identifiers used by the program engine, plus two groupings of them.
 */
namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal static class ProgramManagerConstants
    {
        public const string ShadowProgramName = "PTM.Template.ShadowCalculated";
        public const string PhoneMicProgramName = "PTM.Template.PhoneMic";
        public const string AuditoriumMicCoilProgramName = "PTM.Template.AuditoriumMicCoil";
        public const string PhoneCoilProgramName = "PTM.Template.PhoneCoil";
        public const string PhoneMicCoilProgramName = "PTM.Template.PhoneMicCoil";
        public const string AuditoriumCoilProgramName = "PTM.Template.AuditoriumCoil";
        public const string GeneralProgramName = "PTM.Template.General";
        public const string MultiEnvironmentProgramName = "PTM.Template.MultiEnvironment";
        public const string AuditoriumMicCoilIndependentProgramname = "PTM.Template.AuditoriumMicCoilIndependent";


        /// <summary>
        /// Template names counted as shadowable: the phone and auditorium variants with mic, coil
        /// or both. The shadow, general and multi-environment templates are not included.
        /// </summary>
        public static readonly string[] ShadowablePrograms =
        {
            PhoneMicProgramName,
            AuditoriumMicCoilProgramName,
            PhoneCoilProgramName,
            PhoneMicCoilProgramName,
            AuditoriumCoilProgramName,
            AuditoriumMicCoilIndependentProgramname,
        };

        /// <summary>
        /// Groups the general and multi-environment templates together.
        /// </summary>
        public static readonly string[] GeneralPrograms =
        {
            GeneralProgramName,
            MultiEnvironmentProgramName
        };
    }
}
