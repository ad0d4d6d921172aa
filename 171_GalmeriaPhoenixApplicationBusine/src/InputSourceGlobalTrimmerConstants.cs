namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for InputSourceGlobal
    /// </summary>
    public static class InputSourceGlobalTrimmerConstants
    {
        /// <summary>
        /// The name of the unit containing the input source global trimmers
        /// </summary>
        public const string InputSourceGlobalUnitName = "InputSourceGlobal";

        /// <summary>
        /// Global phone program attenuation trimmer
        /// </summary>
        public const string GlobalPhoneProgramAttenuationTrimmerName = "GlobalPhoneProgramAttenuation";
    }
}
