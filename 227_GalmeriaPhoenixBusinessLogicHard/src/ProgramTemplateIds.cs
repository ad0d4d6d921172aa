/*
 * Holds string constants for program template identifiers. Each value is the prefix PTM.Template.
 * followed by the constant's own name. Callers compare against these constants instead of
 * repeating literal strings. Because they are const, their values are copied into calling
 * assemblies at compile time, so changing a value requires those assemblies to be rebuilt.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Program template identifiers (the PTM.Template.* names the program engine uses).
    /// </summary>
    internal static class ProgramTemplateIds
    {
        public const string General = "PTM.Template.General";
        public const string PhoneMic = "PTM.Template.PhoneMic";
        public const string PhoneCoil = "PTM.Template.PhoneCoil";
        /// <summary>
        /// A separate identifier, not a combination of PhoneMic and PhoneCoil. Matching must use
        /// the exact string.
        /// </summary>
        public const string PhoneMicCoil = "PTM.Template.PhoneMicCoil";
        public const string TheatreComfort = "PTM.Template.TheatreComfort";
        public const string ComfortInLoudNoise = "PTM.Template.ComfortInLoudNoise";
        public const string Music = "PTM.Template.Music";
        public const string MusicAtHomeTV = "PTM.Template.MusicAtHomeTV";
        public const string MusicExperience = "PTM.Template.MusicExperience";
        public const string LiveMusic = "PTM.Template.LiveMusic";
        public const string SpeechInNoise = "PTM.Template.SpeechInNoise";
        public const string ConversationInNoise = "PTM.Template.ConversationInNoise";
        public const string AuditoriumCoil = "PTM.Template.AuditoriumCoil";
        public const string AuditoriumMicCoil = "PTM.Template.AuditoriumMicCoil";
        /// <summary>
        /// The Independent variants are distinct identifiers from their base names;
        /// AuditoriumMicCoil and AuditoriumMicCoilIndependent never compare equal.
        /// </summary>
        public const string AuditoriumMicCoilIndependent = "PTM.Template.AuditoriumMicCoilIndependent";
        public const string AuditoriumMic = "PTM.Template.AuditoriumMic";
        public const string AuditoriumMicIndependent = "PTM.Template.AuditoriumMicIndependent";
        public const string MovieTheater = "PTM.Template.MovieTheater";
        public const string Automobile = "PTM.Template.Automobile";
        public const string InflightComfort = "PTM.Template.InflightComfort";
        public const string MultiEnvironment = "PTM.Template.MultiEnvironment";
        public const string ShadowCalculated = "PTM.Template.ShadowCalculated";
    }
}
