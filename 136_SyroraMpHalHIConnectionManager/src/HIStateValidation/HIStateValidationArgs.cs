/*
 * Carries one validation run through the handler chain: the session and port, the caller's
 * expected values, the data read from the instrument, and the result object that each handler
 * fills in.
 */
namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    public class HIStateValidationArgs
    {
        public string SessionId { get; internal set; }
        public string Port { get; internal set; }
        public ValidateHIStateResult ValidateHIStateResult { get; set; }
        public ValidateHIStateArgs ValidateHIStateArgs { get; set; }
        public HIStateValidatedData HIStateValidatedData { get; set; }
    }
}
