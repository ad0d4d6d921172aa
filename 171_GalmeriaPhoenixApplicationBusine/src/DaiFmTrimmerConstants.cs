namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for DAI FM.
    /// </summary>
    public static class DaiFmTrimmerConstants
    {
        /// <summary>
        /// DAI FM trimmer unit.
        /// </summary>
        public const string DaiFmUnit = "DAIFM";

        /// <summary>
        /// M relative to DAI trimmer name.
        /// </summary>
        public const string MRelativeToDAITrimmerName = "MRelativeToDAI";

        /// <summary>
        /// DAI startup program trimmer name.
        /// </summary>
        public const string DAIStartupProgramTrimmerName = "DAIStartupProgram";

        /// <summary>
        /// DAI program change trimmer name.
        /// </summary>
        public const string DAIProgramChangeTrimmerName = "DAIProgramChange";
    }
}
